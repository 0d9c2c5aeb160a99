/*
 * A state that only passes its root, prefab and id through to BaseState.
 */
using UnityEngine;

namespace SelriLia {
    public class PrivacyState : BaseState {
        public PrivacyState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id) 
        {
            
        }
    }
}
