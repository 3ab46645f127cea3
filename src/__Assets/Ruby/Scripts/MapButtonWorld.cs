/*
 * Drives one world's entry on the map: it builds a grid of level buttons, one per group, and shows
 * the world's price and progress. Each frame it eases its parent toward a target position and
 * updates the lock and purchase UI. SetupLevelButtons must run before Update, since it sets the
 * world index, parent transform and animator that Update and Expand use. Expand opens or closes an
 * unlocked world and asks the map to re-lay its buttons, while buying with coins leads through
 * Unlock, which collapses every world and opens this one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MapButtonWorld : MonoBehaviour
{
    public bool expanded;
    public bool locked;
    public bool unlockable;
    private int worldIndex;
    public List<MapButtonLevel> levelButtons;
    private Animator animator;

    [HideInInspector]public RectTransform parentRectTransform;
    public Vector2 targetParentAnchoredPosition;

    [HideInInspector]public Map map;
    public Image backgroundImage;
    public Image decorImage;

    public Image lockIconImage;
    public Text titleText;
    public Text progressText;
    public Image watchVideoButton;
    public Text watchVideoPrice;
    public Image payCoinsButton;
    public Text payCoinsPrice;
    public Image payCoinsIconA;
    public Image payCoinsIconB;

    public void SetupLevelButtons(int index)
    {
        worldIndex = index;
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        // Each inner list of allLevelsNested[worldIndex] is treated as a group of levels; the
        // first existing button serves as the template that the other buttons are cloned from.
        for (int i = 0; i < MasterFlow.allLevelsNested[worldIndex].Count; i++)
        {
            if (i == 0)
                levelButtons[0].gameObject.name = "levelButton_0";
            else {
                GameObject newLevelButtonObj = Instantiate(levelButtons[0].gameObject);
                newLevelButtonObj.transform.parent = levelButtons[0].transform.parent;
                newLevelButtonObj.name = "levelButton_" + i;
                // Scale is reset after parenting so the clone matches the template's size under
                // the new parent.
                newLevelButtonObj.transform.localScale = Vector3.one;
                MapButtonLevel newLevelButtonComponent = newLevelButtonObj.GetComponent<MapButtonLevel>();
                levelButtons.Add(newLevelButtonComponent);
            }
            // A button stores the flat index of its group's first level.
            levelButtons[i].levelIndex = MasterFlow.allLevelsNested[worldIndex][i][0].linked_myIndex;
            levelButtons[i].SetupButton(i);
        }

        float minGroundH = 66;
        for (int i = 0; i < levelButtons.Count; i++)
        {
            int indexX = i % 4;
            int indexY = (i - indexX) / 4;
            // Lays the buttons out in four columns 66 apart; for example, button 5 is in column 1,
            // row 1, at (-38, -156), and slides to y 0 when hidden.
            levelButtons[i].visiblePos = new Vector2(-104 + minGroundH * indexX, -90 - minGroundH * indexY);
            levelButtons[i].hiddenPos = new Vector2(-104 + minGroundH * indexX, 0);
            levelButtons[i].clock = Mathf.Clamp(i * 0.5f + 10 - indexY * 2, 13, 20);
        }

        animator = GetComponent<Animator>();

        
        //banner shtuff
        int coin = MasterFlow.instance.levelManifest.allWorlds[index].price_coins;
        int video = MasterFlow.instance.levelManifest.allWorlds[index].price_videoCount;
        // Shows one coin icon or the other depending on whether the player could afford the price
        // at setup time.
        bool usesCoin = coin <= PlayerData.GetPlayerCoins();
        payCoinsPrice.text = "" + coin;
        payCoinsIconA.gameObject.SetActive(usesCoin);
        payCoinsIconB.gameObject.SetActive(!usesCoin);
        // A group counts as done when either its first or its last level is in the completed set.
        int progressValue = MasterFlow.allLevelsNested[worldIndex].Where(x => PlayerData.AllLevelsCompletedContains(x.Last().linked_myIndex) || PlayerData.AllLevelsCompletedContains(x.First().linked_myIndex)).ToList().Count;
        progressText.text = progressValue + "/" + MasterFlow.allLevelsNested[worldIndex].Count;
    }

    void Update()
    {

        //update levelbuttons
        foreach(MapButtonLevel mb in levelButtons)
        {
            mb.hidden = !expanded;
        }

        // A world can be bought only when its index is at most one past the highest unlocked
        // world.
        unlockable = worldIndex <= 1 + PlayerData.GetMapWorldMaxUnlocked();


        parentRectTransform.anchoredPosition = Vector2.Lerp(parentRectTransform.anchoredPosition, targetParentAnchoredPosition, Time.deltaTime * 20);

        lockIconImage.enabled = locked;
        decorImage.color = new Color(1,1,1, Mathf.Lerp(decorImage.color.a, locked ? 0f : 1f, Time.deltaTime * 2) );

        
        watchVideoButton.gameObject.SetActive(locked && unlockable);
        payCoinsButton.gameObject.SetActive(locked && unlockable);

        watchVideoPrice.text = "" + PlayerData.GetViewCount(MasterFlow.instance.levelManifest.allWorlds[worldIndex].codeName) + "/" + MasterFlow.instance.levelManifest.allWorlds[worldIndex].price_videoCount;
    }

    public void Expand()
    {
        // A locked world stays collapsed, with no animation and no re-layout.
        if (locked)
        {
            expanded = false;
        }
        else
        {
            expanded = !expanded;
            if (expanded)
            {
                animator.SetTrigger("open");
                for (int i = 0; i < levelButtons.Count; i++)
                    levelButtons[i].AnimateDelay(0.025f + 0.01f * i);
                PlayerData.SetMapWorldSelected(worldIndex);
            }
            else
            {
                animator.SetTrigger("close");
            }
            map.RePositionTargetButtonPositions();
        }
    }

    public void UnlockWatchVideo()
    {
        AdsManager.ShowRewarded(MasterFlow.instance.levelManifest.allWorlds[worldIndex].codeName);
    }

    public void UnlockPayCoins()
    {
        int coin = MasterFlow.instance.levelManifest.allWorlds[worldIndex].price_coins;
        bool usesCoin = coin <= PlayerData.GetPlayerCoins();
        if (usesCoin)
        {
            PlayerData.SetPlayerCoins(PlayerData.GetPlayerCoins() - coin);
            Unlock();
        }
        else
        {
            //ui buy coins...
            MasterFlow.LoadScene(MasterFlow.MenuScene.Store, MasterFlow.SceneTransition.Flash);
        }
    }

    private void Unlock()
    {
        locked = false;
        // Collapses every world, this one included, so the Expand call below toggles this world
        // open; locked must already be false, or Expand would keep it collapsed.
        List<MapButtonWorld> otherWorlds = FindObjectsOfType<MapButtonWorld>().ToList();
        foreach (MapButtonWorld world in otherWorlds)
        {
            world.expanded = false;
        }
        Expand();
        animator.SetTrigger("open");
        PlayerData.SetMapWorldMaxUnlocked(worldIndex);
        PlayerData.SetMapWorldSelected(worldIndex);
        MasterFlow.PlayAudioClip(MasterFlow.instance.selectC);
    }
}
