/*
 * Binds a numeric setting to a Slider and a Text found under one GameObject. Create checks that
 * both children exist before the private constructor sets the slider range, value and listener.
 * Each slider change then passes the float value to the setting's delegate and rewrites the label.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Abstract base type; its constructor can only run through a subclass.
/// </summary>
public abstract class ISettingItem
{
  protected ISettingItem()
  {

  }
}
public class NumericSettingItem<T> : ISettingItem
{
  public delegate void UpdateSetting(float value);//we need this to be flexible to update any number of objects
  string _name;
  T _initValue;
  T _min;
  T _max;
  UpdateSetting _updateSettingDelegate;
  GameObject _settingGO;
  Text _text;
  Slider _slider;

  /// <summary>
  /// Private, so items are made only through Create.
  /// </summary>
  NumericSettingItem(GameObject gameObject, string name, T value, T min, T max, UpdateSetting updateSettingDelegate)
  {
    _settingGO = gameObject;
    _name = name;
    _initValue = value;
    _min = min;
    _max = max;
    _updateSettingDelegate = updateSettingDelegate;
    _slider = _settingGO.GetComponentInChildren<Slider>();
    // T is turned into float through its string form, so a T whose ToString is not numeric makes
    // Convert.ToSingle throw FormatException.
    _slider.minValue = Convert.ToSingle(min.ToString());
    _slider.maxValue = Convert.ToSingle(max.ToString());
    _slider.value = Convert.ToSingle(value.ToString());

    Slider.SliderEvent se = new Slider.SliderEvent();
    se.AddListener(getSliderUnityAction());
    // Replaces the whole event, so listeners set up earlier on the slider no longer fire.
    _slider.onValueChanged = se;
    _text = _settingGO.GetComponentInChildren<Text>();
    _text.text = getSettingTextString(_slider.value);

  }

  public static NumericSettingItem<T> Create(GameObject gameObject, string name, T value, T min, T max, UpdateSetting updateSettingDelegate)
  {
    NumericSettingItem<T> setting = null;
    // Returns null if the GameObject or either child is missing; callers must check.
    if (gameObject != null && gameObject.GetComponentInChildren<Text>() != null && gameObject.GetComponentInChildren<Slider>() != null)
    {
      setting = new NumericSettingItem<T>(gameObject, name, value, min, max, updateSettingDelegate);
    }
    else
    {
      Debug.LogWarning("Failed to create a setting item, gameobject or GO children invalid");
    }
    return setting;
  }

  string getSettingTextString(float value)
  {
    // Name "Speed", range 0 to 10 and value 2.5 give "Speed: 0, 10-> 2.5".
    return _name + ": " + _min.ToString() + ", " + _max.ToString() + "-> " + value.ToString();

  }

  public UnityAction<float> getSliderUnityAction()
  {
    return onSliderUpdate;
  }

  void onSliderUpdate(float value)
  {
    // The delegate runs before the label changes and must not be null.
    _updateSettingDelegate(value);
    _text.text = getSettingTextString(value);
  }
}
