/*
 * Stores world themes and a nested world, group and level list as an editor asset, and turns them
 * into runtime data. GetSkins converts the themes into Skin records in map order. GetLevelsLinked
 * flattens every level into one list of LevelLinked entries. It then links each entry to its
 * neighbours and to the first entry of its group, and counts the stages in that group. Ticking
 * rebakeManifest in the inspector renumbers every level's build index, starting from minIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "New Level Manifest", menuName = "_Custom/Level Manifests", order = 1)]
public class LevelManifest : ScriptableObject
{
    [Header("BAKE SETTINGS FOR BUILD SETTINGS")]
    public int minIndex;
    /// <summary>
    /// Works as a one-shot switch: OnValidate clears it after renumbering, so a rebake happens only
    /// when it is ticked again.
    /// </summary>
    public bool rebakeManifest;

    [Header("LEVEL MANIFEST")]
    public List<WorldTheme> worldThemes;

    /// <summary>
    /// List of distribution groups
    /// </summary>
    public List<LevelWorld> allWorlds;

    void OnValidate()
    {
        if (!rebakeManifest)
            return;

        int buildIndex = minIndex;
        // Numbers levels in nesting order across all worlds and groups; for example, minIndex 2
        // with three levels gives build indices 2, 3 and 4.
        foreach (LevelWorld world in allWorlds)
            foreach (LevelGroup group in world.groups)
                foreach (Level level in group.levels)
                    level.buildIndex = buildIndex++;

        rebakeManifest = false;
    }

    public List<Skin> GetSkins()
    {
        List<Skin> allSkins = new List<Skin>();
        // Sorted copy by mapOrder; themes with equal mapOrder keep their list order.
        List<WorldTheme> themes = worldThemes.OrderBy(x => x.mapOrder).ToList();
        foreach (var item in themes)
        {
            allSkins.Add(new Skin
            {
                title = item.worldName,
                banner = item.worldBannerSprite,
                colors = new List<Color> { item.worldColor, item.colorA, item.colorB, item.colorC },
                textures = new List<Texture2D> { item.textureA, item.textureB, item.textureC }
            });
        }
        return allSkins;
    }

    public List<LevelLinked> GetLevelsLinked()
    {
        List<LevelLinked> linkedLevels = new List<LevelLinked>();

        // Counts groups across all worlds, so each group's number is unique: with two groups in
        // world 0, world 1's first group gets 2. It also advances for a group that has no levels.
        int independentGroupIndex = 0;
        for (int i = 0; i < allWorlds.Count; i++)
        {
            for (int j = 0; j < allWorlds[i].groups.Count; j++)
            {
                for (int k = 0; k < allWorlds[i].groups[j].levels.Count; k++)
                {
                    linkedLevels.Add(new LevelLinked
                    {
                        scene_sceneName = allWorlds[i].groups[j].levels[k].sceneName,
                        scene_BuildIndex = allWorlds[i].groups[j].levels[k].buildIndex,
                        manifest_WorldIndex = i,
                        manifest_groupIndex = j,
                        manifest_independentGroupIndex = independentGroupIndex,
                        manifest_totalGroupCountInWorld = allWorlds[i].groups.Count
                    });
                }
                independentGroupIndex += 1;
            }
        }

        // Must run front to back, because the stage count below reads the previous-entry links
        // already set for earlier entries.
        for (int i = 0; i < linkedLevels.Count; i++)
        {
            linkedLevels[i].linked_myIndex = i;

            //-1 signals to find "father" at locked "grandfather" level
            if (i > 0)
            {
                if (linkedLevels[i].manifest_independentGroupIndex == linkedLevels[i - 1].manifest_independentGroupIndex)
                {
                    linkedLevels[i].linked_previousLevelInGroupIndex = (i - 1);
                    int step = 1;
                    // Walks back until it reaches an entry with no previous link, which is the
                    // group's first. For a group at flat indices 5, 6 and 7, entry 7 stops at step
                    // 2, so its stage is 2; stages count from 0.
                    while (linkedLevels[i - step].linked_previousLevelInGroupIndex >= 0 && step <= i)
                        step += 1;
                    linkedLevels[i].manifest_stageInGroup = step;
                }
                else
                {
                    linkedLevels[i].linked_previousLevelInGroupIndex = -1;
                    linkedLevels[i].manifest_stageInGroup = 0;
                }
            }
            else
            {
                linkedLevels[i].linked_previousLevelInGroupIndex = -1;
                linkedLevels[i].manifest_stageInGroup = 0;
            }

            //-1 signals to find "child" at next "grandfather" level
            if (i < linkedLevels.Count - 1)
            {
                if (linkedLevels[i].manifest_independentGroupIndex == linkedLevels[i + 1].manifest_independentGroupIndex)
                {
                    linkedLevels[i].linked_nextLevelInGroupIndex = (i + 1);
                }
                else
                {
                    linkedLevels[i].linked_nextLevelInGroupIndex = -1;
                }
            }
        }

        // Needs the stages set by the pass above; each entry rescans the whole list to find the
        // other members of its group.
        for (int i = 0; i < linkedLevels.Count; i++)
        {
            var allLevelsFromSameGroup = linkedLevels.Where(x => x.manifest_independentGroupIndex == linkedLevels[i].manifest_independentGroupIndex).ToList();
            linkedLevels[i].manifest_totalStageCountInGroup = allLevelsFromSameGroup.Count;
            // Each group with levels has exactly one stage-0 entry, its first, so the [0] lookup
            // finds it.
            linkedLevels[i].linked_firstLevelInGroupIndex = allLevelsFromSameGroup.Where(x => x.manifest_stageInGroup == 0).ToList()[0].linked_myIndex;
        }

        return linkedLevels;
    }
}

[System.Serializable]
public class WorldTheme
{
    [Header("MAP MENNU COSMETICS")]
    public string worldName;
    public int mapOrder;
    public Color worldColor;
    public Sprite worldBannerSprite;

    [Header("IN-GAME COSMETICS")]
    public Color colorA;
    public Color colorB;
    public Color colorC;
    public Texture2D textureA;
    public Texture2D textureB;
    public Texture2D textureC;
}

[System.Serializable]
public class LevelWorld
{
    [Header("GENERAL INFO")]
    public string note = "<insert distribution description here>";
    public string codeName;

    [Header("PRICES")]
    public int price_videoCount;
    public int price_coins;

    public int totalLevelCount;
    public List<LevelGroup> groups;
}

[System.Serializable]
public class LevelGroup
{
    public List<Level> levels;
}

[System.Serializable]
public class Level
{
    public string sceneName;
    public int buildIndex;
}

/// <summary>
/// One flat-list entry; a previous link of -1 marks a group's first entry, and a next link of -1
/// marks the last entry of a group that is followed by another.
/// </summary>
public class LevelLinked
{
    public string scene_sceneName;
    public int scene_BuildIndex;

    public int manifest_WorldIndex;
    public int manifest_groupIndex;
    public int manifest_independentGroupIndex;
    public int manifest_stageInGroup;
    public int manifest_totalStageCountInGroup;
    public int manifest_totalGroupCountInWorld;

    public int linked_myIndex;
    public int linked_previousLevelInGroupIndex;
    public int linked_nextLevelInGroupIndex;
    public int linked_firstLevelInGroupIndex;
}

/// <summary>
/// Cosmetic set built by GetSkins; its colors start with the world color, followed by colors A to
/// C.
/// </summary>
public class Skin
{
    public string title;
    public Sprite banner;

    public List<Color> colors;
    public List<Texture2D> textures;
}
