// Stand-in for the Wikitude SDK: an image tracker whose recognition event is raised by a host feed, and the
// instant tracker, which does nothing here.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Wikitude
{
    public class ImageTarget { public string Name; }

    [Serializable]
    public class ImageRecognizedEvent : UnityEvent<ImageTarget> { }

    public class ImageTracker : MonoBehaviour
    {
        public ImageRecognizedEvent OnImageRecognized = new ImageRecognizedEvent();

        // Host feed: the camera sees the named image; every active, enabled tracker reports it.
        public static void Recognize(string name)
        {
            foreach (var tracker in FindObjectsOfType<ImageTracker>())
                if (tracker.isActiveAndEnabled) tracker.OnImageRecognized.Invoke(new ImageTarget { Name = name });
        }
    }

    public class InstantTracker : MonoBehaviour { }
}
