/*
 * Runs each screen of the app as a state object paired with a prefab. Instantiate clones the
 * prefab under the state root, takes its BaseStateBehaviour and subscribes to its change and back
 * events; Destroy undoes this in reverse, so Destroy is only valid after Instantiate. When the
 * behaviour asks to leave, the state animates out and raises StateRequestsChange or
 * StateRequestsBack from CloseRoutine. That routine waits for the transition screen to fill and,
 * when an enabled animator exists, for the behaviour's isOpen flag to turn false. BaseSubState
 * also picks up a StateMachine component from the cloned prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.iOS;

namespace SelriLia
{
	//Base class for every State to inherit from
	public class BaseState
	{
		/// <summary>
		/// Both events start with an empty delegate, so Invoke is safe to call even when no
		/// listener is subscribed.
		/// </summary>
		public event StateRequestsChangeHandler StateRequestsChange = delegate {};
		public event Action StateRequestsBack = delegate {};

		/// <summary>
		/// Only stores references; no GameObject exists until Instantiate is called.
		/// </summary>
		public BaseState(GameObject stateRoot, GameObject statePrefab, string id)
		{
			this.stateRoot = stateRoot;
			this.statePrefab = statePrefab;
			this.id = id;
		}

		public virtual bool IncludeInStateStack => true;

		GameObject statePrefab;
		protected GameObject StatePrefab { get{ return statePrefab; } set{ statePrefab = value; } }

		GameObject activeObject;
		protected GameObject ActiveObject { get{ return activeObject; } set{ activeObject = value; } }

		string id;
		public string ID { get{ return id; } }

		BaseStateBehaviour stateBehaviour;
		protected BaseStateBehaviour StateBehaviour { get{ return stateBehaviour; } private set{ stateBehaviour = value; } }

		GameObject stateRoot;

		/// <summary>
		/// The prefab's root must carry a BaseStateBehaviour or a subclass, or GetComponent returns
		/// null and the subscriptions below throw.
		/// </summary>
		public virtual void Instantiate()
		{
			
			activeObject = GameObject.Instantiate(StatePrefab, stateRoot.transform);
			stateBehaviour = activeObject.GetComponent<BaseStateBehaviour>();

			//Subscribe to events
			stateBehaviour.StateBehaviourRequestsChange += OnStateBehaviourRequestsChange;
			stateBehaviour.StateBehaviourRequestsBack += OnStateBehaviourRequestsBack;
		}

		public virtual void Start()
		{
			// Called with no arguments, so the skip check never matches and an enabled animator
			// always gets the full "Active" transition.
			AnimateIn();
		}

		public virtual void Stop()
		{
			
		}
			
		/// <summary>
		/// Reached instead of a transition when the requested state ID equals this state's own ID.
		/// </summary>
		protected virtual void OnChangeStateToSelf()
		{	
			stateBehaviour.OnChangeStateToSelf();
		}

		/// <summary>
		/// The event handlers are removed before the behaviour's own Destroy runs, then the
		/// GameObject is destroyed. The references are cleared last, and a later Instantiate
		/// assigns them again.
		/// </summary>
		public virtual void Destroy()
		{
			stateBehaviour.StateBehaviourRequestsChange -= OnStateBehaviourRequestsChange;
			stateBehaviour.StateBehaviourRequestsBack 	-= OnStateBehaviourRequestsBack;

			stateBehaviour.Destroy();
		
			GameObject.Destroy(activeObject);

			stateBehaviour = null;

			activeObject = null;

		}

		/// <summary>
		/// Passes on the behaviour's result, which is null in BaseStateBehaviour and an array
		/// holding the behaviour itself in the subclasses here.
		/// </summary>
		public IEnumerable<IBindableObject> GetInjectableObjects()
		{
			return stateBehaviour.GetInjectableObjects();
		}
			
		void OnStateBehaviourRequestsChange(string nextStateID, params object[] arguments)
		{
			SendChangeRequest(nextStateID, arguments);
		}

		/// <summary>
		/// Example: the state "Characters" asked for "Characters" only calls OnChangeStateToSelf,
		/// while a request for "ScreenshotShare" animates out and then raises StateRequestsChange.
		/// The same arguments go to AnimateOut, which looks for skipAnimation, and to the event.
		/// </summary>
		protected virtual void SendChangeRequest(string nextStateID, params object[] arguments)
		{
			if(nextStateID == ID){
				OnChangeStateToSelf();
				return;
			}
				

			AnimateOut(()=> {
				StateRequestsChange.Invoke(nextStateID, arguments);
			}, arguments);
		}

		void OnStateBehaviourRequestsBack()
		{
			SendRequestBackEvent();
		}

		/// <summary>
		/// A back request carries no arguments, so it can never skip the animation or the circle
		/// wipe.
		/// </summary>
		protected virtual void SendRequestBackEvent()
		{
			AnimateOut(()=> {
				StateRequestsBack.Invoke();
			});
		}

		/// <summary>
		/// Returns true only if some argument is exactly of type TransitionBehavior and equals the
		/// given value, and false for an empty array. It logs the argument count and each
		/// argument's type.
		/// </summary>
		private bool HasTransitionBehavior(TransitionBehavior _checkState, params object[] arguments)
		{
			Debug.Log("there are " + arguments.Length + " arguments");
			foreach(var arg in arguments) {
				Debug.Log(arg.GetType().ToString());
				if(arg.GetType() == typeof(TransitionBehavior)) {
					if((TransitionBehavior)arg == _checkState)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Without an animator, or with a disabled one, nothing is animated in.
		/// </summary>
		protected virtual void AnimateIn(params object[] arguments){

			//Transition In Sequence (Do Animations, trigger Active sequence function when finished.
			if(stateBehaviour.animator != null && stateBehaviour.animator.enabled == true){
				if(HasTransitionBehavior(TransitionBehavior.skipAnimation, arguments)) {
					//skip transition
					
					stateBehaviour.animator.SetTrigger("SkipToActive");
				}else{
					//play transition
					stateBehaviour.animator.SetBool("Active", true);
				}
			}
		}
		/// <summary>
		/// The circle wipe starts only when skipAnimation is absent and a
		/// TransitionScreen_Controller instance exists. That same check later decides whether
		/// CloseRoutine waits for the screen to fill. The hasAnimator flag tells CloseRoutine
		/// whether it must also wait for isOpen.
		/// </summary>
		protected virtual void AnimateOut(Action postAnimateOutAction, params object[] arguments)
		{
			if(stateBehaviour.animator != null && stateBehaviour.animator.enabled == true){
				if(HasTransitionBehavior(TransitionBehavior.skipAnimation, arguments)) {
					//skip transition
					stateBehaviour.animator.SetTrigger("SkipToInactive");
				} else {
					//play transition
					stateBehaviour.animator.SetBool("Active", false);
					
					if(TransitionScreen_Controller.instance) {
						TransitionScreen_Controller.instance.DoCircleWipe();
					}
				}

				// BaseState is not a MonoBehaviour, so the coroutine runs on the behaviour and
				// needs that behaviour's GameObject to be active.
				stateBehaviour.StartCoroutine(CloseRoutine(postAnimateOutAction, true, arguments));
			}
			else {
				if(!HasTransitionBehavior(TransitionBehavior.skipAnimation, arguments) && TransitionScreen_Controller.instance) {
					TransitionScreen_Controller.instance.DoCircleWipe();
				}
				stateBehaviour.StartCoroutine(CloseRoutine(postAnimateOutAction, false, arguments));
			}
		}

		/// <summary>
		/// The callback runs only after both waits have passed: first isFilled on the transition
		/// screen, then isOpen turning false. With skipAnimation and no animator, it runs on the
		/// coroutine's first step.
		/// </summary>
		protected IEnumerator CloseRoutine(Action postAnimateOutAction, bool hasAnimator, params object[] arguments) {
			
			if(!HasTransitionBehavior(TransitionBehavior.skipAnimation, arguments) && TransitionScreen_Controller.instance) {
				//beef up to prevent leaving transitions before filled
				yield return new WaitUntil(() => TransitionScreen_Controller.instance.isFilled);
			}

			if(hasAnimator) {
				yield return new WaitUntil( () => { 
						return !stateBehaviour.isOpen;
				});
			}

			postAnimateOutAction();
		}
	}

	/// <summary>
	/// Component side of a state. Subclasses call SendChangeRequest or SendBackRequest, BaseState
	/// listens to both events, and isOpen is written by OnEnterOpen and OnEnterClosed and read by
	/// CloseRoutine.
	/// </summary>
	public class BaseStateBehaviour : MonoBehaviour
	{	
		public event StateGameObjectRequestsChangeHandler StateBehaviourRequestsChange = delegate {};
		public event Action StateBehaviourRequestsBack = delegate {};

		[Header("Base")]
		public Animator animator;

		/// <summary>
		/// Must become false for CloseRoutine to finish when an animator is used.
		/// </summary>
		[HideInInspector] public bool isOpen;

		protected void SendChangeRequest(string nextStateID, params object[] arguments)
		{
			StateBehaviourRequestsChange.Invoke(nextStateID, arguments);
		}

		public void SendBackRequest()
		{
			
			StateBehaviourRequestsBack.Invoke();
		}

		public virtual void Destroy()
		{
			
		}

		public virtual void OnChangeStateToSelf()
		{
			
		}

		public virtual IEnumerable<IBindableObject> GetInjectableObjects()
		{
			return null;
		}

		protected void OnEnterOpen(){
			isOpen = true;
		}

		protected void OnEnterClosed(){
			isOpen = false;
		}
	}


	//SubState - Meant for child FSM
	public class BaseSubState : BaseState {

		/// <summary>
		/// Set in Instantiate from the cloned prefab and cleared in Destroy.
		/// </summary>
		StateMachine subStateMachine;
		public StateMachine SubStateMachine {
			get {
				return subStateMachine;
			}
		}
			
		public override void Instantiate ()
		{
			base.Instantiate ();

			// Found on the same GameObject as the behaviour; null if the prefab has no
			// StateMachine there.
			subStateMachine = StateBehaviour.GetComponent<StateMachine>();

		}

		/// <summary>
		/// The reference is dropped before base.Destroy destroys the GameObject that holds the
		/// StateMachine.
		/// </summary>
		public override void Destroy ()
		{
			Debug.Log("Destroy");

			subStateMachine = null;

			base.Destroy();
			
		}

		public BaseSubState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
		{


		}
	}
}
