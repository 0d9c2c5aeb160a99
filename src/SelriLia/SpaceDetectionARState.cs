/*
 * Unlock flow for image recognition. Names of images that the behaviour recognizes are passed to
 * the unlocking manager as signage criteria. When requested content unlocks, a dialog is shown
 * whose OK returns to the previous state. Change requests and that return are both deferred to the
 * end of a frame by coroutines run on the behaviour.
 */
using UnityEngine;
using System.Collections;

namespace SelriLia
{
    public class SpaceDetectionARState : BaseState
    {
        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        [StateParameter("DialogManager")]
        private DialogBoxManager dialogManager;

        public SpaceDetectionARState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {

        }

        protected override void SendChangeRequest(string nextStateID, params object[] arguments)
        {
            StateBehaviour.StartCoroutine(SendChangeRequestCoroutine(nextStateID, arguments));
        }

        IEnumerator SendChangeRequestCoroutine(string nextStateID, params object[] arguments)
        {
            yield return new WaitForEndOfFrame();
            base.SendChangeRequest(nextStateID, arguments);
        }

        public override void Start()
        {
            base.Start();
            
            ((SpaceDetectionARStateBehaviour)StateBehaviour).ImageRecognized += OnImageFound;

            // Each subscription made here is removed in Stop; a handler left on the manager would
            // keep firing after the state ends.
            unlockingManager.RequestedContentUnlocked += OnRequestedContentUnlocked;
        }
		
		public override void Stop()
		{
			((SpaceDetectionARStateBehaviour)StateBehaviour).ImageRecognized -= OnImageFound;
            
            unlockingManager.RequestedContentUnlocked -= OnRequestedContentUnlocked;
			
			base.Stop();
		}

        void OnImageFound(string image)
        {
            unlockingManager.CriteriaMet(image, UnlockingManager.Criteria.Signage);
        }

        void OnRequestedContentUnlocked(string content)
        {
            dialogManager.PresentDialog(((SpaceDetectionARStateBehaviour)StateBehaviour).UICanvas, "Content unlocked!", "OK", () => {StateBehaviour.StartCoroutine(ReturnWithUnlockedContent());});
        }

        IEnumerator ReturnWithUnlockedContent()
        {
            yield return new WaitForEndOfFrame();
            SendRequestBackEvent();
        }
    }
}
