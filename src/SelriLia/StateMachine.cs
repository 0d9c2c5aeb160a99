/*
 * Runs one active state at a time, creating states on first use through its StateFactory and
 * reusing the cached instance afterwards. A change stops, unsubscribes and destroys the current
 * state, then instantiates, injects and starts the new one. States ask for changes through their
 * StateRequestsChange and StateRequestsBack events. A BaseSubState owns a nested machine, whose
 * factory is chained under this one and which starts at the end of the frame. Only a machine
 * marked root starts itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SelriLia
{
    public sealed class StateMachine : MonoBehaviour
    {
        public GameObject eventSystemObject;
        public event Action<BaseState> StateChanged = delegate { };

        [SerializeField]
        private string startingStateID;

        [SerializeField]
        private StateFactory stateFactory;

        [SerializeField]
        private bool isRootStateMachine;

        private List<BaseState> states = new List<BaseState>();
        /// <summary>
        /// Holds states left with addCurrentToStack set; Back pops one without pushing the state
        /// being left.
        /// </summary>
        private Stack<BaseState> stateStack = new Stack<BaseState>();
        private BaseState currentState;
        private StateMachine subStateMachine;

        /// <summary>
        /// The arguments are ignored, and every such request pushes the current state.
        /// </summary>
        void OnStateRequestsChange(string nextStateID, params object[] arguments)
        {
            ChangeToState(nextStateID, true);
        }

        /// <summary>
        /// An empty stack makes Back do nothing. Example: A to B to C gives stack [A, B]; Back from
        /// C goes to B and leaves [A].
        /// </summary>
        void OnStateRequestsBack()
        {
            if (stateStack.Count > 0)
            {
                var nextStateID = stateStack.Pop().ID;
                ChangeToState(nextStateID, addCurrentToStack: false);
            }
        }

        void ChangeToState(string stateID, bool addCurrentToStack = true)
        {
            if (string.IsNullOrEmpty(stateID))
            {
                Debug.LogError("Attempted to change to a state using a null or empty stateID");
                return;
            }

            var stateToChangeTo = this.states.Where(x => x.ID == stateID).FirstOrDefault();
            if (stateToChangeTo == null)
            {
                stateToChangeTo = this.stateFactory.CreateStateForID(stateID);

                if (stateToChangeTo == null)
                {
                    Debug.LogError("Attempted to changed to a stateID that doesn't exist (" + stateID + ")");
                    return;
                }

                this.states.Add(stateToChangeTo);
            }

            // A request for the current state returns below, so Stop, Start and StateChanged don't
            // run.
            if (currentState != null)
            {
                if (currentState.ID == stateID)
                {
                    // No need to change the state
                    return;
                }

                // The sub machine is cleared so that a pending StartSubStateMachine for the old
                // state skips its start.
                currentState.Stop();
                this.subStateMachine = null;

                if (addCurrentToStack && currentState.IncludeInStateStack)
                {
                    this.stateStack.Push(currentState);
                }
                // Unsubscribing before Destroy keeps requests from the old state from reaching
                // this machine.
                currentState.StateRequestsChange -= OnStateRequestsChange;
                currentState.StateRequestsBack -= OnStateRequestsBack;

                currentState.Destroy();
            }

            currentState = stateToChangeTo;
            currentState.StateRequestsChange += OnStateRequestsChange;
            currentState.StateRequestsBack += OnStateRequestsBack;
            currentState.Instantiate();
            

            // Injectables are filled after Instantiate and before Start, so Start can already use
            // their parameters.
            var injectables = currentState.GetInjectableObjects();
            if (injectables != null) {
                foreach (var injectable in injectables) {
                    this.stateFactory.InjectIntoNonStateObject(injectable);
                }
            }

            currentState.Start();

            if (typeof(BaseSubState).IsAssignableFrom(currentState.GetType()))
            {
                this.subStateMachine = ((BaseSubState)currentState).SubStateMachine;
                // The nested factory's parents become this factory followed by its own parents, so
                // nested states can read any outer binding.
                this.subStateMachine.stateFactory.SetStateFactoryStack(this.stateFactory.GetCurrentStateFactoryStack());
                StartCoroutine(StartSubStateMachine());
            }

            // Listeners are told only after the new state has started.
            this.StateChanged(currentState);

            if (TransitionScreen_Controller.instance) {
                TransitionScreen_Controller.instance.newStateLoaded = true;
            }
        }

        /// <summary>
        /// Waits for the end of the frame before starting the nested machine.
        /// </summary>
        IEnumerator StartSubStateMachine()
        {
            yield return new WaitForEndOfFrame();
            // A change to a state without a sub machine in the same frame has cleared it.
            if (this.subStateMachine != null)
            {
                this.subStateMachine.StartStateMachine();
            }
        }

        /// <summary>
        /// Logs a warning when no starting state is set.
        /// </summary>
        void StartStateMachine()
        {
            if (string.IsNullOrEmpty(startingStateID))
            {
                Debug.LogWarning("No starting state set for state machine");
            }
            else
            {
                ChangeToState(startingStateID);
            }
        }

        /// <summary>
        /// Non-root machines wait for their parent to start them. The root gets an empty parent
        /// stack and binds itself as "RootStateMachine" before its first state is created.
        /// </summary>
        void Start()
        {
            if (isRootStateMachine)
            {
                this.stateFactory.SetStateFactoryStack(new StateFactory[] { });
                this.stateFactory.BindObject("RootStateMachine", this);
                StartStateMachine();
            }
        }
    }
}
