/*
 * Runs the floor-tracking screen for the Wikitude path. On Start it checks the store location:
 * outside the store it shows an error dialog that leads back to MainMenu, and inside it swaps the
 * main camera for the Wikitude camera and tracker and shows floor instructions. The photo button
 * hides tagged grids and the listed UI, captures the screen at the end of a frame, restores the UI
 * a second later and moves to ScreenshotShare. Destroy swaps the cameras back before the base
 * teardown. The StateParameter fields are never assigned in this class, so they must be filled
 * before Start runs.
 */
using Wikitude;
using UnityEngine;
using System.Collections;

namespace SelriLia
{
    public class EnvironmentWikitudeStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [HeaderAttribute("State Specific")]

        [SerializeField]
        private GameObject WikitudeCamera;

        [SerializeField]
        protected Canvas uiCanvas;

        [StateParameter("MainCamera")]
        private Camera mainCamera;

        [StateParameter("LocationManager")]
        private LocationManager locationManager;

        [SerializeField]
        private GameObject hamburgerMenu;

        [SerializeField]
        private GameObject[] uiToDisableForScreenshot;

        [SerializeField]
        private Animator toggleButton;

        [SerializeField]
        private InstantTracker tracker;

        [SerializeField]
        private string screenshotName = "screenshot.png";

        [StateParameter("NativeShare")]
        private NativeShare nativeShare;

        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        [StateParameter("DialogManager")]
        private DialogBoxManager dialogManager;

        [StateParameter("AnalyticsManager")]
        private AnalyticsManager analyticsManager;

        [SerializeField]
        private InstantTrackingController wikitudeTrackingController;

        /// <summary>
        /// Exposes the injected unlocking manager to other code; it stays null until the
        /// StateParameter field has been filled.
        /// </summary>
        public UnlockingManager _unlockingManager
        {
            get
            {
                return unlockingManager;
            }
        }

        /// <summary>
        /// Offers only this behaviour for binding; its PostBindInit does nothing.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IBindableObject> GetInjectableObjects()
        {
            return new IBindableObject[] { this };
        }

        public void PostBindInit()
        {

        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
        }

        /// <summary>
        /// ARKit devices open the Characters state; every other device opens CharactersWikitude.
        /// </summary>
        public void OnClickCharactersButton()
        {
            if (DeviceInfo.instance.isARKit())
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

        public void DisplayLocationError()
        {
            // The OK callback leaves this screen for MainMenu, so tracking is never started
            // outside the store.
            dialogManager.PresentDialog(uiCanvas, "Visit your local Jalvavia to transform the aisles into the lands of Wakanda.", "OK", () => { SendChangeRequest("MainMenu"); });
        }

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetActive(true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetActive(false);
        }

        public void OnTakePictureClicked()
        {
            // Tagged grids are deactivated so they are left out of the photo; nothing in this
            // class turns them back on. FindGameObjectsWithTag returns an empty array when nothing
            // matches, so the loop then does nothing.
            var grids = GameObject.FindGameObjectsWithTag("Grid");

            if(grids != null)
            {
                foreach (var grid in grids)
                {
                    grid.SetActive(false);
                }
            }

            // Each entry's own activeSelf is recorded before it is hidden, so ResizeFrame can
            // restore exactly what was visible. Null entries keep false and are skipped both here
            // and on restore.
            var uiActiveStates = new bool[uiToDisableForScreenshot.Length];
            for (int i = 0; i < uiToDisableForScreenshot.Length; ++i)
            {
                if (uiToDisableForScreenshot[i] != null)
                {
                    uiActiveStates[i] = uiToDisableForScreenshot[i].activeSelf;
                    uiToDisableForScreenshot[i].SetActive(false);
                }
            }

            StartCoroutine(SavePicture(uiActiveStates));
        }

        IEnumerator SavePicture(bool[] activeStates)
        {
            // Waiting to the end of the frame lets this frame render without the hidden UI before
            // the capture.
            yield return new WaitForEndOfFrame();

            nativeShare.CaptureScreenshot(true, screenshotName);
            StartCoroutine(ResizeFrame(activeStates));
        }

        IEnumerator ResizeFrame(bool[] activeStates)
        {
            // The UI stays hidden for one second after the capture call, then each non-null entry
            // gets back its recorded state. For example, an item that was inactive before the
            // photo stays inactive.
            yield return new WaitForSeconds(1.0f);

            for (int i = 0; i < uiToDisableForScreenshot.Length; ++i)
            {
                if (uiToDisableForScreenshot[i] != null)
                {
                    uiToDisableForScreenshot[i].SetActive(activeStates[i]);
                }
            }

            yield return new WaitForEndOfFrame();

            SendChangeRequest("ScreenshotShare");
        }

        void Start()
        {
            // Outside the store only the error dialog is shown, and the cameras are not swapped.
            if (!locationManager.AreWeInStore())
            {
                DisplayLocationError();
            }
            else
            {
                CloseHamburgerMenu();
                StartCoroutine(CameraFix());

                // The first visit shows the longer instructions, and the flag is stored only when
                // OK is pressed. Later visits show the shorter DisplayInstructions text instead.
                var seenInstructions = Prefs.GetBoolValue("FloorTrackInstructionsSeen");

                if (!seenInstructions)
                {
                    dialogManager.PresentDialog(uiCanvas, "CHARACTERS UNLOCKED!\n\n Look around your environment until you see a grid on the floor.", "OK", () =>
                    {
                        Prefs.SetBoolValue("FloorTrackInstructionsSeen", true);
                    });
                }
                else
                {
                    DisplayInstructions();
                }
            }
        }

        IEnumerator CameraFix()
        {

            // The main camera is turned off one frame end before the Wikitude camera and tracker
            // come on, so the two cameras are never active in the same frame.
            mainCamera.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();

            WikitudeCamera.SetActive(true);
            tracker.gameObject.SetActive(true);

            yield return null;

        }

        public void DisplayInstructions()
        {
            dialogManager.PresentDialog(uiCanvas, "To reveal Black Panther characters, aim your phone at the floor until a grid appears.", "OK", null);
        }

        void Update()
        {
        }

        /// <summary>
        /// Reverses the camera swap from CameraFix before the base teardown, so the main camera is
        /// active again for the next state.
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
            // Flips the animator's "active" bool on each call; only the button animation changes
            // here, not any grid object.
            toggleButton.SetBool("active", !toggleButton.GetBool("active"));
        }
    }
}
