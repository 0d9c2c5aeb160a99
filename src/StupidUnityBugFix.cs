using UnityEngine;

public class StupidUnityBugFix : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        // The object is forced to 75 units below its parent's origin when it starts, whatever
        // position the scene gives it.
        gameObject.transform.localPosition = new Vector3(0, -75, 0);
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
