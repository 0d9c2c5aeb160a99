using System;

namespace SelriLia {
    [Serializable]
    public class UnlockableContent {
        public string Name;
        public UnlockingManager.Criteria RequiredCriteria;
        /// <summary>
        /// Several asset names can point at the same unlockable content, so they unlock together.
        /// </summary>
        public string[] UnlockingNames; //so assets can have different names from each other and still work together appropriately.
    }
}
