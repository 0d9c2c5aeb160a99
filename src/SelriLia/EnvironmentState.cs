/*
 * Adds nothing to BaseState; the prefab's behaviour drives this state.
 */
using UnityEngine;

namespace SelriLia
{
	public class EnvironmentState : BaseState
	{
		public EnvironmentState(GameObject stateRoot, GameObject statePrefab, string id) : base(stateRoot, statePrefab, id)
		{
		}
	}
}
