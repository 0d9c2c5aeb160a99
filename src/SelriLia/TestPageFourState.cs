/*
 * Last test page: next does nothing and previous requests PageThree.
 */
using UnityEngine;

namespace SelriLia
{
    public class TestPageFourState : BaseTestSubUIState
    {
        public TestPageFourState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        /// <summary>
        /// The empty override keeps next a no-op on the final page.
        /// </summary>
        public override void OnNextClicked()
        {
        }

        public override void OnPreviousClicked()
        {
            SendChangeRequest("PageThree");
        }
    }
}
