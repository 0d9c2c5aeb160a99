/*
 * Sub-state hosting the test pages. Its behaviour's next and previous events are forwarded to
 * whichever page the nested machine last reported through StateChanged. Instantiate has to run
 * before Start, because Start subscribes to the behaviour it caches.
 */
using UnityEngine;

namespace SelriLia
{
    public class TestSubState : BaseSubState
    {
        private TestSubStateBehaviour baseBehaviour;
        private BaseTestSubUIState currentState;

        public TestSubState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
        {
        }

        public override void Instantiate()
        {
            base.Instantiate();
            // The cast gives null if the prefab's behaviour is not a TestSubStateBehaviour.
            baseBehaviour = StateBehaviour as TestSubStateBehaviour;
        }

        public override void Start()
        {
            base.Start();
            SubStateMachine.StateChanged += OnStateChanged;
            baseBehaviour.NextClicked += OnNextClicked;
            baseBehaviour.PreviousClicked += OnPreviousClicked;
        }

        public override void Stop()
        {
            base.Stop();
            SubStateMachine.StateChanged -= OnStateChanged;
        }

        void OnStateChanged(BaseState newState)
        {
            Debug.Log("Changed to sub state: " + newState.ID);
            // A page not derived from BaseTestSubUIState leaves currentState null.
            currentState = newState as BaseTestSubUIState;
        }

        void OnNextClicked()
        {
            currentState.OnNextClicked();
        }

        void OnPreviousClicked()
        {
            currentState.OnPreviousClicked();
        }
    }
}
