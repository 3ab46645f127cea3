/*
 * Fills coin-pack titles and price tags from the manifest at start, and buys the pack whose index
 * matches the clicked button's sibling index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCoinPacks : MonoBehaviour
{
    public List<Text> packTitles;
    public List<StoreTag> tags;

    void Start()
    {
        for (int i = 0; i < MasterFlow.instance.unlockables.coinPacks.Count; i++)
        {
            // Titles wrap around by modulo, but tags are indexed directly, so there must be a tag
            // for every pack.
            packTitles[i % packTitles.Count].text = MasterFlow.instance.unlockables.coinPacks[i].title + "\n" + MasterFlow.instance.unlockables.coinPacks[i].coinGain;
            tags[i].mode = StoreTag.Mode.IAP;
            tags[i].price = IAPManager.CheckItemPrice(MasterFlow.instance.unlockables.coinPacks[i].sku);
        }
    }

    public void OnButtonClick(Transform objTransform) {
        string sku = MasterFlow.instance.unlockables.coinPacks[objTransform.GetSiblingIndex()].sku;
        Debug.Log("Attempting to buy: "+MasterFlow.instance.unlockables.coinPacks[objTransform.GetSiblingIndex()].sku);
        IAPManager.TryBuyItem(sku);
    }
}
