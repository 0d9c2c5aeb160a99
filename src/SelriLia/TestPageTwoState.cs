/*
 * Second test page: next requests PageThree and previous goes back to PageOne.
 */
using UnityEngine;

namespace SelriLia
{
    public class TestPageTwoState : BaseTestSubUIState
    {
        public TestPageTwoState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        public override void OnNextClicked()
        {
            SendChangeRequest("PageThree");
        }

        public override void OnPreviousClicked()
        {
            SendChangeRequest("PageOne");
        }
    }
}
