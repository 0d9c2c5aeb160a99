/*
 * Screen for Wikitude image recognition. Start swaps the injected main camera for the Wikitude
 * camera and image tracker, recognitions are forwarded as target names through ImageRecognized,
 * and Destroy swaps the cameras back before the base teardown. Menu buttons route ARKit devices to
 * ARKit states and other devices to Wikitude states, and the menu is an object shown or hidden
 * directly.
 */
using System;
using UnityEngine;
using System.Collections;
using Wikitude;

namespace SelriLia
{
    public class SpaceDetectionARStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [SerializeField]
        private ImageTracker imageTracker;

        [SerializeField]
        private GameObject wikitudeCamera;

        [SerializeField]
        private Canvas uiCanvas;

        [SerializeField]
        private GameObject hamburgerMenu;

        /// <summary>
        /// Starts with an empty handler, so OnImageRecognized can raise it before any state
        /// subscribes.
        /// </summary>
        public event Action<string> ImageRecognized = (string a) => { };

        [StateParameter("MainCamera")]
        private Camera mainCamera;

        /// <summary>
        /// Lets the state present dialogs on this screen's canvas.
        /// </summary>
        public Canvas UICanvas
        {
            get
            {
                return uiCanvas;
            }
        }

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
        /// Only the target's name is passed on; SpaceDetectionARState uses it as the unlock
        /// criterion.
        /// </summary>
        public void OnImageRecognized(ImageTarget target)
        {
            ImageRecognized(target.Name);
        }

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetActive(true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetActive(false);
        }

        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }

        void Start()
        {
            StartCoroutine(CameraFix());
            CloseHamburgerMenu();
        }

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

        public void OnClickWakandaButton()
        {
            if (DeviceInfo.instance.isARKit())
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

        IEnumerator CameraFix()
        {
            // The main camera goes off one frame end before the Wikitude camera and tracker come
            // on, so the two cameras are never active at once.
            mainCamera.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();

            wikitudeCamera.SetActive(true);
            imageTracker.gameObject.SetActive(true);

            yield return null;
        }

        public override void Destroy()
        {
            // Turns the Wikitude camera off before turning the main camera back on, the reverse of
            // CameraFix.
            wikitudeCamera.SetActive(false);

            Debug.Log("Wiki Cam");

            mainCamera.gameObject.SetActive(true);

            Debug.Log("Main");

            Debug.Log("Cameras Done");

            base.Destroy();
        }
    }
}
