/*
 * Builds a fixed list of offer entries and spawns one tile prefab per entry under the object
 * tagged SpecialOfferHolder. Start finds the holder, loads the prefab from Resources, fills the
 * list and then makes the tiles. Each tile is tagged "Tile" so the next GenerateTiles can find and
 * remove it. Each tile is also given the list's size and a running slot number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpecialOfferTileGeneration : MonoBehaviour
{
    List<SpecialOfferData> offersList = new List<SpecialOfferData>();

    /// <summary>
    /// A field rather than a local, so the slot numbering continues across calls instead of
    /// restarting.
    /// </summary>
    private float CurrentSliderSlot = 0;

    private GameObject SpecialOfferHolder;
    private GameObject SpecialOfferTile;

    void Start()
    {
        SpecialOfferHolder = GameObject.FindGameObjectWithTag("SpecialOfferHolder");
        // Resources.Load returns null when the path is missing, and the Instantiate in
        // GenerateTiles then fails.
        SpecialOfferTile = Resources.Load("UI/SpecialOfferTile") as GameObject;

        GenerateList();
        GenerateTiles();
    }  
  

    void GenerateList()
    {
        // Every entry uses the same sprite and a price of 0. Only the name reaches the tile below.
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test2 "));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test3"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test4"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test5"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test6"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test7"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test6"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test7"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test6"));
        offersList.Add(new SpecialOfferData(0, Resources.Load("UI/Offer_01") as Sprite, "Default Test7"));
    }  
    
    public void GenerateTiles()
    {
        // Destroy is deferred to the end of the frame, so old tiles still exist while the new ones
        // are made. They are gone only after this frame.
        GameObject[] myTiles = GameObject.FindGameObjectsWithTag("Tile");
        if (myTiles != null)
        {
            foreach(GameObject g in myTiles)
            {
                Destroy(g);
            }
        }

        foreach (SpecialOfferData specialOffer in offersList)
        {
            // The slot is bumped before use, so on the first call the IDs run 1 to
            // offersList.Count.
            CurrentSliderSlot++;

            GameObject tile = Instantiate(SpecialOfferTile, this.transform.position, this.transform.rotation);
            tile.transform.SetParent(SpecialOfferHolder.transform, false);
            // GetComponentInChildren takes the first Text found, so the prefab's name label must
            // come before any other Text in its hierarchy.
            Text nameText = tile.GetComponentInChildren<Text>();
            nameText.text = specialOffer.GetName();
            tile.transform.tag = "Tile";
            // Each tile needs an ActiveTileData component, and every tile receives the same range,
            // which is the total entry count.
            tile.GetComponent<ActiveTileData>().SetMaxSliderRange(offersList.Count);
            tile.GetComponent<ActiveTileData>().SetID(CurrentSliderSlot);
        }
    }
}

/// <summary>
/// Holds a price, sprite and name for one offer entry, and only the name is readable from outside.
/// </summary>
public class SpecialOfferData
{
    private int Price = 0;
    private Sprite Graphic = null;
    private string Name = "";

    public SpecialOfferData(int price, Sprite graphic, string name)
    {
        this.Price = price;
        this.Graphic = graphic;
        this.Name = name;
    }

    public string GetName()
    {
        return Name;
    }

}
