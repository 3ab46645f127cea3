/*
 * Runs the VIP subscription screen. On Start the first instance registers itself, decides whether
 * to show the offer and fills the texts from MasterFlow's vip unlockable. A player who is not yet
 * VIP sees the screen, unless IAP is enabled and the store reports the vip sku as bought before,
 * in which case VIP is saved as true instead. The buttons either close the screen with a sound or
 * start the purchase through IAPManager.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class VIPManager : MonoBehaviour
{

    public static VIPManager instance;

    public Transform vipScreen;
    public Text conditions;
    public Text description;
    public Text dailyCoins;

    void Start()
    {

        // A later instance returns before filling its texts, so they stay as they were set in the
        // scene.
        if (instance != null) return;
        instance = this;

        bool shouldShow = !PlayerData.GetPlayerVIP();

        if (IAPManager.IAPEnabled() && IAPManager.HasPurchasdPreviously(MasterFlow.instance.unlockables.vip.sku))
        {
            shouldShow = false;
            PlayerData.SetPlayerVIP(true);

        }

        if (shouldShow)
            VIPScreenShow(true);

        conditions.text = GetText_Conditions();
        description.text = GetText_Description();
        dailyCoins.text = GetText_DailyCoins();
        

      
    }
    
    public static string GetText_Description()
    {

        string priceString = string.Empty;
        ///USING IAP
        if (IAPManager.IAPEnabled())
        {
          // With IAP enabled the price comes from the store; otherwise the configured default
          // price is shown with a euro sign.
          priceString = IAPManager.CheckItemPrice(MasterFlow.instance.unlockables.vip.sku);
        }
        else
        {
         
           priceString = MasterFlow.instance.unlockables.vip.defaultEuroPrice + "€";
        }

        return MasterFlow.instance.unlockables.vip.productDesciption1 + " " + priceString + " " + MasterFlow.instance.unlockables.vip.productDesciption2 + "";
    }

    public static string GetText_Conditions()
    {
        return MasterFlow.instance.unlockables.vip.legalConditions;
    }

    public static string GetText_DailyCoins()
    {

        int val = MasterFlow.instance.unlockables.vip.dailyCoinGains;
        string coinsDesc = val+ "\ndaily";

        return coinsDesc;
    }

    public void VIPScreenSubscribe()
    {

        SubscribeVIP();
    }

    public void VIPScreenShow(bool val)
    {
        // Only closing the screen plays the select sound.
        if (!val) MasterFlow.PlayAudioClip(MasterFlow.instance.selectA);

        MainScreenShow(val);

    }

    public static void SubscribeVIP()
    {
        MasterFlow.PlayAudioClip( MasterFlow.instance.selectD);

        IAPManager.TryBuyItem(MasterFlow.instance.unlockables.vip.sku);

    }

    public static void MainScreenShow(bool val)
    {
        // Goes through the static instance, so it needs a VIPManager that has already run Start.
        instance.vipScreen.gameObject.SetActive(val);
    }

    
}
