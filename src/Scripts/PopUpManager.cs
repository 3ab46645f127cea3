/*
 * Shows the end-of-level pop-ups and handles their buttons. ActivatePopUpCheckpoint shows the win
 * panel with the coin reward and ActivatePopUpLose shows the lose panel; the button methods add
 * coins and move on, request a rewarded video, or restart the group. The first PopUpManager to
 * wake becomes the static instance, and the static methods other than DeactivateAll use it with no
 * null check, so one must be in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpManager : MonoBehaviour {

    public static PopUpManager instance;

    public GameObject popUpAnchor;

    [Header("Colors")]
    public Color wrongButtonColor;
    public Color wrongTextColor;

    [Header("WIN networked")]
    public GameObject popUp_winOnline;
    public GameObject popUp_winOffline;

    public Text amountText_winOnline;
    public Text amountText_winOffline;

    [Header("LOSE networked")]
    public GameObject popUp_loseOnline;
    public GameObject popUp_loseOffline;

    void Awake () {

        if (instance == null)
        {
            instance = this;
        }
        
    }

    public static void DeactivateAll()
    {
        if (instance != null) instance.popUpAnchor.SetActive(false);
    }
	

    void CloseMedalPanelNextFrame()
    {
        ActivatePopUpCheckpoint();
    }

    /// <summary>
    /// The reward for the current level, taken from its independent group index through
    /// PlayerData.GainCoins.
    /// </summary>
    public static int GainCoinsAmount()
    {
        return PlayerData.GainCoins(MasterFlow.allLevels[MasterFlow.currentLevel].manifest_independentGroupIndex);
    }

    public static void ActivatePopUpCheckpoint()
    {


        // Both win labels get the same text, but only the online panel is turned on here.
        instance.amountText_winOnline.text = "+" + GainCoinsAmount();
        instance.amountText_winOffline.text = instance.amountText_winOnline.text;

        instance.popUpAnchor.SetActive(true);
        instance.popUp_winOnline.gameObject.SetActive(true);


    }
    

    
    public void Win_NextLevel()
    {
        // The coins are computed again with GainCoinsAmount, so they match the shown amount as
        // long as the current level and the saved max group are unchanged, and they are added
        // before MasterFlow.CompleteLevel runs.
        popUp_winOnline.gameObject.SetActive(false);

        //INCREASE COINS
        PlayerData.SetPlayerCoins(PlayerData.GetPlayerCoins() + GainCoinsAmount());

        //LOAD NEXT
        MasterFlow.CompleteLevel();
    }
    

    public void Win_WatchVideo()
    {
        AdsManager.ShowRewarded("x2Money");

    }

    public static void ActivatePopUpLose()
    {
        instance.popUpAnchor.SetActive(true);
        instance.popUp_loseOnline.gameObject.SetActive(true);
    }

    public void Lose_WatchVideo()
    {
        AdsManager.ShowRewarded("continueGame");
    }

    public void Lose_Restart()
    {
        instance.popUp_loseOnline.gameObject.SetActive(false);
        instance.popUp_loseOffline.gameObject.SetActive(false);
        // Restarts from the first level of the current level's group, not from the failed level.
        MasterFlow.currentLevel = MasterFlow.allLevels[MasterFlow.currentLevel].linked_firstLevelInGroupIndex;
        MasterFlow.LoadLevel(MasterFlow.currentLevel, MasterFlow.SceneTransition.Flash);
    }

  
}
