/*
 * Flips the referenced object's active state each time toggleGameObject runs.
 */
using UnityEngine;

public class ToggleGameobject : MonoBehaviour {

    [SerializeField]
    private GameObject _toggleGameobject;

    public void toggleGameObject()
    {
        _toggleGameobject.SetActive(! _toggleGameobject.activeSelf);
    }
}
