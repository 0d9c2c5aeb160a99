/*
 * Plain state for the terms screen that only passes its constructor arguments to BaseState.
 */
using UnityEngine;
using SelriLia;

namespace SelriLia {
    public class TermsState : BaseState
    {
        public TermsState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }
    }
}
