/*
 * Shows a local HTML page in a UniWebView with a hamburger menu, and routes menu buttons to ARKit
 * or Wikitude states by device. The web view is hidden whenever the menu opens and shown when it
 * closes, so the CloseHamburgerMenu call in Start is also what first displays the loaded page.
 * Five calls to OnSecretTap toggle location faking in the injected LocationManager.
 */
using UnityEngine;
using System.Collections;

namespace SelriLia
{
    public class PrivacyStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [HeaderAttribute("State Specific")]
        [SerializeField]
        private Animator hamburgerMenu;

        [StateParameter("LocationManager")]
        private LocationManager locationManager;

        [SerializeField]
        private UniWebView webView;

        [SerializeField]
        private string htmlAssetLocation;

        [SerializeField]
        private string debugHtmlAssetLocation;

        private int tapCount;

        private float lastTapTime;

        /// <summary>
        /// Number of taps at which OnSecretTap toggles location faking.
        /// </summary>
        private int tapRequirement = 5;

        private float tapTimeCooldown = 1.0f;

        public override System.Collections.Generic.IEnumerable<IBindableObject> GetInjectableObjects()
        {
            return new IBindableObject[] { this };
        }

        public void PostBindInit()
        {

        }

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", true);
            // Hide here and Show below both use no fade, no transition edge and a 0.4 second
            // duration.
            webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        }

        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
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

        public void OnSecretTap()
        {
            // Example: taps one to four only log. The fifth resets the count to 0 and toggles
            // faking, so the tenth toggles it back.
            tapCount++;

            Debug.Log("Secret tap! " + tapCount);

            if(tapCount >= tapRequirement)
            {
                tapCount = 0;

                locationManager.ToggleLocationFaking();

                lastTapTime = Time.time;
            }
        }

        // Use this for initialization
        void Start()
        {

            // The UniWebView helper resolves the path inside StreamingAssets; the view is then
            // shown by CloseHamburgerMenu.
            webView.Load(UniWebViewHelper.StreamingAssetURLForPath(htmlAssetLocation));

            CloseHamburgerMenu();
        }

        void Update()
        {

        }
    }
}
