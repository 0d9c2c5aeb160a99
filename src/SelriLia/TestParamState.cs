using UnityEngine;

namespace SelriLia
{
    /// <summary>
    /// Test screen for parameter injection, covering an unknown name and a type mismatch; each
    /// failure is logged and the state goes on.
    /// </summary>
    public class TestParamState : BaseState
    {
        [StateParameter("FirebaseController")]
        private FirebaseController firebaseController;

        [StateParameter("Invalid")]
        private GameObject invalidParameter;

        [StateParameter("RootStateMachine")]
        private StateMachine rootStateMachine;

        [StateParameter("RootStateMachine")]
        private Transform wrongType;

        [StateParameter("Invalid2")]
        private string invalidParameter2;

        public TestParamState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }
    }
}
