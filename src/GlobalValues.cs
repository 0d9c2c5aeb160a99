using UnityEngine;

public class GlobalValues : MonoBehaviour
{
    public static GlobalValues instance;

    public GameObject eventSystemObject;

    private void Awake()
    {
        // A newer instance replaces the static reference, so the latest Awake always wins.
        if (instance != null)
        {
            DestroyImmediate(instance);
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Destroy()
    {
        instance = null;
    }
}
