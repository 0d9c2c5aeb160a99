/*
 * Plain state for the location test screen that only forwards its constructor arguments to
 * BaseState.
 */
using UnityEngine;

namespace SelriLia
{
    public class LocationTestState : BaseState
    {
        public LocationTestState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }
    }
}
