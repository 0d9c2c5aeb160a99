/*
 * Terms screen that shows a local HTML page from StreamingAssets in a web view. Back and forward
 * buttons are enabled after each load according to the web view's history. A hamburger menu hides
 * the web view while it is open, and the navigation buttons pick the target state ID by ARKit
 * support.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelriLia
{
    public class TermsStateBehaviour : BaseStateBehaviour
    {
        [Header("State Specific")]
        [SerializeField]
        private Animator hamburgerMenu;

        [SerializeField]
        private string htmlAssetLocation;

        [SerializeField]
        private string debugHtmlAssetLocation;

        [SerializeField]
        private UniWebView webView;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button forwardButton;

        void Start()
        {
            webView.OnPageFinished += OnPageFinished;
            // The page loads from the StreamingAssets URL, and CloseHamburgerMenu then shows the
            // web view.
            webView.Load(UniWebViewHelper.StreamingAssetURLForPath(htmlAssetLocation), false);
            CloseHamburgerMenu();
        }

        /// <summary>
        /// Runs after every load, including navigation inside the page, so the buttons always
        /// follow the current history.
        /// </summary>
        private void OnPageFinished(UniWebView webView, int statusCode, string url)
        {
            backButton.interactable = webView.CanGoBack;
            forwardButton.interactable = webView.CanGoForward;
        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
        }

        /// <summary>
        /// ARKit devices go to "Characters", and all others to "CharactersWikitude".
        /// </summary>
        public void OnClickCharactersButton()
        {
            if (DeviceInfo.instance.isARKit()) {
                Debug.Log("Going to Characters");
                GoToSection("Characters");
            } else {
                Debug.Log("Going to Characters Wikitude");
                GoToSection("CharactersWikitude");
            }
        }

        public void OnClickWakandaButton()
        {
            if (DeviceInfo.instance.isARKit()) {
                Debug.Log("Going to Wakanda");
                GoToSection("Environment");
            } else {
                Debug.Log("Going to Wakanda Wikitude");
                GoToSection("WakandaWikitude");
            }
        }

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", true);
            webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        }

        /// <summary>
        /// Unlike the special offers screen, closing the menu always shows the web view.
        /// </summary>
        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        }

        /// <summary>
        /// Selecting this state again closes the menu and brings back the web view.
        /// </summary>
        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }

    }
}
