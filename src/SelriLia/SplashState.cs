/*
 * First screen of the app, kept out of the back stack. On Start it begins the splash timer if the
 * camera can be accessed. Otherwise it shows a dialog that sends the user to the Settings app and
 * never starts the timer, so the app stays here. The dialog manager is injected as the
 * "DialogManager" factory parameter.
 */
using UnityEngine;

namespace SelriLia {
    public class SplashState : BaseState
    {
        [StateParameter("DialogManager")]
        private DialogBoxManager dialogManager;

        public SplashState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        /// <summary>
        /// False stops StateMachine from pushing this state when leaving it, so Back never returns
        /// to the splash.
        /// </summary>
        public override bool IncludeInStateStack
        {
            get {
                return false;
            }
        }

        public override void Start()
        {
            if (OpenSettingsPlugin.CanAccessCamera())
            {
                ((SplashStateBehaviour)StateBehaviour).BeginTimer();
            }
            else
            {
                Debug.Log("Haven't got camera access.");

                // The dialog is placed on the behaviour's canvas, and its button opens the
                // Settings app.
                dialogManager.PresentDialog(
                    ((SplashStateBehaviour)StateBehaviour).UICanvas,
                    "To use this app you must give it access to the camera. Go to the Settings app to allow it.",
                    "SETTINGS",
                    () =>
                    {
                        OpenSettingsPlugin.OpenSettingsApp();
                    },
                    true);
            }
        }
    }
}
