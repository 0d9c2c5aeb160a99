/*
 * Shares the saved photo when its behaviour raises ShareClicked, and logs whether a frame was
 * used. The handler is attached in Start and removed in Stop, so it acts only while the state
 * runs.
 */
using UnityEngine;

namespace SelriLia {
    public class ScreenshotShareState : BaseState {
        [StateParameter("NativeShare")]
        private NativeShare nativeShare;

        [StateParameter("AnalyticsManager")]
        private AnalyticsManager analyticsManager;

        public ScreenshotShareState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id) 
        {
            
        }

        public override void Start()
        {
            ((ScreenshotShareStateBehaviour)StateBehaviour).ShareClicked += OnShareScreenshot;
        }

        public override void Stop()
        {
            ((ScreenshotShareStateBehaviour)StateBehaviour).ShareClicked -= OnShareScreenshot;
        }

        void OnShareScreenshot()
        {
            // The saved file is shared: the behaviour has just rendered the framed photo into it, so
            // an unframed capture still held in memory must not overwrite it.
            nativeShare.ShareTempScreenshotWithText(string.Empty, "Marvel Black Panther", "screenshot.png", Application.persistentDataPath);

            // Frame index 0 is logged as Unframed with value 0; any higher index is logged as
            // Framed with the index as the value.
            var currentFrameIndex = ((ScreenshotShareStateBehaviour)StateBehaviour).CurrentFrameIndex;

            if (currentFrameIndex > 0)
            {
                analyticsManager.LogEvent("Sharing", "SharedImage", "Framed", currentFrameIndex);
            }
            else
            {
                analyticsManager.LogEvent("Sharing", "SharedImage", "Unframed", 0);
            }
        }
    }
}
