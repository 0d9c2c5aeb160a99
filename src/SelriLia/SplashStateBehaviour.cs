/*
 * Splash view: once BeginTimer is called it waits splashWaitDuration seconds, then requests
 * MainMenu with the transition animation skipped.
 */
using System.Collections;
using UnityEngine;


namespace SelriLia
{
    public class SplashStateBehaviour : BaseStateBehaviour
    {
        [Header("State Specific")]
        [SerializeField]
        protected float splashWaitDuration;

        [SerializeField]
        private Canvas uiCanvas;

        public Canvas UICanvas
        {
            get {
                return uiCanvas;
            }
        }

        public void BeginTimer()
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 holds the splash indefinitely.
            StartCoroutine(TimerMethod(splashWaitDuration));
        }

        IEnumerator TimerMethod(float duration)
        {
            yield return new WaitForSeconds(duration);
            SendChangeRequest("MainMenu", TransitionBehavior.skipAnimation);
        }
    }
}
