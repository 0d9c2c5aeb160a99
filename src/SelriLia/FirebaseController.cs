using UnityEngine;

namespace SelriLia
{
    /// <summary>
    /// The scene's link to the app's Firebase backend, bound as "FirebaseController" and handed to
    /// the AssetStore. No backend exists here and no caller uses a member of it yet.
    /// </summary>
    public class FirebaseController : MonoBehaviour
    {
    }
}
