/*
 * Base for the test page states. The next and previous hooks do nothing by default, and page
 * states override them to request their neighbouring pages.
 */
using UnityEngine;

namespace SelriLia
{
    public class BaseTestSubUIState : BaseState
    {
        public BaseTestSubUIState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        public virtual void OnNextClicked()
        {
        }

        public virtual void OnPreviousClicked()
        {
        }
    }
}
