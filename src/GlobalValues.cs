using UnityEngine;

public class GlobalValues : MonoBehaviour
{
    public static GlobalValues instance;

    public GameObject eventSystemObject;

    private void Awake()
    {
        // A newer instance replaces the static reference, so the latest Awake always wins; the
        // older one's persistent object goes with it.
        if (instance != null)
        {
            DestroyImmediate(instance.gameObject);
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
