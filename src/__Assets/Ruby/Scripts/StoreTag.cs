/*
 * Shows a price: each frame, Update copies the price string into priceText; mode is not read.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreTag : MonoBehaviour
{
    public enum Mode { Coins, Videos, IAP }

    public Mode mode;
    public string price;
    public Text priceText;

    void Update()
    {
        priceText.text = price;
    }
}
