using UnityEngine;

namespace SelriLia
{
	public class BaseUIRootStateBehaviour : BaseStateBehaviour
	{
		[SerializeField] protected GameObject uiElements;

		private GameObject uiRoot;
		public GameObject UIRoot { get{ return uiRoot; } internal set{ 

				uiRoot = value;

				// The old parent is read before reparenting. If it was a Canvas, it is destroyed
				// after the move so no empty Canvas is left.
				GameObject oldCanvas = uiElements.transform.parent.gameObject;

				uiElements.transform.SetParent(uiRoot.transform);

				//If there was a canvas associated to this state, destroy it to reduce extra Canvases
				if(oldCanvas.GetComponent<Canvas>() != null){
					Destroy(oldCanvas); 
				}
			} 
		}

	}
}
