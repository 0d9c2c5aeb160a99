/*
 * Makes a photo button act on a horizontal snap scroller. A tap on the button whose ID matches the
 * current page takes a picture, and any other tap scrolls to that button's page. The picture goes
 * through the legacy character behaviour when one is assigned, or else the Wikitude one.
 */
using SelriLia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PhotoButtonFix : MonoBehaviour
{
    [SerializeField]
    private int buttonID;

    private Button btn;

    [SerializeField]
    HorizontalScrollSnap scroll;

    public CharacterStateBehaviour character; //legacy camera reference
    public CharacterWikitudeStateBehaviour wikitudeCharacterStateBehaviour; //wikitude camera reference

    [StateParameter("UnlockingManager")]
    private UnlockingManager unlockingManager;

    public GameObject UnlockButton;
    public bool Unlocked = false;

    // Use this for initialization
    void Start()
    {
        btn = gameObject.GetComponent<Button>();
        // The listener is added here, so clicks before Start do nothing.
        btn.onClick.AddListener(OnClick);
    }

    public void HideUnlockButton()
    {
        // The flag and the button's visibility change together, and this method never clears the
        // flag again.
        Unlocked = true;
        UnlockButton.SetActive(false);
    }

    private void OnClick()
    {
        if (buttonID == scroll.CurrentPage)
        {
            // When character is null the Wikitude reference must be set, or this line throws.
            if (character == null) { wikitudeCharacterStateBehaviour.OnTakePictureClicked(); }
            else
            {
                character.OnTakePictureClicked();
            }
        }
        else
        {
            scroll.ChangePage(buttonID);
            // CurrentPage is set directly as well, so a second tap on the same button is at once
            // treated as a tap on the current page.
            scroll.CurrentPage = buttonID;
        }
    }
}
