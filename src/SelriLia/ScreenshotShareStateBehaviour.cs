/*
 * Shows the captured photo and lets the user pick a frame through the FrameSwapper. On share it
 * writes what the screenshot camera renders to screenshot.png in persistent data, then raises
 * ShareClicked for the state to share it. PostBindInit sizes the camera's target texture to the
 * screen, applies any frame requested by the unlocking manager, and loads the photo from the
 * in-memory NativeShare texture or, failing that, from the saved file. Leaving before a share asks
 * for confirmation, and picking a locked frame offers SpecialOffers or resets to frame 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.IO;

namespace SelriLia
{
    public class ScreenshotShareStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [HeaderAttribute("State Specific")]
        [SerializeField]
        private RawImage screenshotImage;

        [SerializeField]
        private FrameSwapper frameSwapper;

        [SerializeField]
        private Camera screenshotCamera;

        [SerializeField]
        private GameObject objectToHide;

        /// <summary>
        /// Starts with an empty handler, so it can be raised with no subscribers.
        /// </summary>
        public event Action ShareClicked = () => { };

        [StateParameter("NativeShare")]
        private NativeShare nativeShare;

        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        [StateParameter("DialogManager")]
        private DialogBoxManager dialogManager;

        private Texture2D screenshotTexture;

        private Texture2D renderedTex;

        /// <summary>
        /// Set after a successful write; OnExit then goes back without asking.
        /// </summary>
        private bool shared = false;

        /// <summary>
        /// Set by ShareScreenshot and cleared after one write, so each share call writes the file
        /// once.
        /// </summary>
        private bool grab = false;

        public int CurrentFrameIndex
        {
            get
            {
                return frameSwapper.CurrentFrameIndex;
            }
        }

        public void ShareScreenshot()
        {
            // The object is hidden before the grab and shown again only after the file is written.
            objectToHide.SetActive(false);

            // The texture is sized to the camera's target texture, which PostBindInit set to the
            // screen size. The texture of an earlier share is freed.
            if (renderedTex != null)
            {
                Destroy(renderedTex);
            }
            renderedTex = new Texture2D(screenshotCamera.targetTexture.width, screenshotCamera.targetTexture.height, TextureFormat.RGB24, false);
            grab = true;
        }

        /// <summary>
        /// Each run waits to the end of the frame and acts only while grab is set. It copies a rect
        /// the size of the camera's target texture from the current render target, encodes it as
        /// PNG and overwrites screenshot.png, then restores the hidden object and raises
        /// ShareClicked.
        /// </summary>
        IEnumerator OnPostRender()
        {
            yield return new WaitForEndOfFrame();
            if (grab)
            {
                Rect rectReadPicture = new Rect(0, 0, screenshotCamera.targetTexture.width, screenshotCamera.targetTexture.height);
                renderedTex.ReadPixels(rectReadPicture, 0, 0, false);
                renderedTex.Apply();

                byte[] bytes = renderedTex.EncodeToPNG();
                // ScreenshotShareState shares a file of this name from the same folder, so the two
                // names must match.
                File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "screenshot.png"), bytes);

                grab = false;

                objectToHide.SetActive(true);

                shared = true;
                ShareClicked();
            }
        }

        public void OnExit()
        {
            if (shared)
            {
                SendBackRequest();
            }
            else
            {
                // LEAVE goes back; CANCEL does nothing and keeps this screen.
                dialogManager.PresentCancellableDialog(GetComponent<Canvas>(), "Are you sure you want to leave without saving?", "LEAVE", "CANCEL", () => { OnExitDialogConfirm(); }, () => { OnExitDialogCancel(); });
            }
        }

        void OnExitDialogCancel()
        {

        }

        void OnExitDialogConfirm()
        {
            SendBackRequest();
        }

        public void OnFrameSwapped()
        {
            if (!frameSwapper.DisplayingUnlockedFrame)
            {
                // PRODUCTS moves to SpecialOffers; CANCEL sets frame 0, which the share state logs
                // as Unframed.
                dialogManager.PresentCancellableDialog(GetComponent<Canvas>(), "PHOTO FRAMES ARE LOCKED. Visit the products page of the app and explore Jalvavia.com/Avengers to unlock photo frames.", "PRODUCTS", "CANCEL", () => { SendChangeRequest("SpecialOffers"); }, () => { frameSwapper.SetFrameIndex(0); });
            }
        }

        public void PostBindInit()
        {
            // Sized to the screen before any grab, since ShareScreenshot sizes its texture from
            // these values.
            screenshotCamera.targetTexture.width = Screen.width;
            screenshotCamera.targetTexture.height = Screen.height;

            // A requested frame is selected only if its name is found (FindIndex gives -1
            // otherwise). The request is cleared in both cases, so it applies to one visit only.
            if (!string.IsNullOrEmpty(unlockingManager.RequestedUnlock))
            {
                var requestedIndex = Array.FindIndex(frameSwapper.FrameNames, x => x == unlockingManager.RequestedUnlock);

                if (requestedIndex >= 0)
                {
                    frameSwapper.SetFrameIndex(requestedIndex);
                }

                unlockingManager.ClearRequestedContent();
            }

            // The in-memory capture is used when present. Otherwise the saved file is read, and a
            // missing or unreadable file is logged and leaves the image unchanged. LoadImage
            // resizes the texture to the file's dimensions, so the screen size here is only a
            // starting value.
            if (nativeShare.screenshotTexture == null)
            {
                try
                {
                    screenshotTexture = new Texture2D(Screen.width, Screen.height);
                    var loadedBytes = System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "screenshot.png"));

                    if (screenshotTexture.LoadImage(loadedBytes))
                    {
                        screenshotImage.texture = screenshotTexture;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                screenshotImage.texture = nativeShare.screenshotTexture;
            }

            // The swipe hint shows on each visit until its OK is pressed once.
            if (!Prefs.GetBoolValue("FrameInstructionsSeen"))
            {
                dialogManager.PresentDialog(GetComponent<Canvas>(), "Swipe left or right anywhere on the screen to access custom frames!", "OK", () => {Prefs.SetBoolValue("FrameInstructionsSeen", true);});
            }
        }

        public override System.Collections.Generic.IEnumerable<IBindableObject> GetInjectableObjects()
        {
            // Offers the frame swapper as well as this behaviour for binding.
            return new IBindableObject[] { frameSwapper, this};
        }
    }
}
