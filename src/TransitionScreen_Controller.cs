using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TransitionScreen_Controller : MonoBehaviour
{
    /// <summary>
    /// Singleton variable
    /// </summary>
    public static TransitionScreen_Controller instance;

    /// <summary>
    /// The image of the mask that wipe the entire screen
    /// </summary>
    [SerializeField]
    private Image maskImage;

    /// <summary>
    /// True if the mask is filling the screen, else false
    /// </summary>
    [HideInInspector]
    public bool isFilled;

    /// <summary>
    /// True if a new state is loaded, else false
    /// </summary>
    [HideInInspector]
    public bool newStateLoaded;

    [SerializeField]
    private GameObject copyright;

    [SerializeField]
    private GameObject maskContainer;

    /// <summary>
    /// The reference to the CircleWipeRoutine
    /// </summary>
    private Coroutine circleWipeRoutine;

    /// <summary>
    /// The speed of the mask
    /// </summary>
    [SerializeField]
    private float speed = 1f;

    private void Start()
    {
        // A newer controller replaces the existing one. DestroyImmediate runs the old object's
        // OnDestroy, which clears instance, before the assignment below, so this order keeps the
        // new reference.
        if (instance != null)
            DestroyImmediate(instance.gameObject);

        instance = this;

        DontDestroyOnLoad(this.gameObject);

        Init();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Function triggered at the first launch
    /// </summary>
    private void Init()
    {
        SetEmpty();
    }

    /// <summary>
    /// Function to set the mask as filled
    /// </summary>
    public void SetFilled()
    {
        maskImage.color = new Color(.5f, .5f, 0, 1f);
    }

    /// <summary>
    /// Function to set the mask as empty
    /// </summary>
    public void SetEmpty()
    {
        maskImage.color = new Color(.5f, .5f, 1f, 1f);
    }

    /// <summary>
    /// Function to start the circle wipe
    /// </summary>
    public void DoCircleWipe()
    {
        if (circleWipeRoutine != null)
        {
            StopCoroutine(circleWipeRoutine);
            // A stopped routine may have left isFilled true. Reset it so the restarted wipe begins
            // from a consistent state.
            isFilled = false;
        }

        circleWipeRoutine = StartCoroutine(CircleWipeRoutine(speed));
    }

    /// <summary>
    /// Function to wipe the screen in one direction and then in the other
    /// </summary>
    private IEnumerator CircleWipeRoutine(float _speed)
    {
        copyright.SetActive(true);
        maskContainer.SetActive(true);

        // Clears any earlier signal so a stale true cannot skip the wait below.
        newStateLoaded = false;

        // The tap point is normalised to 0..1 and passed in the red and green channels. Blue marks
        // the phase (0 fill, 1 empty), and alpha carries progress.
        Vector2 clickPos = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
        
        // Each half lasts speed/2 seconds. With speed 1, blend falls from 1 to 0 over 0.5 s, so at
        // 0.25 s alpha is 0.5. With speed 0, the loop is skipped.
        float count = _speed / 2 ;

        while (count > 0)
        {
            count -= Time.deltaTime;
            float blend = (1f / (_speed / 2)) * count;
            maskImage.color = new Color(clickPos.x, clickPos.y, 0, 1f - blend);
            yield return null;
        }
        // The last frame can overshoot past zero, so alpha is set to exactly 1.
        maskImage.color = new Color(clickPos.x, clickPos.y, 0, 1f);

        isFilled = true;

        // Waits until other code sets newStateLoaded.
        yield return new WaitUntil(() => newStateLoaded == true);
        newStateLoaded = false;
        isFilled = false;

        count = _speed / 2;

        while (count > 0)
        {
            count -= Time.deltaTime;
            float blend = (1f / (_speed / 2)) * count;
            maskImage.color = new Color(clickPos.x, clickPos.y, 1f, 1f - blend);
            yield return null;
        }
        maskImage.color = new Color(clickPos.x, clickPos.y,  1, 1f);

        copyright.SetActive(false);
        maskContainer.SetActive(false);
    }
}
