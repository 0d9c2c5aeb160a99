/*
 * Tracks whether the device is within a set distance of any store listed in a text asset, raising
 * events on arrival and departure. Awake parses the store coordinates. EnableLocationServices
 * starts Unity's location service and a coroutine that waits for it to run, then alternates
 * between waiting for the in-store and out-of-store states, raising EnteredStore and LeftStore in
 * turn. The inStore flag, the coroutine handle and the faking flag are shared between these;
 * faking stops real updates and makes the service count as running and in store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace SelriLia {
    public class LocationManager : MonoBehaviour
    {
        /// <summary>
        /// Initialized with empty delegates so raising them with no subscribers cannot throw.
        /// </summary>
        public event Action EnteredStore = delegate { };
        public event Action LeftStore = delegate { };

        [SerializeField] private TextAsset locations = null;
        [SerializeField] private string locationFile = "locations.txt";
        /// <summary>
        /// Measured in kilometres, the unit HaversineDistance returns, so 0.5 means 500 metres.
        /// </summary>
        [SerializeField] private float maximumDistanceToStore = 0.5f;
        /// <summary>
        /// Each entry holds latitude in x and longitude in y, in the order each line of the file
        /// gives them.
        /// </summary>
        List<Vector2> storeLocations = new List<Vector2>();

        private Coroutine inStoreCoroutine = null;
        private bool inStore = false;
        private bool isFaking = false;
        private int locationCheckCounter = 0;

        /// <summary>
        /// Faking counts as running even while the real service is stopped, so the properties below
        /// take their running branch then.
        /// </summary>
        public bool IsRunning {
            get { return isFaking || (Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running); }
        }

        public string LocationString {
            get {
                if (IsRunning) {
                    return string.Format("{0:0.000000}, {1:0.000000}", Input.location.lastData.latitude, Input.location.lastData.longitude);
                }
                return "<unknown>";
            }
        }

        public double LastUpdate {
            get {
                if (IsRunning) {
                    return Input.location.lastData.timestamp;
                }
                // -1 marks that neither a real service nor faking is active.
                return -1;
            }
        }

        /// <summary>
        /// Returns false when the user has location disabled or IsRunning is already true, which
        /// includes while faking.
        /// </summary>
        public bool EnableLocationServices() {
            if (Input.location.isEnabledByUser && !IsRunning) {
                Debug.Log("Enabling location services");
                Input.location.Start();
                inStoreCoroutine = StartCoroutine(LocationCoroutine());

                return true;
            }
            return false;
        }

        public void DisableLocationServices() {
            // A service still initializing is stopped too, with its waiting watcher.
            if (IsRunning || inStoreCoroutine != null) {
                Debug.Log("Disabling location services");
                Input.location.Stop();
                if (inStoreCoroutine != null) {
                    StopCoroutine(inStoreCoroutine);
                    inStoreCoroutine = null;
                }
            }
        }

        public void ToggleLocationFaking()
        {
            Debug.Log("Toggling GPS faking");
            if (isFaking) {
                UnfakeLocation();
            } else {
                FakeLocation();
            }
        }

        void FakeLocation()
        {
            // No other updates please!
            DisableLocationServices();
            isFaking = true;
        }

        void UnfakeLocation()
        {
            // Faking must be cleared first; otherwise IsRunning stays true and
            // EnableLocationServices refuses to start.
            isFaking = false;
            EnableLocationServices();
        }

        public bool AreWeInStore() {
            if (isFaking) {
                return true;
            }

            // Checks the real service directly because the faking case has already returned; with
            // no stores loaded the answer is false.
            if (Input.location.isEnabledByUser && Input.location.status == LocationServiceStatus.Running && storeLocations.Count > 0) {
                var position = new Vector2(Input.location.lastData.latitude, Input.location.lastData.longitude);
                var sorted = storeLocations.Select(x => HaversineDistance(x, position)).Where(x => !float.IsNaN(x)).OrderBy(x => x);
                // Only the nearest store matters; any distance that comes out NaN is left out
                // before taking the minimum.
                var minimumDistance = sorted.Min();

                return minimumDistance <= maximumDistanceToStore;
            }
            return false;
        }

        // Via https://stackoverflow.com/questions/3694380/calculating-distance-between-two-points-using-latitude-longitude-what-am-i-doi
        float HaversineDistance(Vector2 pos1, Vector2 pos2)
        {
            const float R = 6371.0f; // Radius of the earth in km
            // Here x is latitude and y is longitude, in degrees. For two points 0.001° of latitude
            // apart, dLat ≈ 1.745e-5 rad, a ≈ 7.6e-11, c ≈ 1.745e-5 and d ≈ 6371 × 1.745e-5 ≈
            // 0.111 km, which is inside the 0.5 km limit.
            float dLat = (pos2.x - pos1.x) * Mathf.Deg2Rad;
            float dLon = (pos2.y - pos1.y) * Mathf.Deg2Rad;
            float a =
                Mathf.Sin(dLat / 2) * Mathf.Sin(dLat / 2) +
                Mathf.Cos(pos1.x * Mathf.Deg2Rad) * Mathf.Cos(pos2.x * Mathf.Deg2Rad) *
                Mathf.Sin(dLon / 2) * Mathf.Sin(dLon / 2);
            float c = 2 * Mathf.Asin(Mathf.Min(1.0f, Mathf.Sqrt(a))); // Clamped to avoid NaN from rounding
            float d = R * c; // Distance in km
            return d;
        }

        IEnumerator LocationCoroutine()
        {
            // Input.location.Start only begins initializing, so the watcher waits until the
            // service reports Running.
            yield return new WaitUntil(() => IsRunning);
            Debug.LogFormat("Geolocation started ({0}, {1})", Input.location.lastData.latitude, Input.location.lastData.longitude);

            // The loop ends once the service stops running; WaitUntil and WaitWhile check their
            // condition once per frame.
            while (IsRunning) {
                yield return new WaitUntil(() => AreWeInStore());
                // A watcher restarted while still in store has raised this already.
                if (!inStore) {
                    EnteredStore();
                }
                Debug.Log("Entered store");
                inStore = true;
                // Holds here until the nearest store is farther than the limit, or until the real
                // service stops and the check turns false.
                yield return new WaitWhile(() => AreWeInStore());
                LeftStore();
                Debug.Log("Left store");
                inStore = false;
            }
        }

        void Awake() {
            // Requires the locations TextAsset to be assigned. Blank lines are dropped, and lines
            // starting with // are skipped as comments.
            var locations = this.locations.text.Split(new char[] {'\n'}, System.Int32.MaxValue, StringSplitOptions.RemoveEmptyEntries);
            foreach (var locationString in locations) {
                if (locationString.StartsWith("//")) {
                    continue;
                }
                // Splits at the first comma or space into at most two parts and parses both with
                // the invariant culture. So "48.137154, 11.576124" gives latitude 48.137154 and
                // longitude 11.576124 whatever the device locale. A line with one number or a
                // non-numeric value throws, which ends Awake before any later lines load.
                var splitLocation = locationString.Split(new char[] {',', ' '}, 2, StringSplitOptions.RemoveEmptyEntries);
                var location = new Vector2(float.Parse(splitLocation[0], CultureInfo.InvariantCulture), float.Parse(splitLocation[1], CultureInfo.InvariantCulture));
                storeLocations.Add(location);
            }
        }
    }
}
