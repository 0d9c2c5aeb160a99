using UnityEngine;

namespace SelriLia
{
    /// <summary>
    /// One offer shown by a SpecialOfferTile; StoreURI is opened when the tile is clicked.
    /// </summary>
    public class SpecialOffer
    {
        public string Name;
        public string Description;
        public float Price;
        public string StoreURI;
        public Texture2D Preview;
    }
}
