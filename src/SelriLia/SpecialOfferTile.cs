/*
 * Fills a store tile's name, description, price and preview image from a SpecialOffer and keeps
 * its store URI. A click opens that URI through Application.OpenURL.
 */
using SelriLia;
using UnityEngine;
using UnityEngine.UI;

namespace SelriLia {
    public class SpecialOfferTile : MonoBehaviour {
        [SerializeField] UnityEngine.UI.Text nameField;
        [SerializeField] UnityEngine.UI.Text descriptionField;
        [SerializeField] UnityEngine.UI.Text priceField;

        [SerializeField] RawImage previewImage;

        private string clickURI;

        public void SetValuesFromRecord(SpecialOffer offer) {
            nameField.text = offer.Name;
            descriptionField.text = offer.Description;
            // Two fixed decimals after a dollar sign, so 4.5 shows as "$4.50".
            priceField.text = string.Format("${0:F2}", offer.Price);
            clickURI = offer.StoreURI;

            previewImage.texture = offer.Preview;
        }

        /// <summary>
        /// Opens whatever URI the latest SetValuesFromRecord stored.
        /// </summary>
        public void OnClickedLink() {
            Application.OpenURL(clickURI);
        }
    }
}
