/*
 * Unlocks content by calendar date once binding has finished. PostBindInit turns each serialized
 * year, month and day record into a local DateTime. It reports every record whose date has passed
 * to the UnlockingManager under the Timed criterion.
 */
using System;
using UnityEngine;

namespace SelriLia {
    public class DateUnlocker : MonoBehaviour, IBindableObject {

        [Serializable]
        public struct DatedUnlockRecord {
            public string ContentToUnlock;
            public int Year;
            public int Month;
            public int Day;

            public override string ToString() {
                return string.Format("Content: {0}, unlocked on: {1}/{2}/{3}", ContentToUnlock, Year, Month, Day);
            }
        }

        [SerializeField]
        private DatedUnlockRecord[] unlockRecords;

        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        public void PostBindInit() {
            foreach (var record in unlockRecords) {
                // The date is midnight at the start of the day, so a record for today counts as
                // past once the day begins. An out-of-range month or day makes the DateTime
                // constructor throw, which ends the loop there.
                DateTime date = new DateTime(record.Year, record.Month, record.Day);
                Debug.Log("Have timed unlock: " + record.ToString());
                // The check runs only once per PostBindInit, against local time. A date that
                // passes while the app runs is not caught until the next bind.
                if (date < DateTime.Now) {
                    Debug.Log("And it's time to unlock");
                    unlockingManager.CriteriaMet(record.ContentToUnlock, UnlockingManager.Criteria.Timed);
                }
                else {
                    Debug.Log("But it has yet to arrive");
                }
            }
        }
    }
}
