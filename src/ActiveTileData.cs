/*
 * Stores a tile value normalized to the slider range: SetID maps a raw id into 0..1 between
 * MinimumSliderRange (default 0) and MaxSliderRange (default 10).
 */
using UnityEngine;

public class ActiveTileData : MonoBehaviour
{
    public float ID;
    public float ExpectedSliderValue;
    float MinimumSliderRange;
    float MaxSliderRange = 10;

    public void SetMaxSliderRange(float value) {
        MaxSliderRange = value;
    }

    public void SetID(float id)
    {
        // InverseLerp clamps the result. With range 0..10, id 4 gives 0.4 and id 15 gives 1.
        ExpectedSliderValue = Mathf.InverseLerp(MinimumSliderRange, MaxSliderRange, id);
        ID = ExpectedSliderValue;
    }

    public float GetID()
    {
        return ID;
    }
}
