using UnityEngine;
using UnityEngine.UI;

public class DialogBoxManager : MonoBehaviour {
    [SerializeField]
    private GameObject dialogPrefab;

    private DialogBox currentDialogBox;

    public void PresentDialog(Canvas parentCanvas, string mainText, string buttonText, System.Action buttonCallback = null, bool withBacking = true) {
        currentDialogBox = Instantiate(dialogPrefab, parentCanvas.transform).GetComponent<DialogBox>();
        // With worldPositionStays set to false the dialog keeps its prefab layout under the
        // canvas, and the scale is then forced to one.
        currentDialogBox.transform.SetParent(parentCanvas.transform, false);
        currentDialogBox.transform.localScale = new Vector2(1.0f, 1.0f);

        currentDialogBox.MainText = mainText;
        currentDialogBox.Button1Text = buttonText;
        currentDialogBox.SecondButtonEnabled = false;

        // The callback is captured per dialog, so each dialog runs its own action when its button
        // is pressed.
        currentDialogBox.FirstButtonClicked += () => OnFirstButtonClicked(buttonCallback);
    }

    public void PresentCancellableDialog(Canvas parentCanvas, string mainText, string buttonText, string button2Text, System.Action buttonCallback = null, System.Action button2Callback = null, bool withBacking = true) {
        currentDialogBox = Instantiate(dialogPrefab, parentCanvas.transform).GetComponent<DialogBox>();
        currentDialogBox.transform.SetParent(parentCanvas.transform, false);
        currentDialogBox.transform.localScale = new Vector2(1.0f, 1.0f);

        currentDialogBox.MainText = mainText;
        currentDialogBox.Button1Text = buttonText;
        currentDialogBox.Button2Text = button2Text;
        // A null second label hides the second button and the divider, so this call then behaves
        // like the single-button dialog.
        currentDialogBox.SecondButtonEnabled = button2Text != null;

        currentDialogBox.FirstButtonClicked += () => OnFirstButtonClicked(buttonCallback);
        currentDialogBox.SecondButtonClicked += () => OnSecondButtonClicked(button2Callback);
    }

    /// <summary>
    /// The callback runs before the dialog is destroyed, so it can still read the dialog. Only one
    /// dialog is tracked; if another is presented first, this destroys the newer one.
    /// </summary>
    private void OnFirstButtonClicked(System.Action buttonCallback) {
        Debug.Log("Button clicked");
        if (buttonCallback != null) {
            buttonCallback();
        }
        DestroyImmediate(currentDialogBox.gameObject);
        currentDialogBox = null;
    }

    private void OnSecondButtonClicked(System.Action buttonCallback) {
        if (buttonCallback != null) {
            buttonCallback();
        }
        DestroyImmediate(currentDialogBox.gameObject);
        currentDialogBox = null;
    }
}
