/*
 * Drives a screen whose hamburger menu is an Animator bool "Active". The menu is forced closed on
 * Start and again each time the state becomes current, and GoToSection forwards any section id as
 * a change request.
 */
using UnityEngine;

namespace SelriLia
{
    public class ExperienceStateBehaviour : BaseStateBehaviour
    {
        [HeaderAttribute("State Specific")]
        [SerializeField]
        private Animator hamburgerMenu;

        [SerializeField]
        protected Canvas uiCanvas;

        [SerializeField]
        private GameObject toolbar;

        [StateParameter("DialogManager")]
        private DialogBoxManager dialogManager;

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
        }

        /// <summary>
        /// Closing after the base call means a menu left open when the user moved away is shut
        /// again on return.
        /// </summary>
        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }

        // Use this for initialization
        void Start()
        {
            CloseHamburgerMenu();
        }
    }
}
