using UnityEngine;

namespace SelriLia
{
    /// <summary>
    /// The app's store of remote assets, bound as "AssetStore". It keeps the behaviour that would run
    /// its downloads and the Firebase controller that would serve them; no caller asks it for an
    /// asset yet.
    /// </summary>
    public class AssetStore
    {
        private readonly MonoBehaviour host;
        private readonly FirebaseController firebaseController;

        public AssetStore(MonoBehaviour host, FirebaseController firebaseController)
        {
            this.host = host;
            this.firebaseController = firebaseController;
        }
    }
}
