/*
 * Builds one slider row per FloorTrackingConfig tuning value and keeps those values in PlayerPrefs
 * across runs. On Start it first copies any stored values into the config. It then creates each
 * row from the prefab with the config's current value, a range and a callback that writes slider
 * changes straight back into the config. A coroutine then writes every value to PlayerPrefs every
 * two seconds, so slider changes persist without an explicit save. If any serialized reference is
 * missing, nothing is built or saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloorTrackingConfigUI : MonoBehaviour
{
    [SerializeField]
    private FloorTrackingConfig _config;
    [SerializeField]
    private GameObject _settingItemPrefab;
    [SerializeField]
    private Transform _settingItemParent;

    private List<ISettingItem> _settingItems = new List<ISettingItem>();

    private void Start()
  {
    // The config is read and written by every row and by the save cycle, and the prefab and parent
    // are needed to build rows, so all three must be set.
    if(_settingItemParent != null && _settingItemPrefab != null && _config != null)
    {
                // Runs before the rows are created, so each slider starts at the stored value
                // rather than the asset's value.
                LoadConfigToPlayerPrefs();


                    // Each row takes a label, the current value, a minimum, a maximum and a
                    // callback; here the range is 0.1 to 2, and each change overwrites
                    // EdgeMergeWidthThresh directly.
                    _settingItems.Add(createSettingItem<float>("edgeMergeWidthThresh", _config.EdgeMergeWidthThresh, 0.1f, 2, 
                        (float lEdge) => { _config.EdgeMergeWidthThresh = lEdge; }));
                    _settingItems.Add(createSettingItem<float>("createShapesPeriod", _config.CreateShapesPeriod, 0.2f, 2, 
                        (float sPeriod) => { _config.CreateShapesPeriod = sPeriod; }));
                    _settingItems.Add(createSettingItem<float>("combinePolyPeriod", _config.CombinePolyPeriod, 0.2f, 2, 
                        (float cPeriod) => { _config.CombinePolyPeriod = cPeriod; }));
                    _settingItems.Add(createSettingItem<int>("edgeAgeOfBecoming", _config.EdgeAgeOfBecoming, 1, 20,
                        (float ageEdge) => { _config.EdgeAgeOfBecoming = (int)ageEdge; }));
                    _settingItems.Add(createSettingItem<float>("maxDistM", _config.MaxDistM, 1, 16,
                        (float maxDistM) => { _config.MaxDistM = (int)maxDistM; }));
        _settingItems.Add(createSettingItem<int>("minFloorPointsForPoly", _config.MinFloorPointsForPoly, 0, 32,
                        (float MinFloorPointsForPoly) => { _config.MinFloorPointsForPoly = (int)MinFloorPointsForPoly; }));
                    _settingItems.Add(createSettingItem<float>("edgeSmoothPeriod", _config.EdgeSmoothPeriod, 0.2f, 2,
                        (float edgeSmoothPeriod) => { _config.EdgeSmoothPeriod = edgeSmoothPeriod; }));
        _settingItems.Add(createSettingItem<float>("MinScoreFloorRatio", _config.MinScoreFloorRatio, 0, .9f,
                        (float minScoreFloorRatio) => { _config.MinScoreFloorRatio = minScoreFloorRatio; }));
        _settingItems.Add(createSettingItem<float>("PushStatueBackDistance", _config.PushStatueBackDistance, 2, 100,
                        (float pushStatueBackDistance) => { _config.PushStatueBackDistance = pushStatueBackDistance; }));

        // Saving starts only after all rows exist, and the first write happens two seconds after
        // Start.
        StartCoroutine(SavePrefsPeriodically(2));
    }
    else
    {
      Debug.LogWarning("Editor values not set, disabiling this class");
    }
  }

        /// <summary>
        /// Waits one period, saves, then starts a fresh copy of itself with the same period and
        /// ends, so saves repeat for as long as the component keeps running coroutines.
        /// </summary>
        private IEnumerator SavePrefsPeriodically(float period)
        {
            yield return new WaitForSeconds(period);
            SaveConfigToPlayerPrefs();
            StartCoroutine(SavePrefsPeriodically(period));
        }

        private ISettingItem createSettingItem<T>(string name, T value, T min,T max, NumericSettingItem<T>.UpdateSetting action)
        {
            // Each row is a new prefab instance placed under the parent;
            // NumericSettingItem<T>.Create sets up the row and returns the item that is kept.
            var item = Instantiate(_settingItemPrefab);
            item.transform.SetParent(_settingItemParent);
            return NumericSettingItem<T>.Create(item, name, value, min, max, action);
        }

        private void createSettingItem(string name,int value,float min,float max,UnityEngine.Events.UnityAction<float> action)
        {
            var item = Instantiate(_settingItemPrefab);
            item.transform.SetParent(_settingItemParent);

            var slider = item.GetComponentInChildren<Slider>();
            
            slider.minValue = min;
            slider.maxValue = max;
            slider.value = value;


            var slideEvent = new Slider.SliderEvent();
            slideEvent.AddListener(action);
            
            slider.onValueChanged = slideEvent;


            var text = item.GetComponentInChildren<Text>();
            text.text = name + ": " + min.ToString() + ", " + max.ToString();
            
        }

        /// <summary>
        /// Writes every value under its own key and flushes with PlayerPrefs.Save. The keys and the
        /// Int or Float kind must match those used in LoadConfigToPlayerPrefs, or the values will
        /// not come back on the next run.
        /// </summary>
        private void SaveConfigToPlayerPrefs()
        {
            PlayerPrefs.SetFloat("EdgeMergeWidthThresh", _config.EdgeMergeWidthThresh);
            PlayerPrefs.SetInt("EdgeAgeOfBecoming", _config.EdgeAgeOfBecoming);
            PlayerPrefs.SetFloat("MaxDistM", _config.MaxDistM);
            PlayerPrefs.SetFloat("EdgeSmoothPeriod", _config.EdgeSmoothPeriod);
            PlayerPrefs.SetFloat("CreateShapesPeriod", _config.CreateShapesPeriod);
            PlayerPrefs.SetFloat("CombinePolyPeriod", _config.CombinePolyPeriod);
            PlayerPrefs.SetFloat("MinScoreFloorRatio", _config.MinScoreFloorRatio);
            PlayerPrefs.SetFloat("PushStatueBackDistance", _config.PushStatueBackDistance);
            PlayerPrefs.SetInt("MinFloorPointsForPoly", _config.MinFloorPointsForPoly);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads each value with the config's current value as the default, so a key never saved
        /// leaves that field unchanged; on a first run every field keeps its asset value.
        /// </summary>
        private void LoadConfigToPlayerPrefs()
        {
            _config.EdgeMergeWidthThresh = PlayerPrefs.GetFloat("EdgeMergeWidthThresh", _config.EdgeMergeWidthThresh);
            _config.EdgeAgeOfBecoming = PlayerPrefs.GetInt("EdgeAgeOfBecoming", _config.EdgeAgeOfBecoming);
            _config.MaxDistM = PlayerPrefs.GetFloat("MaxDistM", _config.MaxDistM);
            _config.EdgeSmoothPeriod = PlayerPrefs.GetFloat("EdgeSmoothPeriod", _config.EdgeSmoothPeriod);
            _config.CreateShapesPeriod = PlayerPrefs.GetFloat("CreateShapesPeriod", _config.CreateShapesPeriod);
            _config.CombinePolyPeriod = PlayerPrefs.GetFloat("CombinePolyPeriod", _config.CombinePolyPeriod);
            _config.MinScoreFloorRatio = PlayerPrefs.GetFloat("MinScoreFloorRatio", _config.MinScoreFloorRatio);
            _config.MinFloorPointsForPoly = PlayerPrefs.GetInt("MinFloorPointsForPoly", _config.MinFloorPointsForPoly);
            _config.PushStatueBackDistance = PlayerPrefs.GetFloat("PushStatueBackDistance", _config.PushStatueBackDistance);
    }



}
