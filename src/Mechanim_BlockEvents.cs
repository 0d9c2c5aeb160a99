/*
 * While the animator is in this state, the global event system object is switched off, and it is
 * switched back on when the state exits. Nothing happens when no GlobalValues instance exists.
 */
using UnityEngine;

public class Mechanim_BlockEvents : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(GlobalValues.instance)
			GlobalValues.instance.eventSystemObject.SetActive(false);
	}
	
	/// <summary>
	/// Because this runs on every update, the object is switched off again if other code turns it
	/// back on mid-state.
	/// </summary>
	override public void OnStateUpdate(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(GlobalValues.instance)
			GlobalValues.instance.eventSystemObject.SetActive(false);
	}
	
	override public void OnStateExit(Animator animator , AnimatorStateInfo stateInfo , int layerIndex)
	{
		if(GlobalValues.instance)
			GlobalValues.instance.eventSystemObject.SetActive(true);
	}
}
