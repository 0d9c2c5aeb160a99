/*
 * A sub-state that only passes its root, prefab and id through to BaseSubState.
 */
using UnityEngine;

namespace SelriLia
{
    public class ExperienceState : BaseSubState
    {
        public ExperienceState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {

        }

    }
}
