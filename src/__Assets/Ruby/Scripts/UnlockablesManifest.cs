/*
 * Editor asset listing the colors, characters, coin packs and subscription offered for sale, with
 * a plain serializable class for each kind.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Unlockables Manifest", menuName = "_Custom/Unlockables Manifests", order = 1)]
public class UnlockablesManifest : ScriptableObject {

    public List<UnlockableColor> colors;
    public List<UnlockableCharacter> characters;
    public List<CoinPack> coinPacks;
    public Subscription vip;

    public string objectName = "UnlockablesManifest";

}

[System.Serializable]
public class UnlockableCharacter {
    public string title;
    public GameObject prefab;

    [Header("negative price ==> VIP-ONLY")]
    public int price;

    public string CodeName() {
        // The prefab's name is the character's identity in the player's owned and selected
        // records.
        return prefab.gameObject.name;
    }
}

[System.Serializable]
public class UnlockableColor {
    public string title;
    public Color color;

    [Header("negative price ==> IAP")]
    public int videoPrice;
    public string sku;

    public string CodeName() {
        // The identity is the RGB hex string without alpha; for example, pure red gives FF0000, so
        // colors that differ only in alpha share a code name.
        return ColorUtility.ToHtmlStringRGB(color);
    }
}

[System.Serializable]
public class CoinPack {
    public string title;
    public int coinGain;
    public string sku;
}

[System.Serializable]
public class Subscription {
    [Header("Product")]
    public string title;
    public int dailyCoinGains;
    public string sku;
    
    [Header("Cosmetic - Prices")]
    public string productDesciption1;
    public float defaultEuroPrice;
    public string productDesciption2;

    [Header("Cosmetic - Legal")]
    public string legalConditions;
}
