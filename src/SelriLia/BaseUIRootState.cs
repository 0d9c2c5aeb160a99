/*
 * Passes a shared UI root into the behaviour after instantiation; the behaviour's UIRoot setter
 * moves its UI elements under it and destroys their old parent when that parent has a Canvas.
 */
using UnityEngine;

namespace SelriLia
{
	//Example UI Base State
	public class BaseUIRootState : BaseState
	{
		/// <summary>
		/// Must hold a value before Instantiate runs, because Instantiate hands it straight to the
		/// behaviour.
		/// </summary>
		[StateParameter("UIRoot")]
		protected GameObject uiRoot;



		public BaseUIRootState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
		{



		}


		/// <summary>
		/// The cast requires the prefab's behaviour to be a BaseUIRootStateBehaviour; any other
		/// type throws InvalidCastException.
		/// </summary>
		public override void Instantiate ()
		{
			base.Instantiate ();

			((BaseUIRootStateBehaviour) StateBehaviour).UIRoot = uiRoot;
		}
	}
}
