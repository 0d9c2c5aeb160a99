/*
 * Wraps a dialog prefab's text fields and buttons behind string properties and two events. Button
 * handlers raise FirstButtonClicked or SecondButtonClicked, and SecondButtonEnabled shows or hides
 * the second button together with its divider.
 */
using System;
using TMPro;
using UnityEngine;

public class DialogBox : MonoBehaviour {

    [SerializeField]
    private RectTransform boxTransform;

    [SerializeField]
    private TMP_Text mainText;
    [SerializeField]
    private TMP_Text button1Text;
    [SerializeField]
    private TMP_Text button2Text;

    [SerializeField]
    private GameObject button2;
    [SerializeField]
    private GameObject divider;

    /// <summary>
    /// Both events start with an empty delegate, so raising them with no subscribers does not throw
    /// a NullReferenceException.
    /// </summary>
    public event System.Action FirstButtonClicked = delegate {};
    public event System.Action SecondButtonClicked = delegate {};

    public string MainText {
        get { return mainText.text; }
        set { mainText.text = value; }
    }

    public string Button1Text {
        get { return button1Text.text; }
        set { button1Text.text = value; }
    }

    public string Button2Text {
        get { return button2Text.text; }
        set { button2Text.text = value; }
    }

    /// <summary>
    /// Write-only: one flag drives both objects, so the divider is never left visible beside a
    /// hidden second button.
    /// </summary>
    public bool SecondButtonEnabled {
        set {
            button2.SetActive(value);
            divider.SetActive(value);
        }
    }

    public void OnFirstButtonClicked() {
        FirstButtonClicked();
    }

    public void OnSecondButtonClicked() {
        SecondButtonClicked();
    }
}
