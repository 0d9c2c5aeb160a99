/*
 * Reports app activity to Google Analytics: screen changes from the state machine, content
 * unlocks, and entering or leaving the store. Its dependencies and enable flag are filled by
 * StateParameter binding, and PostBindInit must run after that binding to start the session and
 * hook up handlers. When analytics is disabled, every report goes to the Unity log instead.
 */
using UnityEngine;

namespace SelriLia
{
    public class AnalyticsManager : IBindableObject
    {
        [StateParameter("GoogleAnalytics")]
        private GoogleAnalyticsV4 googleAnalytics;
        [StateParameter("StateMachine")]
        private StateMachine stateMachine;
        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;
        [StateParameter("LocationManager")]
        private LocationManager locationManager;
        [StateParameter("EnableAnalytics")]
        private bool enableAnalytics;

        public AnalyticsManager()
        {
        }

        /// <summary>
        /// Relies on all four references having been bound first. Calling it twice subscribes each
        /// handler twice, so each event would then be reported twice.
        /// </summary>
        public void PostBindInit()
        {
            // The session starts even when enableAnalytics is false.
            googleAnalytics.StartSession();
            stateMachine.StateChanged += OnStateChanged;
            unlockingManager.ContentUnlocked += OnContentUnlocked;
            locationManager.EnteredStore += OnEnteredStore;
            locationManager.LeftStore += OnLeftStore;
        }

        void OnStateChanged(BaseState state)
        {
            if (enableAnalytics)
            {
                // The state's ID serves as the screen name.
                googleAnalytics.LogScreen(state.ID);
            }
            else
            {
                Debug.Log("Analytics screen change: " + state.ID);
            }
        }
        void OnContentUnlocked(string content)
        {
            LogEvent("Unlocks", "Unlocked", content);
        }
        void OnEnteredStore()
        {
            // Store presence events carry an empty label, and their value defaults to 0.
            LogEvent("StorePresence", "Entered", string.Empty);
        }
        void OnLeftStore()
        {
            LogEvent("StorePresence", "Left", string.Empty);
        }
        /// <summary>
        /// All event reports pass through here, so the enable flag is checked in one place. Value
        /// is 0 when omitted.
        /// </summary>
        public void LogEvent(string category, string action, string label, long value = 0)
        {
            if (enableAnalytics)
            {
                googleAnalytics.LogEvent(category, action, label, value);
            }
            else
            {
                Debug.LogFormat(
                    "Analytics event - Category: {0}, Action: {1}, Label: {2}, Value: {3}",
                    category,
                    action,
                    label,
                    value
                );
            }
        }
    }
}
