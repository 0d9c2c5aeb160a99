/*
 * Drives the Wikitude character viewer. Start hands the camera swap to CameraFix, hides characters
 * and lock buttons, and shows either a one-time floor-tracking dialog or the standard
 * instructions. Placing a character is left to InstantTrackingController by scroll-snap page, and
 * Update only refreshes the name label. Photos follow the same hide, capture, restore and
 * "ScreenshotShare" sequence as the ARKit screen. Destroy switches the Wikitude camera off and the
 * main camera back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine.XR.iOS;
using Wikitude;

namespace SelriLia
{
	public class CharacterWikitudeStateBehaviour : BaseStateBehaviour, IBindableObject
	{
		[System.Serializable]
		public class CharacterRecord
		{
			public string characterName;
			public GameObject characterGraphic;
		}

		[Header("State Specific")]
        [SerializeField] private GameObject WikitudeCamera;
		[SerializeField] protected Canvas uiCanvas;
		[StateParameter("MainCamera")] private Camera mainCamera;
		[SerializeField] string screenshotName = "screenshot.png";
		[SerializeField] protected TextMeshProUGUI characterName;
		[SerializeField] protected CharacterRecord[] characters;

		public PhotoButtonFix[] characterButtons;
		public GameObject cameraButton;

		private bool characterSpawned = false;

		[SerializeField] Animator hamburgerMenu;

        [SerializeField] GameObject[] uiToDisableForScreenshot;

		[SerializeField] GameObject unlockPrompt;
		[SerializeField] Animator toggleButton;
		[SerializeField] InstantTracker tracker;

		//Managers
		[StateParameter("NativeShare")] NativeShare nativeShare;
		[StateParameter("UnlockingManager")] UnlockingManager unlockingManager;
		[StateParameter("DialogManager")] DialogBoxManager dialogManager;
		[StateParameter("AnalyticsManager")] AnalyticsManager analyticsManager;

        [SerializeField] HorizontalScrollSnap horizontalScrollSnap;
        [SerializeField] InstantTrackingController wikitudeTrackingController;

        /// <summary>
        /// Read-only access to the injected unlock manager and the serialized scroll snap.
        /// </summary>
        public UnlockingManager _unlockingManager{ get { return unlockingManager; } }
        public HorizontalScrollSnap _horizontalScrollSnap { get { return horizontalScrollSnap; } }

        public override IEnumerable<IBindableObject> GetInjectableObjects()
		{
			return new IBindableObject[] { this };
		}

		public void PostBindInit() {
			//hide locks if unlocked
			if(isUnlocked) {
				for(int i = 0; i < characterButtons.Length; i++)
					characterButtons[i].HideUnlockButton();
			}
		}

		public void GoToSection(string section) {

            SendChangeRequest(section);
		}

		/// <summary>
		/// ARKit devices go to "Environment", all others to "WakandaWikitude".
		/// </summary>
		public void OnClickWakandaButton()
		{
			if(DeviceInfo.instance.isARKit())
			{
				Debug.Log("Going to Wakanda");
	            
                GoToSection("Environment");
			}
			else
			{
				Debug.Log("Going to Wakanda Wikitude");
				GoToSection("WakandaWikitude");
			}
		}

		public void OnClickCharacterButton(int button)
		{
		}

		private void TurnOffAllCharacters()
		{
			for(int i = 0; i < characters.Length; i++)
			{
				characters[i].characterGraphic.SetActive(false);
			}
		}

		/// <summary>
		/// Page 0 calls PlaceModelPanther and pages 1 to 3 call PlaceModelLocked with the page
		/// index, each logging analytics. Any other page leaves all graphics off and logs nothing.
		/// Unlock status is not checked here.
		/// </summary>
		public void SelectCharacter()
		{
			TurnOffAllCharacters();
			int currentShown = horizontalScrollSnap._currentPage;

			switch(currentShown)
			{
				case 0:
					wikitudeTrackingController.PlaceModelPanther(currentShown);
					analyticsManager.LogEvent("Characters", "CharacterSelected", characters[currentShown].characterName, 0);
					break;
				case 1:
					wikitudeTrackingController.PlaceModelLocked(currentShown);
					analyticsManager.LogEvent("Characters", "CharacterSelected", characters[currentShown].characterName, 0);
					break;
				case 2:
					wikitudeTrackingController.PlaceModelLocked(currentShown);
					analyticsManager.LogEvent("Characters", "CharacterSelected", characters[currentShown].characterName, 0);
					break;
				case 3:
					wikitudeTrackingController.PlaceModelLocked(currentShown);
					analyticsManager.LogEvent("Characters", "CharacterSelected", characters[currentShown].characterName, 0);
					break;
				default:
					break;
			}
				
		}

		public bool isUnlocked {
			get {
                return unlockingManager.IsContentUnlocked("characters");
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


		/// <summary>
		/// Unlike the ARKit screen, no "Grid" object is hidden before the picture.
		/// </summary>
		public void OnTakePictureClicked()
		{
						
			//check unlock status if on a unlockable demo and enable unlocking
            if (!isUnlocked && horizontalScrollSnap._currentPage > 0)
            {
                unlockingManager.RequestContentUnlock("characters");

                SendChangeRequest("SignageUnlock");
            }
			else {
				//cache current ui element state and turn off ui elements
				bool[] activeStates = new bool[uiToDisableForScreenshot.Length];

				// Null entries are skipped here and in the restore loop.
				for(int i = 0; i < uiToDisableForScreenshot.Length; i++)
				{
					if (uiToDisableForScreenshot[i] != null)
					{
						activeStates[i] = uiToDisableForScreenshot[i].activeSelf;
						uiToDisableForScreenshot[i].SetActive(false);
					}
				}
					
                StartCoroutine(SavePicture(activeStates));
			}
		}

		private IEnumerator SavePicture(bool[] activeStates)
		{
			//wait until frame is done rendering to make screenshot
			yield return new WaitForEndOfFrame();

			nativeShare.CaptureScreenshot(true, screenshotName);
			StartCoroutine (ResizeFrame (activeStates));
		}

		/// <summary>
		/// Restores the cached states one scaled second after the capture, then waits a frame
		/// before requesting "ScreenshotShare".
		/// </summary>
		private IEnumerator ResizeFrame(bool[] activeStates)
		{
			yield return new WaitForSeconds(1.0f);

			for(int i = 0; i < uiToDisableForScreenshot.Length; i++) {
				if(uiToDisableForScreenshot[i] != null) 
					uiToDisableForScreenshot[i].SetActive(activeStates[i]);
			}

			yield return new WaitForEndOfFrame();

			SendChangeRequest("ScreenshotShare");
		}

		/// <summary>
		/// CameraFix runs synchronously up to its first yield, so the main camera is already off
		/// when the rest of Start runs.
		/// </summary>
		private void Start()
		{
            StartCoroutine(CameraFix());

			TurnOffAllCharacters();
			CloseHamburgerMenu();
			unlockPrompt.SetActive(false);

			if(isUnlocked)
			{
				Debug.Log("Turning off lock buttons - there are " + characterButtons.Length);
				//hide buttons if already unlocked
				for(int i = 0; i < characterButtons.Length; i++)
				{
					Debug.Log("Hiding lock button " + i);
					characterButtons[i].HideUnlockButton();
				}
			}

			//check for floor tracking instructions preference
			bool hasSeenInstructions = Prefs.GetBoolValue("FloorTrackInstructionsSeen");

			// On the first run, this dialog replaces the standard instructions, and pressing OK
			// marks the preference as seen.
			if(!hasSeenInstructions) {
				dialogManager.PresentDialog(uiCanvas,
					"CHARACTERS UNLOCKED!\n\n Look around your environment until you see a grid on the floor.",
					"OK", () => { Prefs.SetBoolValue("FloorTrackInstructionsSeen", true); },
					true);
			} else {

				DisplayInstructions();
			}
		}

        /// <summary>
        /// The Wikitude camera and the tracker are enabled only after the end of the frame in which
        /// the main camera was turned off.
        /// </summary>
        private IEnumerator CameraFix() {
            mainCamera.gameObject.SetActive(false);

            yield return new WaitForEndOfFrame();

            WikitudeCamera.SetActive(true);
            tracker.gameObject.SetActive(true);
        }

		/// <summary>
		/// Shows the unlock prompt only for pages above 0 while the "characters" content is locked.
		/// </summary>
		public void OnSelectionChanged()
		{
			//turn off/on the TakePictureButton
			if(horizontalScrollSnap.CurrentPage > 0 && !isUnlocked) {
				unlockPrompt.SetActive(true);
			}
			else {
				unlockPrompt.SetActive(false);
			}
		}

		public void DisplayInstructions() {
			dialogManager.PresentDialog(uiCanvas, 
				"To reveal Black Panther characters, aim your phone at the floor until a grid appears.", 
				"OK", null, 
				true);
		}

		void Update()
		{
			characterName.text = characters[horizontalScrollSnap._currentPage].characterName;
		}

        /// <summary>
        /// Switches the cameras back before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
			WikitudeCamera.SetActive(false);
			mainCamera.gameObject.SetActive(true);
            base.Destroy();
        }

        public void ToggleGrid()
        {
            Debug.Log("TOGGLED");

			toggleButton.SetBool("active", !toggleButton.GetBool("active"));
		}
	}
}
