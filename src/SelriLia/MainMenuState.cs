/*
 * A state that only passes its root, prefab and id through to BaseState.
 */
using UnityEngine;

namespace SelriLia {
    public class MainMenuState : BaseState {
        public MainMenuState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id) 
        {
            
        }
    }
}
