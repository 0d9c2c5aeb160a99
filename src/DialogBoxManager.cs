/*
 * Spawns dialogs from a prefab under a given canvas and wires their button events to private
 * handlers. Each handler runs the caller's optional callback and then destroys that dialog.
 * currentDialogBox only tracks the latest dialog, while each subscription keeps its own instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogBoxManager : MonoBehaviour {
    [SerializeField]
    private GameObject dialogPrefab;

    private DialogBox currentDialogBox;

    public void PresentDialog(Canvas parentCanvas, string mainText, string buttonText, System.Action buttonCallback = null, bool withBacking = true) {
        // The prefab must carry a DialogBox component, or the property sets below fail on a null
        // reference.
        currentDialogBox = Instantiate(dialogPrefab, parentCanvas.transform).GetComponent<DialogBox>();
        // Re-parenting with worldPositionStays false and resetting the scale to 1 keeps the
        // dialog's layout relative to the canvas rather than its world placement.
        currentDialogBox.transform.SetParent(parentCanvas.transform, false);
        currentDialogBox.transform.localScale = new Vector2(1.0f, 1.0f);

        currentDialogBox.MainText = mainText;
        currentDialogBox.Button1Text = buttonText;
        currentDialogBox.SecondButtonEnabled = false;

        // The lambda captures this local copy, not the field, because a later Present call
        // overwrites currentDialogBox and the click would then close the wrong dialog.
        var dialogBox = currentDialogBox;
        dialogBox.FirstButtonClicked += () => OnFirstButtonClicked(dialogBox, buttonCallback);
    }

    public void PresentCancellableDialog(Canvas parentCanvas, string mainText, string buttonText, string button2Text, System.Action buttonCallback = null, System.Action button2Callback = null, bool withBacking = true) {
        currentDialogBox = Instantiate(dialogPrefab, parentCanvas.transform).GetComponent<DialogBox>();
        currentDialogBox.transform.SetParent(parentCanvas.transform, false);
        currentDialogBox.transform.localScale = new Vector2(1.0f, 1.0f);

        currentDialogBox.MainText = mainText;
        currentDialogBox.Button1Text = buttonText;
        currentDialogBox.Button2Text = button2Text;
        // Passing null for button2Text turns this into a one-button dialog with the divider
        // hidden.
        currentDialogBox.SecondButtonEnabled = button2Text != null;

        var dialogBox = currentDialogBox;
        dialogBox.FirstButtonClicked += () => OnFirstButtonClicked(dialogBox, buttonCallback);
        dialogBox.SecondButtonClicked += () => OnSecondButtonClicked(dialogBox, button2Callback);
    }

    /// <summary>
    /// The callback runs before the dialog is destroyed, so it can still read the dialog. The dialog
    /// closed is the one whose button was pressed, even when a newer one is up.
    /// </summary>
    private void OnFirstButtonClicked(DialogBox dialogBox, System.Action buttonCallback) {
        Debug.Log("Button clicked");
        if (buttonCallback != null) {
            buttonCallback();
        }
        DestroyImmediate(dialogBox.gameObject);
    }

    /// <summary>
    /// Same order as the first handler: the callback runs, then the dialog is destroyed. A null
    /// callback just closes it.
    /// </summary>
    private void OnSecondButtonClicked(DialogBox dialogBox, System.Action buttonCallback) {
        if (buttonCallback != null) {
            buttonCallback();
        }
        DestroyImmediate(dialogBox.gameObject);
    }
}
