/*
 * Builds the world map: one world button per world in levelManifest, each styled from the matching
 * MasterFlow skin and given its level buttons, stacked vertically inside a draggable panel. Awake
 * clones the template button, configures every button, lays them out with PositionWorldButtons,
 * then expands the saved world and scrolls the panel to it. PositionWorldButtons and
 * RePositionTargetButtonPositions share one stacking rule and both recompute panelMinY, which
 * Update uses every frame to hold the panel's y at or below that limit. Each world button keeps a
 * reference back to this map.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class Map : MonoBehaviour
{

    public LevelManifest levelManifest;
    public List<MapButtonWorld> worldButtons;

    public Image dragPanel;

    /// <summary>
    /// Upper limit for the panel's anchored y, valid only after PositionWorldButtons has run.
    /// </summary>
    float panelMinY = -1f;

    void Awake()
    {

        //Track last scene loaded for VIP sceme
        MasterFlow.lastLoadedScene = SceneManager.GetActiveScene().buildIndex;

        //Reference Case
        if (MasterFlow.instance == null)
        {
            // Without the persistent MasterFlow the skins and level data are missing, so the first
            // build scene is loaded and setup stops here.
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            return;
        }

        float scaleVal = 0.9f;

        // worldButtons starts with the scene's template at index 0; for each further world its
        // parent is cloned under the same container and the MapButtonWorld on the clone's second
        // child is appended, so list indices end up matching world indices.
        for (int i = 0; i < levelManifest.allWorlds.Count; i++)
        {

            if (i == 0)
            {
                worldButtons[0].transform.parent.gameObject.name = "worldButton_" + MasterFlow.allSkins[i].title;
                worldButtons[0].transform.parent.localScale = Vector3.one* scaleVal;
            }
            else
            {
                GameObject newWorldButtonObj = Instantiate(worldButtons[0].transform.parent.gameObject);
                newWorldButtonObj.transform.parent = worldButtons[0].transform.parent.parent;

                newWorldButtonObj.transform.localScale = Vector3.one* scaleVal;
                newWorldButtonObj.name = "worldButton_" + MasterFlow.allSkins[i].title;
                MapButtonWorld newWorldButtonComponent = newWorldButtonObj.transform.GetChild(1).GetComponent<MapButtonWorld>();

                worldButtons.Add(newWorldButtonComponent);

            }

        }

        for (int i = 0; i < levelManifest.allWorlds.Count; i++)
        {


            // Worlds up to and including the saved max unlocked index are open; with max unlocked
            // 2, worlds 0 to 2 are open and world 3 onward is locked.
            worldButtons[i].locked = i <= PlayerData.GetMapWorldMaxUnlocked() ? false : true; //READ FROM PLAYERPREFS
            worldButtons[i].backgroundImage.color = MasterFlow.allSkins[i].colors[0];
            worldButtons[i].name = "worldButton_" + MasterFlow.allSkins[i].title;
            worldButtons[i].titleText.text = MasterFlow.allSkins[i].title;
            worldButtons[i].decorImage.sprite = MasterFlow.allSkins[i].banner;
            // A locked world's banner is hidden by giving it alpha 0.
            worldButtons[i].decorImage.color = new Color(1, 1, 1, worldButtons[i].locked ? 0 : 1);
            worldButtons[i].map = this;
            worldButtons[i].SetupLevelButtons(i);

        }

        PositionWorldButtons();

        //Set map on player selected world
        int worldSelected = PlayerData.GetMapWorldSelected();
        // The panel starts at minus half its height and moves up 120 units per world index to
        // bring the selected world into view.
        worldButtons[worldSelected].Expand();
        dragPanel.rectTransform.anchoredPosition = new Vector2(dragPanel.rectTransform.anchoredPosition.x, -(dragPanel.rectTransform.sizeDelta.y * 0.5f) + 120* worldSelected);

    }

    public void PositionWorldButtons()
    {

        float distVal = 120;
        float curDist = -150;
        float extra = 150;
        for (int i = 0; i < worldButtons.Count; i++)
        {
            worldButtons[i].parentRectTransform.anchoredPosition = new Vector2(0, curDist);
            worldButtons[i].targetParentAnchoredPosition = worldButtons[i].parentRectTransform.anchoredPosition;
            // Ordering descending and taking Last gives the lowest visiblePos.y, so every world
            // needs at least one level button or Last throws. An expanded world takes that depth
            // plus 120 and a collapsed one 120; with a lowest y of -300, an expanded world takes
            // 420.
            curDist -= worldButtons[i].expanded ? Mathf.Abs(worldButtons[i].levelButtons.OrderByDescending(x => x.visiblePos.y).Last().visiblePos.y) + 1 * distVal : distVal; //if expanded check for bottom
            // The panel height counts every world as expanded, plus 150; two worlds whose lowest y
            // is -300 give 150 + 420 + 420 = 990.
            extra += Mathf.Abs(worldButtons[i].levelButtons.OrderByDescending(x => x.visiblePos.y).Last().visiblePos.y) + 1 * distVal;
        }

        dragPanel.rectTransform.sizeDelta = new Vector2(400, extra);

        // In that example with only the first world expanded, curDist ends at -690, so panelMinY =
        // -495 + 690 - 644 = -449; the margin is 544 when the last world is expanded and 644
        // otherwise.
        panelMinY = -(dragPanel.rectTransform.sizeDelta.y * 0.5f) - curDist - (worldButtons.Last().expanded ? 544 : 544 + 100);

    }

    /// <summary>
    /// Uses the same stacking rule but sets only the target positions and panelMinY; it leaves the
    /// panel height and the current positions unchanged.
    /// </summary>
    public void RePositionTargetButtonPositions()
    {
        float distVal = 120;
        float curDist = -150;
        for (int i = 0; i < worldButtons.Count; i++)
        {
          
            worldButtons[i].targetParentAnchoredPosition = new Vector2(0, curDist);
            curDist -= worldButtons[i].expanded ? Mathf.Abs(worldButtons[i].levelButtons.OrderByDescending(x => x.visiblePos.y).Last().visiblePos.y) + (1) * distVal: distVal; //if expanded check for bottom
        }

        panelMinY = -(dragPanel.rectTransform.sizeDelta.y * 0.5f) - curDist - (worldButtons.Last().expanded ? 544 : 544 + 100);


    }

    public void Update()
    {

        // Mathf.Min keeps the target equal to the current y whenever y is already at or below
        // panelMinY, so the panel is only pulled down, at a rate of 20 times deltaTime.
        dragPanel.rectTransform.anchoredPosition = new Vector2(dragPanel.rectTransform.anchoredPosition.x, 
            Mathf.Lerp(dragPanel.rectTransform.anchoredPosition.y, Mathf.Min(dragPanel.rectTransform.anchoredPosition.y, panelMinY), Time.deltaTime * 20)
            );

    }
}
