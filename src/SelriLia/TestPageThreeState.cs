/*
 * Middle test page: next requests PageFour and previous requests PageTwo.
 */
using UnityEngine;

namespace SelriLia
{
    public class TestPageThreeState : BaseTestSubUIState
    {
        public TestPageThreeState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        public override void OnNextClicked()
        {
            SendChangeRequest("PageFour");
        }

        public override void OnPreviousClicked()
        {
            SendChangeRequest("PageTwo");
        }
    }
}
