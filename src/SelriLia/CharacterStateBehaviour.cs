/*
 * Drives the ARKit character viewer. Start swaps the main camera for the ARKit camera, resets the
 * AR scene, hides every character and shows instructions. Update shows the character for the
 * current scroll-snap page the first time a tracking feature is found, and refreshes its name
 * every frame. Pages above 0 need the "characters" content unlocked through UnlockingManager. A
 * photo hides the listed UI, captures a screenshot at the end of a frame, restores the UI a second
 * later and then requests "ScreenshotShare". Destroy switches the cameras back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;
using UnityEngine.XR.iOS;



namespace SelriLia
{
	public class CharacterStateBehaviour : BaseStateBehaviour, IBindableObject
	{
		/// <summary>
		/// Entries are indexed by scroll-snap page, so characters[i] must line up with page i.
		/// </summary>
		[System.Serializable]
		public class CharacterRecord
		{
			public string characterName;
			public GameObject characterGraphic;
		}

		[Header("State Specific")]
		[SerializeField] private GameObject ARKitCamera;
		[SerializeField] private UnityARHitTestExampleEdit arkit;
		[SerializeField] protected Canvas uiCanvas;
		[SerializeField] string screenshotName = "screenshot.png";
		[SerializeField] protected TextMeshProUGUI characterName;

		[SerializeField] protected HorizontalScrollSnap horizontalScrollSnap;
		[SerializeField] protected CharacterRecord[] characters;

		public PhotoButtonFix[] characterButtons;
		public GameObject cameraButton;

		/// <summary>
		/// Latches the first tracking hit, so the character appears and the placement dialog is
		/// offered only once per instance.
		/// </summary>
		private bool characterSpawned = false;
		private int swipe;

		[SerializeField] Animator hamburgerMenu;

		//Managers
		[StateParameter("NativeShare")] NativeShare nativeShare;
		[StateParameter("UnlockingManager")] UnlockingManager unlockingManager;

		[SerializeField] GameObject[] uiToDisableForScreenshot;

		[SerializeField] GameObject unlockPrompt;
		[SerializeField] Animator toggleButton;

		[StateParameter("DialogManager")] DialogBoxManager dialogManager;
		[StateParameter("AnalyticsManager")] AnalyticsManager analyticsManager;

		[StateParameter("MainCamera")] private Camera mainCamera;

		public override IEnumerable<IBindableObject> GetInjectableObjects()
		{
			return new IBindableObject[] { this };
		}

		/// <summary>
		/// Repeats the lock-hiding that Start does.
		/// </summary>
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
		/// ARKit devices go to "Characters", all others to "CharactersWikitude".
		/// </summary>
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

		/// <summary>
		/// The button index is used directly as the scroll-snap screen index.
		/// </summary>
		public void OnClickCharacterButton(int button)
		{
			horizontalScrollSnap.GoToScreen(button);
		}

		private void TurnOffAllCharacters()
		{
			for(int i = 0; i < characters.Length; i++)
			{
				characters[i].characterGraphic.SetActive(false);
			}
		}

		/// <summary>
		/// Page 0 is always free, while other pages need the unlock. For example, locked on page 2,
		/// every graphic is turned off, nothing is shown and no analytics event is logged.
		/// </summary>
		public void SelectCharacter()
		{
			TurnOffAllCharacters();
			int currentShown = horizontalScrollSnap._currentPage;


			if(isUnlocked || currentShown == 0) {
				characters[currentShown].characterGraphic.SetActive(true);
				analyticsManager.LogEvent("Characters", "CharacterSelected", characters[currentShown].characterName, 0);
			}
		}

		/// <summary>
		/// Asks the manager on each read, so it reflects unlocks made while this screen is open.
		/// </summary>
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
        /// Selecting this state's own section again only closes the menu instead of rebuilding the
        /// state.
        /// </summary>
        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();

			//clear out this UI
			CloseHamburgerMenu();
        }


		public void OnTakePictureClicked()
		{
			// The first object tagged "Grid" is hidden even when the locked path is taken.
			GameObject grid = GameObject.FindGameObjectWithTag("Grid");

			if(grid != null)
				grid.SetActive(false);

			// Example: locked on page 1, an unlock is requested and the state moves to
			// "SignageUnlock" without taking a picture.
			if(!isUnlocked && horizontalScrollSnap._currentPage > 0) {
				unlockingManager.RequestContentUnlock("characters");

				SendChangeRequest("SignageUnlock");
			}
			else {
                //cache current ui element state and turn off ui elements
                bool[] activeStates = new bool[uiToDisableForScreenshot.Length];

                for(int i = 0; i < uiToDisableForScreenshot.Length; i++)
                {
                    // Null entries are skipped; their slots keep false, and the restore loop skips
                    // them too.
                    if (uiToDisableForScreenshot[i] != null)
                    {
                        activeStates[i] = uiToDisableForScreenshot[i].activeSelf;
                        uiToDisableForScreenshot[i].SetActive(false);
                    }
                }

				StartCoroutine(SavePicture(activeStates));
			}
		}

		/// <summary>
		/// Waiting for the end of the frame lets the frame without the hidden UI finish rendering
		/// before the capture.
		/// </summary>
		private IEnumerator SavePicture(bool[] activeStates)
		{
			//wait until frame is done rendering to make screenshot
			yield return new WaitForEndOfFrame();

			nativeShare.CaptureScreenshot(true, screenshotName);
			StartCoroutine (ResizeFrame (activeStates));
		}

		/// <summary>
		/// Restores each element's cached active state one scaled second after the capture, waits
		/// one more frame and then asks for the share screen.
		/// </summary>
		private IEnumerator ResizeFrame(bool[] activeStates)
		{
			yield return new WaitForSeconds(1.0f);

			for (int i = 0; i < uiToDisableForScreenshot.Length; i++) {
				if (uiToDisableForScreenshot [i] != null) {
					uiToDisableForScreenshot [i].SetActive (activeStates[i]);
				}
			}

			yield return new WaitForEndOfFrame ();

			SendChangeRequest("ScreenshotShare");
		}
			
		/// <summary>
		/// The main camera is off before the ARKit camera comes on about 0.03 seconds later, so the
		/// two are not active at once.
		/// </summary>
		private IEnumerator Start()
		{
			mainCamera.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.03f);
			ARKitCamera.SetActive(true);

			UnityARKitReset arReset = new UnityARKitReset();
			arReset.ResetScene();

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
				
			DisplayInstructions();

		}

		/// <summary>
		/// Shows the unlock prompt only for pages above 0 while locked. For example, page 0 always
		/// hides it.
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

		/// <summary>
		/// The page index must stay within the characters array, since it is read every frame.
		/// </summary>
		void Update()
		{
			if(arkit.trackingFeatureFound && !characterSpawned)
			{
				characters[horizontalScrollSnap._currentPage].characterGraphic.SetActive(true);
				characterSpawned = true;

				//check for Character Place Instructions Seen Preferences
				bool displayCharacterPlaceInstructions = Prefs.GetBoolValue("CharacterPlaceInstructionsSeen");

				// The dialog appears only while the preference reads false; pressing OK stores
				// true, so it shows until it has been dismissed once.
				if(!displayCharacterPlaceInstructions) {
					dialogManager.PresentDialog(uiCanvas,
						"FLOOR FOUND!\n\n Tap anywhere on the floor you'd like to move the character.",
						"OK", () => { Prefs.SetBoolValue("CharacterPlaceInstructionsSeen", true); },										
						true);
				}
			}

            characterName.text = characters[horizontalScrollSnap._currentPage].characterName;
		}

        /// <summary>
        /// The main camera is restored before the base cleanup runs.
        /// </summary>
        public override void Destroy()
        {
			ARKitCamera.SetActive(false);
			mainCamera.gameObject.SetActive(true);

            base.Destroy();
        }

        /// <summary>
        /// Flips the "active" bool on the toggle button's animator; this parameter name is
        /// lowercase, unlike the menu's "Active".
        /// </summary>
        public void ToggleGrid()
        {
            Debug.Log("TOGGLED");

			toggleButton.SetBool("active", !toggleButton.GetBool("active"));
		}

	}
}
