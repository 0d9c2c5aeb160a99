/*
 * Adds nothing to BaseState; its prefab's behaviour supplies all of the screen's logic.
 */
using UnityEngine;

namespace SelriLia
{
	public class EnvironmentWikitudeState : BaseState
	{
		public EnvironmentWikitudeState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
		{
		}
	}
}
