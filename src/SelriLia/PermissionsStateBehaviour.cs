/*
 * Permissions screen with a hamburger menu driven by the Animator bool "Active", closed on Start
 * and each time the state becomes current. The characters button opens Characters on ARKit devices
 * and CharactersWikitude elsewhere.
 */
using UnityEngine;

namespace SelriLia
{
    public class PermissionsStateBehaviour : BaseStateBehaviour
    {
        [HeaderAttribute("State Specific")]
        [SerializeField]
        private Animator hamburgerMenu;

        // Use this for initialization
        void Start()
        {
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

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
        }

        /// <summary>
        /// The base handling runs first, then the menu is closed, so returning to this state never
        /// shows it left open.
        /// </summary>
        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }
    }
}
