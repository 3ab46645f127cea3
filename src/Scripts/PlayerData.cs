/*
 * Keeps the player's progress, economy, unlockables and settings in static fields that mirror
 * PlayerPrefs keys. LoadData fills every field from PlayerPrefs and writes defaults for missing
 * keys, so it must run before the getters return saved values; each setter updates the field and
 * its key together. Lists are saved as strings where every entry is followed by '_', and they are
 * read back by splitting on '_' and dropping empty pieces. GainCoins and CoinsPerWatchedVideo work
 * out coin rewards from saved progress, and the VIP methods time a 24-hour collect window from a
 * stored date.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PlayerData : MonoBehaviour
{

    #region VAR

    /// <summary>
    /// Reward curve used by GainCoins: a base of 5, plus 10 for each group below 24, 15 for each
    /// group from 24 to 66 and 20 for each group from 67 on, multiplied by 0.8 on a replay.
    /// </summary>
    static float repeatPenalization = 0.8f, inicialfactor = 5, growthFactor1 = 10, growthFactor2 = 15, growthFactor3 = 20; static int startingCheckpoint_GrowthFactor1 = 24, startingCheckpoint_GrowthFactor2 = 67;

    /// <summary>
    /// Coins for each watched video, indexed by the highest unlocked world; any world past the last
    /// entry gets 1000.
    /// </summary>
    static List<int> coinsWatchedPerVideoPrices = new List<int>() {
        100, 100, 100, 200, 200, 400, 600, 600, 600, 1000, 1000
    };

    public static int coinsPerDayVIP = 1000;

    //GENERIC
    static string saveGameCodeVersion = "beta_v1.0b";

    /// <summary>
    /// Set by LoadData when the stored version differs from Application.version.
    /// </summary>
    public static bool appWasUpdated = false;
    static string appVersion = string.Empty;

    static bool completedOnBoardingEver = false;

    static float totalSecondsPlayed = 0;

    static bool hasPlayedEver = false;

    static int openedAppSum = 0;

    static int audioMode = 0;

    static int mapWorldSelected = 0;

    static int mapWorldMaxUnlocked = 0;

    //ECONOMY STUFF GLOBAL
    static List<int> levelsCompleted = new List<int>();
    static int maxLevel = 0;

    static int maxGroup = 0;

    //ECONOMY STUFF COMPLETE
    static int playerCoins = 0;

    static int medalPieces = 0;

    //VIP
    static bool playerVIP = false;
    static DateTime vipCollectLastDate;

    //UNLOCKABLE STUFF
    static List<string> characters = new List<string>();
    static string selectedCharacter = string.Empty;

    public static List<string> waterColors = new List<string>();
    static string selectedWaterColor = string.Empty;

    //IAP
    static float totalMoneySpentByPlayer = 0;

    //Economy analytics
    static int moneySpentAnalytics = 0;

    static string playerCurrency = string.Empty;


    #endregion
    #region Rewards

    public static int VIPCoinsPerDay()
    {
        return coinsPerDayVIP;
    }

    public static int CoinsPerWatchedVideo()
    {

        int levelIndex = GetMapWorldMaxUnlocked();
        // Max unlocked world 4 gives 200; world 20 is clamped to index 10 and gives 1000.
        return coinsWatchedPerVideoPrices[Mathf.Min(levelIndex, coinsWatchedPerVideoPrices.Count - 1)];

    }

    public static int GainCoins(int independentGroup)
    {

        // A group below the saved max group counts as a replay.
        bool repeatPlay = independentGroup < PlayerData.GetMaxGroup();

        float val = inicialfactor;
        // The loop adds one step for each group before this one, so group 0 earns 5 and group 3
        // earns 5 + 3 × 10 = 35, or 28 on a replay; group 30 earns 5 + 24 × 10 + 6 × 15 = 335.
        // Zero or negative input leaves 5, and the final int cast truncates, so 5 × 0.8 gives 4.
        for (int i = 0; i < independentGroup; i++)
        {
            if (i < startingCheckpoint_GrowthFactor1)
                val += growthFactor1;
            else if (i >= startingCheckpoint_GrowthFactor1 && i < startingCheckpoint_GrowthFactor2)
                val += growthFactor2;
            else if (i >= startingCheckpoint_GrowthFactor2)
                val += growthFactor3;
        }

        //DIVIDE PEN!
        return (int)(val * (repeatPlay ? repeatPenalization : 1));
    }
    #endregion
    #region GENERIC

    public static string GetAppVersion()
    {
        return appVersion;
    }

    public static void SetAppVersion(string val)
    {
        appVersion = val;
        SetString("appVersion", val);
    }


    public static bool GetCompletedOnBoardingEver()
    {
        return completedOnBoardingEver;
    }

    public static void SetCompletedOnBoardingEver(bool val)
    {
        completedOnBoardingEver = val;
        SetBool("completedOnBoardingEver", val);
    }

    public static float GetTotalSecondsPlayed()
    {
        return totalSecondsPlayed;
    }

    public static void SetTotalSecondsPlayed(float val)
    {
        totalSecondsPlayed = val;
        SetFloat("totalSecondsPlayed", val);
    }

    public static bool GetHasPlayedEver()
    {
        return hasPlayedEver;
    }

    public static void SetHasPlayedEver(bool val)
    {
        hasPlayedEver = val;
        SetBool("hasPlayedEver", val);
    }

    public static int GetOpenedAppSum()
    {
        return openedAppSum;
    }

    public static void SetOpenedAppSum(int val)
    {
        openedAppSum = val;
        SetInt("openedAppSum", val);
    }

    public static void AddViewCount(string codeName)
    {
        // A missing key counts as 0 views, so the first call stores 1.
        int val = HasKey("videoButton_" + codeName) ? GetInt("videoButton_" + codeName) : 0;
        Debug.Log("VIEWCOUNT A:" + val);
        val++;
        Debug.Log("VIEWCOUNT B:" + val);
        SetInt("videoButton_" + codeName, val);
    }

    public static int GetViewCount(string codeName)
    {
        int val = HasKey("videoButton_" + codeName) ? GetInt("videoButton_" + codeName) : 0;
        // Writes the value back, so the key exists after this call even when it was missing.
        SetInt("videoButton_" + codeName, val);
        return val;
    }

    public static int GetAudioMode()
    {
        return audioMode;
    }

    public static void SetAudioMode(int val)
    {
        audioMode = val;
        SetInt("audioMode", val);
    }

    public static int GetMapWorldSelected()
    {
        return mapWorldSelected;
    }

    public static void SetMapWorldSelected(int val)
    {
        mapWorldSelected = val;
        SetInt("mapWorldSelected", val);
    }

    public static int GetMapWorldMaxUnlocked()
    {
        return mapWorldMaxUnlocked;
    }

    public static void SetMapWorldMaxUnlocked(int val)
    {
        mapWorldMaxUnlocked = val;
        SetInt("mapWorldMaxUnlocked", val);
    }
    #endregion
    #region ECONOMY
    //GLOBAL
    private static List<int> GetAllLevelsCompleted()
    {
        return levelsCompleted;
    }

    public static void AllLevelsCompletedAdd(int level)
    {
        // A duplicate changes nothing in memory or in PlayerPrefs; otherwise the whole list is
        // saved again, so [3, 7] becomes "3_7_".
        if (levelsCompleted.Contains(level))
            return;

        levelsCompleted.Add(level);

        string all = string.Empty;
        foreach (int i in levelsCompleted)
            all += i + "_";

        SetString("levelsCompleted", all);
    }

    public static bool AllLevelsCompletedContains(int level)
    {
        return levelsCompleted.Contains(level);
    }

    public static int GetMaxLevel()
    {
        return maxLevel;
    }

    public static void SetMaxLevel(int val)
    {
        maxLevel = val;
        SetInt("maxLevel", val);
    }

    public static int GetMaxGroup()
    {
        return maxGroup;
    }

    public static void SetMaxGroup(int val)
    {
        maxGroup = val;
        SetInt("maxGroup", val);
    }
    //Complete
    public static int GetPlayerCoins()
    {
        return playerCoins;
    }

    public static void SetPlayerCoins(int val)
    {
        playerCoins = val;
        SetInt("coins", val);
    }

    public static int GetMedalPieces()
    {
        return medalPieces;
    }

    public static void SetMedalPieces(int val)
    {
        medalPieces = val;
        SetInt("medal", val);
    }

    /////***********VIP

    public static bool GetPlayerVIP()
    {
        return playerVIP;
    }

    public static void SetPlayerVIP(bool val)
    {
        playerVIP = val;
        SetBool("vip", val);
    }

    public static float GetVipCollectTimeInSeconds_Remaining24H()
    {
        // Seconds left until 24 hours have passed since the last collect, never below 0; a collect
        // 20 hours ago leaves 86400 - 72000 = 14400.
        return Mathf.Max(0, 24 * 3600 - GetVIPCollectTimeInSeconds());
    }

    static float GetVIPCollectTimeInSeconds()
    {
        // Local time, the same clock that SetVIPCollectDate saves.
        TimeSpan diff = DateTime.Now - vipCollectLastDate;
        return (float)diff.TotalSeconds;
    }

    public static void SetVIPCollectDate()
    {
        vipCollectLastDate = DateTime.Now;
        // A fixed pattern with the invariant culture lets LoadData parse the date back with
        // Convert.ToDateTime under the same culture.
        SetString("vip_collectDate", vipCollectLastDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
    }
    #endregion
    #region CHARACTERS

    public static List<string> GetAllCharacters()
    {
        return characters;
    }

    public static void AllCharactersAddName(string name)
    {
        // Appends the name and saves the full '_'-joined list again.
        characters.Add(name);

        string all = string.Empty;
        foreach (string i in characters)
            all += i + "_";

        SetString("characters", all);

    }

    public static bool AllCharactersContainsName(string name)
    {
        return characters.Contains(name);
    }

    public static string GetSelectedCharacter()
    {
        return selectedCharacter;
    }

    public static void SetSelectedCharacter(string val)
    {
        selectedCharacter = val;
        SetString("character", val);
    }
    #endregion
    #region WATER
    public static List<string> GetAllWaterColors()
    {
        return waterColors;
    }

    public static bool AllWaterContainsName(string name)
    {
        return waterColors.Contains(name);
    }

    public static void AllWaterColorsAddName(string name)
    {
        waterColors.Add(name);

        string all = string.Empty;
        foreach (string i in waterColors)
            all += i + "_";

        SetString("waterColors", all);
    }

    public static string GetWaterColor()
    {
        return selectedWaterColor;
    }

    public static void SetWaterColor(string val)
    {
        selectedWaterColor = val;
        SetString("waterColor", val);
    }
    #endregion
    #region IAP

    public static float GetTotalMoneySpent()
    {
        return totalMoneySpentByPlayer;
    }

    public static void SetTotalMonetSpent(float val)
    {
        totalMoneySpentByPlayer = val;
        SetFloat("moneySpent", val);
    }

    public static int GetMoneySpentAnalytics()
    {
        return moneySpentAnalytics;
    }

    public static void SetMoneySpentAnalytics(int val)
    {
        moneySpentAnalytics = val;
        SetInt("moneySpentAnalytics", val);
    }

    public static string GetPlayerCurrency()
    {
        return playerCurrency;
    }

    public static void SetPlayerCurrency(string val)
    {
        playerCurrency = val;
        SetString("currency", val);
    }
    #endregion


    /// <summary>
    /// Order matters: the app version and both spent-money totals are read before a possible wipe
    /// and saved again after it, so they survive, while every value read later comes back as a
    /// default after a wipe.
    /// </summary>
    public static void LoadData()
    {

        #region LoadBase Settigns

        //Load Game Version and Check if was updated
        appVersion = HasKey("appVersion") ? GetString("appVersion") : Application.version;
        // On first launch the stored version defaults to the current one, so appWasUpdated stays
        // false.
        if (appVersion != Application.version) appWasUpdated = true;
        appVersion = Application.version;

        //Load Spent Money
        totalMoneySpentByPlayer = PlayerData.HasKey("moneySpent") ? PlayerData.GetFloat("moneySpent") : 0;
        moneySpentAnalytics = PlayerData.HasKey("moneySpentAnalytics") ? PlayerData.GetInt("moneySpentAnalytics") : 0;


        //If there isnt this game version, save a new blank game save with the most up-to-date version
        if (!HasKey(saveGameCodeVersion))
        {
            // Deletes every PlayerPrefs key, including the values read above, which is why they
            // are saved again below.
            ClearAll();
            SetBool(saveGameCodeVersion, true);
        }

        //Sum app game count
        openedAppSum = HasKey("openedAppSum") ? GetInt("openedAppSum") + 1 : 1;

        //check if has played onboarding in the past
        hasPlayedEver = HasKey("hasPlayedEver") ? GetBool("hasPlayedEver") : false;


        //Check if has completed onboarding
        completedOnBoardingEver = HasKey("completedOnBoardingEver") ? GetBool("completedOnBoardingEver") : false;

        //check seconds played
        totalSecondsPlayed = HasKey("totalSecondsPlayed") ? GetFloat("totalSecondsPlayed") : 0f;

        //currency
        playerCurrency = HasKey("currency") ? GetString("currency") : string.Empty;

        //Save base settings
        SetInt("openedAppSum", openedAppSum);
        // These writes store the values just loaded, so the keys exist after a first launch or a
        // wipe; openedAppSum was already incremented, so each LoadData call counts one more
        // opening.
        SetBool("hasPlayedEver", hasPlayedEver);
        SetFloat("totalSecondsPlayed", totalSecondsPlayed);
        SetString("currency", playerCurrency);
        SetString("appVersion", appVersion);
        SetFloat("moneySpent", totalMoneySpentByPlayer);
        SetInt("moneySpentAnalytics", moneySpentAnalytics);

        #endregion
        #region Economy

        //GLOBAL LOAD

        //Check Audio Mode
        if (HasKey("audioMode"))
            audioMode = GetInt("audioMode");
        else
        {
            audioMode = 0;
            SetInt("audioMode", audioMode);
        }

        //Load all completed level
        if (HasKey("levelsCompleted"))
            levelsCompleted = GetString("levelsCompleted").Split('_').Where(x => !string.IsNullOrEmpty(x)).ToList().Select(int.Parse).ToList();
        else
        {
            // When the key exists, each '_'-separated piece goes through int.Parse, which throws
            // on any piece that is not a number.
            levelsCompleted = new List<int>();
            SetString("levelsCompleted", string.Empty);
        }

        if (HasKey("maxLevel"))
            maxLevel = GetInt("maxLevel");
        else
        {
            maxLevel = 0;
            SetInt("maxLevel", maxLevel);
        }

        if (HasKey("maxGroup"))
            maxGroup = GetInt("maxGroup");
        else
        {
            maxGroup = 0;
            SetInt("maxGroup", maxGroup);
        }

        ////EconomyStats
        if (HasKey("coins"))
            playerCoins = GetInt("coins");
        else
        {
            playerCoins = 0;
            SetInt("coins", playerCoins);
        }

        if (HasKey("medal"))
            medalPieces = GetInt("medal");
        else
        {
            medalPieces = 0;
            SetInt("medal", medalPieces);
        }

        //VIP
        if (HasKey("vip"))
            playerVIP = GetBool("vip");
        else
        {
            playerVIP = false;
            SetBool("vip", playerVIP);
        }

        // With no saved date the collect date is set to now, so the first 24-hour window starts at
        // first launch.
        if (HasKey("vip_collectDate"))
            vipCollectLastDate = Convert.ToDateTime(GetString("vip_collectDate"), CultureInfo.InvariantCulture);
        else
            SetVIPCollectDate();



        //UNLOCKABLES
        if (HasKey("characters"))
            characters = GetString("characters").Split('_').Where(x => !string.IsNullOrEmpty(x)).ToList();
        else
        {
            // The defaults are the first character and the first water colour in MasterFlow's
            // unlockables, so MasterFlow.instance must exist before LoadData runs.
            characters = new List<string>() { MasterFlow.instance.unlockables.characters[0].CodeName() };
            SetString("characters", MasterFlow.instance.unlockables.characters[0].CodeName());
        }
        // The selected character is saved again whether it was loaded or defaulted.
        selectedCharacter = HasKey("character") ? GetString("character") : MasterFlow.instance.unlockables.characters[0].CodeName(); SetString("character", selectedCharacter);

        if (HasKey("waterColors"))
            waterColors = GetString("waterColors").Split('_').Where(x => !string.IsNullOrEmpty(x)).ToList();
        else
        {
            waterColors = new List<string>() { MasterFlow.instance.unlockables.colors[0].CodeName() };
            SetString("waterColors", MasterFlow.instance.unlockables.colors[0].CodeName());
        }
        selectedWaterColor = HasKey("waterColor") ? GetString("waterColor") : MasterFlow.instance.unlockables.colors[0].CodeName(); SetString("waterColor", selectedWaterColor);

        //MapWorld
        if (HasKey("mapWorldSelected"))
            mapWorldSelected = GetInt("mapWorldSelected");
        else
        {
            mapWorldSelected = 0;
            SetInt("mapWorldSelected", mapWorldSelected);
        }

        if (HasKey("mapWorldMaxUnlocked"))
            mapWorldMaxUnlocked = GetInt("mapWorldMaxUnlocked");
        else
        {
            mapWorldMaxUnlocked = 0;
            SetInt("mapWorldMaxUnlocked", mapWorldMaxUnlocked);
        }
        #endregion
    }
    #region GENERIC FUNCTIONS
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static bool GetBool(string key)
    {
        // Only a stored 1 reads as true; a missing key reads as 0, which is false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void Clear(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void ClearAll()
    {
        // Removes every PlayerPrefs key, not only the ones used by this class.
        PlayerPrefs.DeleteAll();
    }

    #endregion

}
