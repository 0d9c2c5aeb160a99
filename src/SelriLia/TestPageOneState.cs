/*
 * First test page: next requests PageTwo, previous does nothing, and Start logs whether the
 * AssetStore parameter was injected.
 */
using UnityEngine;

namespace SelriLia
{
    public class TestPageOneState : BaseTestSubUIState
    {
        [StateParameter("AssetStore")]
        protected AssetStore assetStore;

        public TestPageOneState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        public override void Start()
        {
            base.Start();
            // The field is filled before Start by CreateStateForID, so null here means the lookup
            // failed in every factory.
            Debug.LogFormat("State TestPageOneState did{0} get its AssetStore parameter set", assetStore == null ? " not": string.Empty);
        }

        public override void OnNextClicked()
        {
            SendChangeRequest("PageTwo");
        }

        public override void OnPreviousClicked()
        {
        }
    }
}
