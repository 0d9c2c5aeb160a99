/*
 * Drives the ARKit environment screen. Start captures Camera.main and asks LocationManager whether
 * the device is in a store. If not, an error dialog offers a way back to "MainMenu"; if so, it
 * swaps to the ARKit camera and shows instructions. It then destroys every loaded object named
 * "ARKitWorldTrackingRemoteConnection". Photos use the same hide, capture, restore and
 * "ScreenshotShare" sequence, without any unlock gating. Destroy switches the main camera back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace SelriLia
{
	public class EnvironmentStateBehaviour : BaseStateBehaviour, IBindableObject
	{
		[Header("State Specific")]
		[SerializeField] private GameObject ARKitCamera;
		/// <summary>
		/// Filled in Start and re-enabled in Destroy.
		/// </summary>
		private GameObject mainCamera;
		public GameObject cameraButton;
		[SerializeField] Animator hamburgerMenu;
		[StateParameter("DialogManager")] DialogBoxManager dialogManager;
		[SerializeField] protected Canvas uiCanvas;
		[SerializeField] GameObject[] uiToDisableForScreenshot;
		[SerializeField] string screenshotName = "screenshot.png";
		[StateParameter("NativeShare")] NativeShare nativeShare;
		[StateParameter("LocationManager")] LocationManager locationManager;

		public override IEnumerable<IBindableObject> GetInjectableObjects()
		{
			return new IBindableObject[] { this };
		}

		public void PostBindInit()
		{
			
		}

		public void GoToSection(string section) {

			SendChangeRequest(section);
		}

		public void OnClickCharactersButton()
		{
			if(DeviceInfo.instance.isARKit())
			{
				Debug.Log("Going to Characters");

				GoToSection("Characters");
			}
			else
			{
				Debug.Log("Going to Characters Wikitude");
				GoToSection("CharactersWikitude");
			}
		}

        public void OpenHamburgerMenu()
		{
			hamburgerMenu.SetBool("Active", true);
		}

		public void CloseHamburgerMenu()
		{
			hamburgerMenu.SetBool("Active", false);
		}

        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();

			//close Hamburger Menu
            CloseHamburgerMenu();
        }

		public void OnTakePictureClicked()
		{
			// Caches each element's active state so ResizeFrame can restore it; null entries keep
			// false.
			bool[] activeStates = new bool[uiToDisableForScreenshot.Length];

			for (int i = 0; i < uiToDisableForScreenshot.Length; i++)
			{
				if (uiToDisableForScreenshot [i] != null)
				{
					activeStates [i] = uiToDisableForScreenshot [i].activeSelf;
					uiToDisableForScreenshot [i].SetActive (false);
				}
			}

			StartCoroutine (SavePicture(activeStates));
		}

		private IEnumerator SavePicture(bool[] activeStates)
		{
			// Captures only after the frame without the hidden UI has finished rendering.
			yield return new WaitForEndOfFrame();

			nativeShare.CaptureScreenshot(true, screenshotName);
			StartCoroutine (ResizeFrame (activeStates));
		}

		/// <summary>
		/// Restores the cached states one scaled second after the capture, then waits a frame
		/// before moving to the share screen.
		/// </summary>
		private IEnumerator ResizeFrame(bool[] activeStates)
		{
			yield return new WaitForSeconds(1.0f);
			
			for (int i = 0; i < uiToDisableForScreenshot.Length; i++) {
				if (uiToDisableForScreenshot[i] != null) {
					uiToDisableForScreenshot[i].SetActive (activeStates[i]);
				}
			}

			yield return new WaitForEndOfFrame();
			SendChangeRequest("ScreenshotShare");
		}

		/// <summary>
		/// Pressing OK requests "MainMenu", so this screen is left as soon as the dialog is
		/// dismissed.
		/// </summary>
		public void DisplayLocationError() {
			dialogManager.PresentDialog(uiCanvas, 
				"Visit your local Jalvavia to transform the aisles into the lands of Wakanda.", 
				"OK", () => { SendChangeRequest("MainMenu"); }, 
			    true);
		}

		public void DisplayInstructions() {
			dialogManager.PresentDialog(uiCanvas, 
				"To reveal Wakanda, walk down an aisle. Aim your phone at the floor until\n it is filled with terrain. \nTurn around and wait for Wakanda to appear.", 
				"OK", null, 
				true);
		}

		private void Start()
		{
			// A camera tagged MainCamera must be enabled when Start runs, or Camera.main is null
			// and this line throws.
			mainCamera = Camera.main.gameObject;
			CloseHamburgerMenu();

			if(!locationManager.AreWeInStore()) {
				DisplayLocationError();
			}
			else {
				// The cameras are swapped only when the location check passes; Destroy re-enables
				// the main camera in both cases.
				mainCamera.SetActive(false);
				ARKitCamera.SetActive(true);
				DisplayInstructions();
			}
			// Runs in both branches of the location check.
			cleanup();
		}

		/// <summary>
		/// Resources.FindObjectsOfTypeAll also returns inactive objects, and every object whose
		/// name matches exactly is destroyed.
		/// </summary>
		private void cleanup()
		{
			string objName = "ARKitWorldTrackingRemoteConnection";
			IEnumerable<GameObject> q = from x in Resources.FindObjectsOfTypeAll<GameObject>()
				      where x.name == objName
				           select x;
			
			foreach(GameObject g in q) {
				Destroy(g);
			}
		}

		private void Update()
		{
			
		}

        /// <summary>
        /// The ARKit camera is turned off and the main camera restored before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
			ARKitCamera.SetActive(false);
			mainCamera.SetActive(true);
            base.Destroy();
        }
    }
}
