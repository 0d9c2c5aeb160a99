/*
 * Routes main-menu buttons to states, picking the ARKit state on ARKit devices and the Wikitude
 * one elsewhere.
 */
using UnityEngine;
namespace SelriLia
{
    public class MainMenuStateBehaviour : BaseStateBehaviour
    {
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
                // On the Wikitude path the camera tagged MainCamera is deactivated before the
                // change request. Camera.main is null when no enabled camera has that tag, and
                // this line then throws.
                Camera.main.gameObject.SetActive(false);
                GoToSection("CharactersWikitude");
            }
        }

        public void OnClickWakandaButton()
        {
            if (DeviceInfo.instance.isARKit())
            {
                Debug.Log("Going to Enviroment");
                GoToSection("Environment");
            }
            else
            {
                Debug.Log("Going to EnvironmentWikitude");
                Camera.main.gameObject.SetActive(false);
                GoToSection("WakandaWikitude");
            }
        }
    }
}
