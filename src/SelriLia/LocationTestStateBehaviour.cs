/*
 * Debug screen showing the LocationManager's location text and whether it is in store. Update
 * polls every frame but refreshes the fields only when the manager is running and reports a newer
 * LastUpdate. The manager arrives through the factory because GetInjectableObjects returns this
 * behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SelriLia
{
    public class LocationTestStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [StateParameter("LocationManager")]
        private LocationManager locationManager;

        [SerializeField]
        private Text locationField;

        [SerializeField]
        private Text statusField;

        private double lastCheckTimestamp;

        /// <summary>
        /// When the manager is stopped, the status shows "&lt;unknown&gt;" and AreWeInStore is not
        /// asked.
        /// </summary>
        void SetStatus()
        {
            if (locationManager.IsRunning)
            {
                statusField.text = locationManager.AreWeInStore() ? "In store" : "Not in store";
            }
            else
            {
                statusField.text = "<unknown>";
            }
        }

        public void PostBindInit()
        {
        }

        public override IEnumerable<IBindableObject> GetInjectableObjects()
        {
            return new IBindableObject[] { this };
        }

        void Update()
        {
            // lastCheckTimestamp starts at 0, so the first running update with a positive
            // timestamp is always shown.
            if (locationManager.IsRunning && locationManager.LastUpdate > lastCheckTimestamp)
            {   
                locationField.text = locationManager.LocationString;
                lastCheckTimestamp = locationManager.LastUpdate;
                SetStatus();
            }
        }
    }
}
