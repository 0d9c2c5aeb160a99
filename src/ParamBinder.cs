/*
 * Registers the scene's services and inspector references under fixed names in the StateFactory on
 * the same GameObject, so states and bindable objects can receive them through [StateParameter]
 * fields. A name has to be bound before any state or object asking for it is created or injected.
 */
using UnityEngine;
using SelriLia;

public class ParamBinder : MonoBehaviour
{
    [SerializeField]
    private FirebaseController firebaseController;

    [SerializeField]
    private GoogleAnalyticsV4 googleAnalytics;

    [SerializeField]
    private LocationManager locationManager;

    [SerializeField]
    private DialogBoxManager dialogManager;

    [SerializeField]
    private UnlockableContent[] defaultUnlockableContent;

    [SerializeField]
    private NativeShare nativeShare;

    [SerializeField]
    private bool debugListenerEnabled;

    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private DateUnlocker timedUnlocks;

    [SerializeField]
    private bool enableAnalytics = true;

    private StateFactory stateFactory;
    private StateMachine stateMachine;

    void Start()
    {
        stateMachine = GetComponent<StateMachine>();
        stateFactory = GetComponent<StateFactory>();
        // Each BindObject first injects already bound names into the object, so later entries can
        // use earlier ones but not the reverse. An unassigned inspector reference makes BindObject
        // throw, which stops the rest of Start.
        stateFactory.BindObject("StateMachine", stateMachine);
        stateFactory.BindObject("DefaultUnlockableContent", defaultUnlockableContent);
        stateFactory.BindObject("LocationManager", locationManager);
        stateFactory.BindObject("AssetStore", new AssetStore(this, firebaseController));
        stateFactory.BindObject("DialogManager", dialogManager);
        stateFactory.BindObject("FirebaseController", firebaseController);
        stateFactory.BindObject("EnableAnalytics", enableAnalytics);
        stateFactory.BindObject("GoogleAnalytics", googleAnalytics);
        stateFactory.BindObject("UnlockingManager", new UnlockingManager());
        stateFactory.BindObject("AnalyticsManager", new AnalyticsManager());
        stateFactory.BindObject("NativeShare", nativeShare);
        stateFactory.BindObject("MainCamera", mainCamera);
        stateFactory.BindObject("DateUnlocker", timedUnlocks);

        // DebugListener is bound only when the flag is set. Otherwise any field asking for it gets
        // a logged error and stays unset.
        if (debugListenerEnabled)
        {
            stateFactory.BindObject("DebugListener", new DebugListener());
        }
    }
}
