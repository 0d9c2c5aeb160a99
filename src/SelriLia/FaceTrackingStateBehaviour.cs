/*
 * Scales a head model to the tracked face. On each frame with Ok tracking it reads six 3D feature
 * points from the native tracker, turns their spreads into width, height and depth ratios against
 * the configured head measurements, and sets the head root's local scale from them. PostBindInit
 * switches rendering from the injected main camera to the state camera, and Destroy switches back.
 * The photo flow hides the listed UI, captures at the end of a frame, restores the UI a second
 * later and moves to ScreenshotShare.
 */
using UnityEngine;
using System.Collections;

namespace SelriLia
{
    public class FaceTrackingStateBehaviour : BaseStateBehaviour, IBindableObject
    {
        [HeaderAttribute("State Specific")]
        [SerializeField]
        private VisageTracker tracker;

        [SerializeField]
        private Camera stateCamera;

        [SerializeField]
        private Transform headRoot;

        [SerializeField]
        private Animator hamburgerMenu;

        /// <summary>
        /// Update reads entries 0 to 3 by position, so at least four must be set. Entry 0 divides
        /// the top-to-middle spread, 1 the middle-to-bottom spread, 2 the horizontal spread and 3
        /// the depth spread.
        /// </summary>
        [SerializeField]
        private HeadMeasurement[] headMeasurements;

        /// <summary>
        /// Added to the measured spreads before dividing: y to each vertical spread, x to the
        /// horizontal average and z to the depth average.
        /// </summary>
        [SerializeField]
        private Vector3 maskPadding;

        /// <summary>
        /// Paired by position with featurePointIndices, so the six (group, index) pairs name the
        /// points read each frame. Both arrays must keep the same length, or Start leaves the
        /// position buffer null and Update does nothing.
        /// </summary>
        private int[] featurePointGroups = { 11, 12, 2, 9, 10, 10 };

        private int[] featurePointIndices = { 1, 1, 1, 3, 7, 8 };

        [SerializeField]
        private GameObject[] uiToDisableForScreenshot;

        [SerializeField]
        private GameObject backdrop;

        [SerializeField]
        private string screenshotName = "screenshot.png";

        /// <summary>
        /// Set on the first successful point read, so the backdrop is deactivated once and not
        /// touched again.
        /// </summary>
        private bool haveDisabledBackdrop = false;

        private CameraClearFlags originalClearFlags;

        /// <summary>
        /// Holds three floats (x, y and z) per point, so point k sits at offsets 3k to 3k+2, which
        /// gives 18 floats for the six points.
        /// </summary>
        private float[] featurePointPositions;

        [StateParameter("NativeShare")]
        private NativeShare nativeShare;

        [StateParameter("MainCamera")]
        private Camera mainCamera;

        public override System.Collections.Generic.IEnumerable<IBindableObject> GetInjectableObjects()
        {
            return new IBindableObject[] { this };
        }

        public void PostBindInit()
        {
            // Needs the injected main camera to be set; only the cameras' enabled flags change
            // here, not their GameObjects.
            mainCamera.enabled = false;
            stateCamera.enabled = true;
        }

        public override void Destroy()
        {
            stateCamera.enabled = false;
            mainCamera.enabled = true;

            base.Destroy();
        }

        public void GoToSection(string section)
        {
            SendChangeRequest(section);
        }

        public void OnClickCharactersButton()
        {
            if (DeviceInfo.instance.isARKit())
            {
                Debug.Log("Going to Characters");
                GoToSection("Characters");
            }
            else
            {
                Debug.Log("Going to Characters Wikitude");
                GoToSection("CharactersWikitude");
            }
        }

        public void OnClickWakandaButton()
        {
            if (DeviceInfo.instance.isARKit())
            {
                Debug.Log("Going to Wakanda");
                GoToSection("Environment");
            }
            else
            {
                Debug.Log("Going to Wakanda Wikitude");
                GoToSection("WakandaWikitude");
            }
        }

        public void OpenHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", true);
        }

        public void CloseHamburgerMenu()
        {
            hamburgerMenu.SetBool("Active", false);
        }

        public override void OnChangeStateToSelf()
        {
            base.OnChangeStateToSelf();
            CloseHamburgerMenu();
        }

        public void ToggleCamera()
        {
            tracker.ToggleCam();
        }

        public void OnTakePictureClicked()
        {
            // Records each non-null entry's activeSelf before hiding it; ResizeFrame restores from
            // this array by index.
            var uiActiveStates = new bool[uiToDisableForScreenshot.Length];
            for (int i = 0; i < uiToDisableForScreenshot.Length; ++i)
            {
                if (uiToDisableForScreenshot[i] != null)
                {
                    uiActiveStates[i] = uiToDisableForScreenshot[i].activeSelf;
                    uiToDisableForScreenshot[i].SetActive(false);
                }
            }

            StartCoroutine(SavePicture(uiActiveStates));
        }

        IEnumerator SavePicture(bool[] activeStates)
        {
            // The capture happens after this frame has rendered without the hidden UI.
            yield return new WaitForEndOfFrame();

            nativeShare.CaptureScreenshot(true, screenshotName);
            StartCoroutine(ResizeFrame(activeStates));
        }

        IEnumerator ResizeFrame(bool[] activeStates)
        {
            // Keeps the UI hidden for one second after the capture call, then restores the
            // recorded states and switches to ScreenshotShare after one more frame end.
            yield return new WaitForSeconds(1.0f);

            for (int i = 0; i < uiToDisableForScreenshot.Length; ++i)
            {
                if (uiToDisableForScreenshot[i] != null)
                {
                    uiToDisableForScreenshot[i].SetActive(activeStates[i]);
                }
            }

            yield return new WaitForEndOfFrame();

            SendChangeRequest("ScreenshotShare");
        }

        void Start()
        {
            // The buffer is allocated only when the two arrays match, so 6 pairs give 18 floats.
            // On a mismatch it stays null, an error is logged, and Update skips scaling for the
            // life of this behaviour.
            if (featurePointGroups.Length == featurePointIndices.Length)
            {
                featurePointPositions = new float[featurePointGroups.Length * 3];
            }
            else
            {
                UnityEngine.Debug.LogError("The feature point group and index counts don't match");
            }

            CloseHamburgerMenu();
        }

        void Update()
        {
            // Nothing is scaled until tracking reports Ok; when the native read returns false, the
            // previous scale stays.
            if (tracker.TrackerStatus == TrackStatus.Ok && featurePointPositions != null)
            {
                if (VisageTrackerNative._getFeaturePoints3DRel(featurePointGroups.Length, featurePointGroups, featurePointIndices, featurePointPositions))
                {
                    if (!haveDisabledBackdrop)
                    {
                        backdrop.SetActive(false);
                        haveDisabledBackdrop = true;
                    }

                    // Vertical scale uses y of points 0, 1 and 2, at offsets 1, 4 and 7. Example:
                    // top 0.10, middle 0.05, bottom 0.01, padding y 0.01, and measurements 0 and 1
                    // both 0.1 give (0.05+0.01)/0.1 = 0.6 and (0.04+0.01)/0.1 = 0.5, averaged to
                    // 0.55.
                    float topY = featurePointPositions[1];
                    float middleY = featurePointPositions[4];
                    float bottomY = featurePointPositions[7];

                    float topMiddleSeparation = Mathf.Abs(topY - middleY);
                    float bottomMiddleSeparation = Mathf.Abs(middleY - bottomY);

                    float verticalTopRatio = (topMiddleSeparation + maskPadding.y) / headMeasurements[0].Length;
                    float verticalBottomRatio = (bottomMiddleSeparation + maskPadding.y) / headMeasurements[1].Length;
                    float verticalRatio = ((verticalTopRatio + verticalBottomRatio) / 2);

                    // Horizontal scale uses x of points 3, 4 and 5, at offsets 9, 12 and 15. It
                    // takes the average of the point 3 to point 4 and point 3 to point 5
                    // distances, adds padding x, and divides by measurement 2.
                    float lowerLeftX = featurePointPositions[9];
                    float middleX = featurePointPositions[12];
                    float lowerRightX = featurePointPositions[15];

                    float horizontalLeftSeparation = Mathf.Abs(lowerLeftX - middleX);
                    float horizontalRightSeparation = Mathf.Abs(lowerLeftX - lowerRightX);
                    float averageHorizontalSeparation = ((horizontalLeftSeparation + horizontalRightSeparation) / 2) + maskPadding.x;
                    float horizontalRatio = averageHorizontalSeparation / headMeasurements[2].Length;

                    // Depth scale takes z at offsets 11, 14 and 17 from the same three points in
                    // the same way, adds padding z, and divides by measurement 3.
                    float zLeft = featurePointPositions[11];
                    float zMiddle = featurePointPositions[14];
                    float zRight = featurePointPositions[17];

                    float zHorizontalLeftSeparation = Mathf.Abs(zLeft - zMiddle);
                    float zHorizontalRightSeparation = Mathf.Abs(zLeft - zRight);
                    float averageZSeparation = ((zHorizontalLeftSeparation + zHorizontalRightSeparation) / 2) + maskPadding.z;
                    float zRatio = averageZSeparation / headMeasurements[3].Length;

                    // Replaces the whole local scale each time, so any scale set on the head root
                    // in the editor is overwritten once a point read succeeds.
                    headRoot.localScale = new Vector3(horizontalRatio, verticalRatio, zRatio);
                }
            }
        }

        /// <summary>
        /// Name is not read by this class. Only Length is used, as a divisor, so a zero Length
        /// yields an infinite or NaN scale axis.
        /// </summary>
        [System.Serializable]
        public struct HeadMeasurement
        {
            public string Name;
            public float Length;
        }
    }
}
