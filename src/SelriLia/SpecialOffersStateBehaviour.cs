/*
 * Special offers screen combining a web view with a hamburger menu. Every finished page load
 * reports the OpenOffer criterion to the injected UnlockingManager. Opening the menu hides the web
 * view, and closing it shows the web view again only if the Jalvavia button showed it and it has
 * not been closed since. The navigation buttons pick the target state ID by whether the device
 * supports ARKit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelriLia
{
    public class SpecialOffersStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [Header("State Specific")]
        [SerializeField]
        private Animator hamburgerMenu;

        [SerializeField]
        private UniWebView webview;

        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        /// <summary>
        /// Set by OnJalvaviaButtonClicked and cleared by OnShouldClose. CloseHamburgerMenu reads it
        /// to decide whether to re-show the web view.
        /// </summary>
        private bool webViewWasVisibleBeforeHamburger = false;

        // Use this for initialization
        void Start()
        {
            // The flag is still false here, so the web view stays hidden after start.
            CloseHamburgerMenu();
            webview.OnPageFinished += OnPageFinished;
            webview.OnShouldClose += OnShouldClose;
            webview.SetShowSpinnerWhileLoading(true);
        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
        }

        public override IEnumerable<IBindableObject> GetInjectableObjects()
        {
            return new IBindableObject[] { this };
        }

        public void PostBindInit()
        {
        }

        /// <summary>
        /// The handler hides the web view itself and returns false. Clearing the flag keeps a later
        /// menu close from showing it again.
        /// </summary>
        private bool OnShouldClose(UniWebView webview)
        {
            webview.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
            webViewWasVisibleBeforeHamburger = false;
            return false;
        }

        public void OnClickCharactersButton()
        {
            // ARKit devices go to "Characters" and all others to "CharactersWikitude".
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
            // Same ARKit split: "Environment" on ARKit devices, otherwise "WakandaWikitude".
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

        /// <summary>
        /// Runs for every finished load regardless of statusCode, so a failed page also counts as
        /// opening an offer.
        /// </summary>
        private void OnPageFinished(UniWebView webView, int statusCode, string url)
        {
            unlockingManager.CriteriaMet("all", UnlockingManager.Criteria.OpenOffer);
        }

        /// <summary>
        /// Makes the same unlock call as a page load, without needing one.
        /// </summary>
        public void TemporaryUnlock() {
            unlockingManager.CriteriaMet("all", UnlockingManager.Criteria.OpenOffer);
        }

        public void OnJalvaviaButtonClicked()
        {
            webview.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            webViewWasVisibleBeforeHamburger = true;
        }

        /// <summary>
        /// The web view is hidden but the flag is left as it is, so closing the menu can restore
        /// it.
        /// </summary>
        public void OpenHamburgerMenu()
        {
            webview.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
            hamburgerMenu.SetBool("Active", true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
            if (webViewWasVisibleBeforeHamburger)
            {
                webview.Show(false, UniWebViewTransitionEdge.None, 0.4f);
            }
        }

        /// <summary>
        /// Selecting this state again closes the menu, which brings back the web view if it was
        /// shown.
        /// </summary>
        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
            Debug.Log("OnChangeStateToSelf");
        }
    }
}
