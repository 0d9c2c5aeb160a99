/*
 * Animator state behaviour that sends a configured message to the animated GameObject when its
 * state is entered or exited. No receiver is required.
 */
using UnityEngine;

public class Mechanim_BaseStateBehavior_AnimationStateMessages : StateMachineBehaviour
{
	/// <summary>
	/// Picks which of the two callbacks sends the message; the other one does nothing.
	/// </summary>
	public enum OnEnum {enter,exit};
		
	[SerializeField]
	string message;
	
	[SerializeField]
	OnEnum on;

	override public void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(on == OnEnum.enter)
			animator.gameObject.SendMessage(message,SendMessageOptions.DontRequireReceiver);
	}
	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(on == OnEnum.exit)
			animator.gameObject.SendMessage(message,SendMessageOptions.DontRequireReceiver);
	}
}
