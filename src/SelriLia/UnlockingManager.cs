/*
 * Tracks which content items are locked or unlocked, stores both lists as JSON in Prefs, and
 * unlocks items as criteria are reported. The constructor restores both lists. PostBindInit then
 * merges in default items not seen before, narrows the saved criteria to the defaults' criteria,
 * unlocks items that need nothing, and subscribes to store events. CriteriaMet is the one path
 * that clears criteria bits, moves finished items to the unlocked list, raises ContentUnlocked,
 * and also raises RequestedContentUnlocked for the name set by RequestContentUnlock before
 * rewriting both Prefs entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SelriLia
{
    public class UnlockingManager : IBindableObject
    {
        /// <summary>
        /// These are bit flags, so one item can require several conditions at once;
        /// StorePresence|Signage is 5.
        /// </summary>
        [Flags]
        public enum Criteria
        {
            None = 0, StorePresence = 1, OpenOffer = 2, Signage = 4, Timed = 8
        }
        /// <summary>
        /// PostBindInit reads both of these fields, so they must be set before it runs.
        /// </summary>
        [StateParameter("DefaultUnlockableContent")]
        private UnlockableContent[] defaultUnlockables;
        [StateParameter("LocationManager")]
        private LocationManager locationManager;

        private List<UnlockableContent> lockedContentItems;
        private List<UnlockableContent> unlockedContentItems;
        /// <summary>
        /// The empty default handler lets both events be raised without a null check.
        /// </summary>
        public event Action<string> ContentUnlocked = a => {};
        public event Action<string> RequestedContentUnlocked = a => {};
        public string RequestedUnlock { get { return requestedUnlock; } }

        private string requestedUnlock;

        public UnlockingManager()
        {
            // A null stored string means nothing was saved yet, so the list starts empty.
            var lockedContents = Prefs.GetStringValue("LockedContent");
            if (lockedContents != null)
            {
              var lockedContainer = JsonUtility.FromJson<UnlockableContainer>(lockedContents);
              lockedContentItems = lockedContainer.Contents.ToList();
            }
            else
            {
                lockedContentItems = new List<UnlockableContent>();
            }

            var unlockedContents = Prefs.GetStringValue("UnlockedContent");
            if (unlockedContents != null)
            {
                var unlockedContainer = JsonUtility.FromJson<UnlockableContainer>(unlockedContents);
                unlockedContentItems = unlockedContainer.Contents.ToList();
            }
            else
            {
                unlockedContentItems = new List<UnlockableContent>();
            }
        }

        public void PostBindInit()
        {
            var knownLockedNames = lockedContentItems.Select(x => x.Name);
            var knownUnlockablesNames = knownLockedNames.Concat(unlockedContentItems.Select( x => x.Name)).ToArray();
            // Defaults whose names appear in neither saved list are new and start out locked.
            var newLockables = defaultUnlockables.Where(x => !knownUnlockablesNames.Contains(x.Name));
            lockedContentItems.AddRange(newLockables);

            // knownLockedNames is a deferred query over lockedContentItems, so it is evaluated
            // again here and also matches the defaults just added, which AND with themselves
            // unchanged. A saved item needing Signage|Timed (12) whose default needs Signage (4)
            // keeps only Signage (4).
            var knownDefaultLockables = defaultUnlockables.Where(x => knownLockedNames.Contains(x.Name));
            foreach (var knownDefaultLockable in knownDefaultLockables)
            {
                var lockable = lockedContentItems.Where(x => x.Name == knownDefaultLockable.Name).First();
                lockable.RequiredCriteria &= knownDefaultLockable.RequiredCriteria;
            }

            //Anything without criteria is instantly unlockable
            var instantlyUnlockables =
                lockedContentItems.Where(x => x.RequiredCriteria == UnlockingManager.Criteria.None).ToList();
            // The ToList copy matters because CriteriaMet removes items from lockedContentItems
            // during this loop; passing None keeps every bit, since ~None is all ones.
            foreach (var instantlyUnlockable in instantlyUnlockables)
            {
                CriteriaMet(instantlyUnlockable.Name, Criteria.None);
            }

            locationManager.EnteredStore += OnStoreEntered;
            locationManager.LeftStore += OnStoreExited;
            var enabled = locationManager.EnableLocationServices();
            if (!enabled)
                Debug.Log("Couldn't enable location services");
        }

        public bool IsContentUnlocked(string content)
        {
            // This is a linear lookup by name over the unlocked list.
            return unlockedContentItems.Select(x => x.Name).Contains(content);
        }

        public void RequestContentUnlock(string content)
        {
            requestedUnlock = content;
        }

        public void ClearRequestedContent()
        {
            requestedUnlock = null;
        }

        private void OnStoreEntered()
        {
            // Matches items whose UnlockingNames include "location" or are empty.
            CriteriaMet("location", Criteria.StorePresence);
        }

        private void OnStoreExited()
        {
            
        }

        public void CriteriaMet(string content, Criteria criteria)
        {
            // An item qualifies if its UnlockingNames contain this content or are empty, and if it
            // needs nothing, shares a bit with the reported criteria, or the criteria is Timed.
            // ToArray takes a snapshot because the loop removes items from lockedContentItems.
            var unlockables =
                lockedContentItems.Where(x => x.UnlockingNames.Contains(content) || x.UnlockingNames.Length == 0)
                    .Where( x => x.RequiredCriteria == Criteria.None || criteria == Criteria.Timed || (x.RequiredCriteria & criteria) != 0).ToArray();
            foreach (var unlockable in unlockables)
            {
                // With StorePresence|Signage (5) required and StorePresence reported, Signage (4)
                // is left and the item stays locked.
                unlockable.RequiredCriteria = unlockable.RequiredCriteria & ~criteria;
                // Timed unlocks any matching item, whatever bits it still needs.
                if (unlockable.RequiredCriteria == Criteria.None || criteria == Criteria.Timed)
                {
                    lockedContentItems.Remove(unlockable);
                    unlockedContentItems.Add(unlockable);
                    ContentUnlocked(unlockable.Name);
                    if (requestedUnlock == unlockable.Name)
                    {
                        RequestedContentUnlocked(unlockable.Name);
                    }
                }
            }

            //Update the prefs
            var lockedContainer = new UnlockableContainer() {Contents = lockedContentItems.ToArray()};
            var lockedJson = JsonUtility.ToJson(lockedContainer);
            
            var unlockedContainer = new UnlockableContainer() { Contents = this.unlockedContentItems.ToArray() };
            var unlockedJson = JsonUtility.ToJson(unlockedContainer);
            
            // Both lists are rewritten on every call, even when no item changed.
            Prefs.SetStringValue("LockedContent", lockedJson);
            Prefs.SetStringValue("UnlockedContent", unlockedJson);
        }

        /// <summary>
        /// A wrapper object is needed because JsonUtility cannot serialize a bare top-level array.
        /// </summary>
        [Serializable]
        public class UnlockableContainer
        {
            public UnlockableContent[] Contents;
        }
    }
}
