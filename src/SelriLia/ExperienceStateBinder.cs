/*
 * Binds the serialized UI root under the key "UIRoot" into the StateFactory, which must sit on the
 * same GameObject.
 */
using UnityEngine;

namespace SelriLia
{
    public class ExperienceStateBinder : MonoBehaviour
    {
        [SerializeField]
        private GameObject uiRoot;


        // Use this for initialization
        void Start()
        {
            StateFactory stateFactory = GetComponent<StateFactory>();

            stateFactory.BindObject("UIRoot", uiRoot);
        }
    }
}
