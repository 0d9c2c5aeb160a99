using SelriLia;
using UnityEngine;
using Wikitude;

/// <summary>
/// Places the selected page's character model on the instant-tracking plane, replacing the one
/// placed before. Locked pages get their model only once "characters" is unlocked, otherwise the
/// locked stand-in.
/// </summary>
public class InstantTrackingController : MonoBehaviour
{
  [SerializeField] CharacterWikitudeStateBehaviour _stateBehaviour;
  // Models are placed as children of the tracker, whose transform is the tracked plane.
  [SerializeField] InstantTracker _tracker;
  // One model per page.
  [SerializeField] GameObject[] _models;
  [SerializeField] GameObject _lockedModel;

  GameObject _placed;

  public void PlaceModelPanther(int page)
  {
    placeModel(_models[page]);
  }

  public void PlaceModelLocked(int page)
  {
    bool unlocked = _stateBehaviour._unlockingManager.IsContentUnlocked("characters");
    placeModel(unlocked ? _models[page] : _lockedModel);
  }

  void placeModel(GameObject model)
  {
    if (_placed)
    {
      Destroy(_placed);
    }
    _placed = Instantiate(model, _tracker.transform);
    _placed.transform.localPosition = Vector3.zero;
    _placed.SetActive(true);
    Debug.LogFormat("Placed {0} on the instant-tracking plane", model.name);
  }
}
