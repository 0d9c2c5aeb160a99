/*
 * Deactivates the animated GameObject at one chosen point of the attached state: on entering it,
 * during its update, or on exiting it.
 */
using UnityEngine;

public class Mechanim_DisableOn : StateMachineBehaviour
{
	/// <summary>
	/// Only the callback matching the chosen value acts; the other two do nothing.
	/// </summary>
	public enum OnEnum {Enter,Update,Exit};
	
	[SerializeField]
	OnEnum disableOn;
	
	override public void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(disableOn == OnEnum.Enter)
			animator.gameObject.SetActive(false);
	}
	
	override public void OnStateUpdate(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(disableOn == OnEnum.Update)
			animator.gameObject.SetActive(false);
	}

	override public void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(disableOn == OnEnum.Exit)
			animator.gameObject.SetActive(false);
	}
}
