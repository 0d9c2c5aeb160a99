using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SelriLia {
    public class FrameSwapper : MonoBehaviour, IBindableObject {
        [SerializeField]
        private UnityEvent FrameChanged;

        [SerializeField]
        private Image mainPanel;
        [SerializeField]
        private Image[] edgePanels;

        [SerializeField]
        private float swipeFractionMinimum = 0.33f;

        [SerializeField]
        private FrameRecord[] frames;

        [StateParameter("UnlockingManager")]
        private UnlockingManager unlockingManager;

        /// <summary>
        /// Asked fresh on every read, so an unlock shows at the next SetFrameIndex rather than at
        /// once.
        /// </summary>
        public bool DisplayingUnlockedFrame { get { return unlockingManager.IsContentUnlocked(currentFrame.ContentName); } }
        public bool CanGoForward { get { return true; } }
        public bool CanGoBackward { get { return true; } }

        public string[] FrameNames { 
            get {
                return frames.Select(x => x.ContentName).ToArray();
            }
        }

        public int CurrentFrameIndex {
            get { return currentFrameIndex; }
        }

        private float accumulatedSwipeAmount = 0.0f;

        private float swipeDistanceMinimum;

        /// <summary>
        /// Starts at -1 so the first SetFrameIndex(0) is not skipped by the same-index check.
        /// </summary>
        private int currentFrameIndex = -1;
        private FrameRecord currentFrame;

        public void PostBindInit() {
            swipeDistanceMinimum = Screen.width * swipeFractionMinimum;
            SetFrameIndex(0);
        }

        public void SetFrameIndex(int index) {
            // Repeating the current index does no work and does not invoke FrameChanged.
            if (index == currentFrameIndex) {
                return;
            }
            currentFrameIndex = index;
            currentFrame = frames[currentFrameIndex];

            // Every panel is hidden first, so panels from the previous frame never show through.
            mainPanel.enabled = false;
            for (int i = 0; i < edgePanels.Length; ++i) {
                edgePanels[i].enabled = false;
            }

            if (DisplayingUnlockedFrame) {
                if (currentFrame.FrameSprite != null) {
                    mainPanel.sprite = currentFrame.FrameSprite;
                    mainPanel.enabled = true;
                }
                else {
                    // Edge sprite i goes to edge panel i, so edgePanels needs at least as many
                    // entries as EdgeSprites. A null entry leaves its panel hidden.
                    for (int i = 0; i < currentFrame.EdgeSprites.Length; ++i) {
                        if (currentFrame.EdgeSprites[i] == null) {
                            continue;
                        }
                        edgePanels[i].enabled = true;
                        var sprite = currentFrame.EdgeSprites[i];
                        edgePanels[i].sprite = sprite;
                        var rect = edgePanels[i].rectTransform;

                        // Panels 0 and 1 keep their width and take height from the aspect ratio;
                        // the rest keep their height and take width. For example, a 200×50 sprite
                        // has ratio 4, so a 400-wide panel becomes 100 tall.
                        float ratio = sprite.bounds.size.x / sprite.bounds.size.y;
                        if (i < 2) {
                            float width = rect.rect.width;
                            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, width / ratio);
                        }
                        else {
                            float height = rect.rect.height;
                            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, height * ratio);
                        }
                    }
                }
            }
            else {
                mainPanel.sprite = currentFrame.FrameLockedStandIn;
                mainPanel.enabled = mainPanel.sprite != null;
            }
            FrameChanged.Invoke();
        }

        public void OnNextFrameRequested() {
            if (CanGoForward) {
                SetFrameIndex((currentFrameIndex + 1) % frames.Length);
            }
        }

        public void OnPreviousFrameRequested() {
            if (CanGoBackward) {
                // C# % keeps the sign, so with index 0 and 4 frames this gives -1, which the wrap
                // below turns into 3.
                int index = (currentFrameIndex - 1) % frames.Length;
                if (index < 0) {
                    index += frames.Length;
                }
                SetFrameIndex(index);
            }
        }

        private void Update() {
            // Only the first touch's Moved deltas are summed. The swipe is judged only once every
            // finger has lifted.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved) {
                var movement = Input.GetTouch(0).deltaPosition;
                accumulatedSwipeAmount += movement.x;
            }
            else if (Input.touchCount == 0 && Mathf.Abs(accumulatedSwipeAmount) > 0) {
                // With a width of 1080 and the default fraction of 0.33 the threshold is 356.4 px,
                // so a net drag of -400 (leftward) goes to the next frame. Shorter swipes are
                // dropped.
                if (Mathf.Abs(accumulatedSwipeAmount) > swipeFractionMinimum * Screen.width) {
                    if (accumulatedSwipeAmount < 0) {
                        OnNextFrameRequested();
                    }
                    else {
                        OnPreviousFrameRequested();
                    }
                }
                accumulatedSwipeAmount = 0;
            }
        }

        [Serializable]
        public class FrameRecord {
            public string ContentName;
            public Sprite FrameSprite;
            public Sprite FrameLockedStandIn;
            public Sprite[] EdgeSprites;
        }
    }
}
