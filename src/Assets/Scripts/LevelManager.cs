/*
 * Holds the per-level obstacle, floater and geometry data, exposed through static fields.
 * ChangeGeometry matches the set of switched-on obstacles to a precomputed combination, swaps in
 * its geometry and repositions balls. The translation tables map node indexes from the previous
 * combination's geometry to the new one. Two inspector flags, handled in OnValidate, rebuild the
 * combination list and those tables in the editor.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no combination has been chosen yet, which makes index translation a pass-through.
    /// </summary>
    public static int activeCombinationIndex = -1;
    public static int previousCombinationIndex = -1;

    public static LevelManager instance;
    public static LevelGeometry activeGeometry;
    public static LevelGeometry previousGeometry;

    [Header("Game Flow")]
    public static AvatarCharacter avatar;
    public Transform minimumLine;

    [Header("Bake Functions")]
    public bool generateCombinations;
    public bool generateGeometryTranslations;

    [Header("Editable Variables")]
    public List<Floater> floaters;
    public List<Obstacle> obstacles;
    public List<ObstacleCombination> combinations;

    [System.Serializable]
    public class Translation
    {
        [HideInInspector]
        public string name;
        public List<int> indexes;
    }

    [System.Serializable]
    public class ObstacleCombination
    {
        [HideInInspector]
        public string name;
        [HideInInspector]
        public List<int> indexList;

        public LevelGeometry geometry;
        public List<GameObject> gameObjects;
        /// <summary>
        /// translations[j] maps each node index of combination j's geometry to the nearest node
        /// index in this combination's geometry.
        /// </summary>
        public List<Translation> translations;

        public ObstacleCombination(List<int> indexes)
        {
            indexList = new List<int>(indexes);
        }
    }

    void Start()
    {
        instance = this;
        ChangeGeometry();

        SetAvatar();

        var wtr = minimumLine.GetComponent<SpriteRenderer>();
        wtr.sortingOrder = MasterFlow.instance.lineSortingOrder;
        wtr.color = MasterFlow.instance.waterLevelColor;

        var cnt = 0;
        foreach (var floater in floaters)
        {
            if (floater.type == Floater.Type.Goal)
            {
                // cnt counts every floater, not just goals, so a sprite depends on the floater's
                // place in the full list. With [Avatar, Goal, Goal] and two sprites, the goals get
                // sprites 1 and 0.
                floater.spriteRenderer.sprite = MasterFlow.levelBoxSprites[cnt % MasterFlow.levelBoxSprites.Count];
            }
            cnt++;
        }
    }

    public static bool MinimumHeight(float y)
    {
        // True only strictly above the minimum line.
        return y > instance.minimumLine.position.y;
    }

    public static bool MaximumHeight()
    {
        // Returns whether the avatar is dead.
        return avatar.IsDead();
    }

    void SetAvatar()
    {
        var floaters_avatar = floaters.Where(x => x.type == Floater.Type.Avatar).ToList();
        var floaters_box = floaters.Where(x => x.type != Floater.Type.Avatar).ToList();

        float floatersBoxAvgX = 0;
        foreach (var floater in floaters_box)
        {
            floatersBoxAvgX += floater.transform.position.x;
        }
        // With no box floaters this is 0/0, giving NaN. The comparison below is then false and the
        // avatar is not mirrored.
        floatersBoxAvgX /= floaters_box.Count * 1f;

        if (floaters_avatar.Count <= 0)
        {
            Debug.Log("ERROR: NO AVATAR FLOATERS IN LEVEL");
            return;
        }

        GameObject playerPrefab = Instantiate(MasterFlow.characterMasterList[PlayerData.GetSelectedCharacter()], Vector3.zero, Quaternion.identity);
        avatar = playerPrefab.transform.GetChild(0).GetComponent<AvatarCharacter>();
        avatar.floater = floaters_avatar[0];
        playerPrefab.transform.position = avatar.floater.transform.position;

        // Negating x scale mirrors the character when it stands right of the boxes' average x.
        if (playerPrefab.transform.position.x > floatersBoxAvgX)
        {
            playerPrefab.transform.localScale = new Vector3(playerPrefab.transform.localScale.x * -1f, playerPrefab.transform.localScale.y, playerPrefab.transform.localScale.z);
        }

        GameObject maximumLineObj = new GameObject();
        maximumLineObj.name = "maximumLine";
        maximumLineObj.transform.parent = playerPrefab.transform;
        // The line sits 0.5 units above the character's root and moves with it.
        maximumLineObj.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        avatar.maxiumLine = maximumLineObj.transform;

        avatar.anchor = playerPrefab.transform;
    }

    public static int TranslateIndexToActiveGeometry(int index)
    {
        // Returns the index unchanged on first use or when the geometry has not changed.
        if (previousCombinationIndex < 0 || previousCombinationIndex == activeCombinationIndex)
        {
            return index;
        }
        return instance.combinations[activeCombinationIndex].translations[previousCombinationIndex].indexes[index];
    }

    public static void ChangeGeometry()
    {
        // The previous combination must be saved before it is overwritten so translations can look
        // it up.
        previousCombinationIndex = activeCombinationIndex;
        previousGeometry = activeGeometry;

        activeCombinationIndex = GetCombinationIndex(instance.obstacles.Where(x => x.on).ToList());
        activeGeometry = instance.combinations[activeCombinationIndex].geometry;

        Ball.PositionAllBalls();
    }

    public static int GetCombinationIndex(List<Obstacle> activeObstacles)
    {
        for (var i = 0; i < instance.combinations.Count; i++)
        {
            var list = instance.combinations[i].indexList.Select(x => instance.obstacles[x]).ToList();
            // Two empty Except results mean the sets are equal. If no combination matches, index
            // 0, the empty default, is used.
            if (!list.Except(activeObstacles).Any() && !activeObstacles.Except(list).Any())
                return i;
        }
        return 0;
    }

    void OnValidate()
    {
        // Both generators are one-shot: each runs only while its flag is ticked, then clears it.
        GenerateCombinations();
        GenerateGeometryTranslations();
    }

    void GenerateCombinations()
    {
        if (!generateCombinations)
            return;

        if (obstacles == null)
            return;

        if (obstacles.Count == 0)
            return;

        combinations = new List<ObstacleCombination>();

        List<List<int>> combinationsGeneration = new List<List<int>>();

        int i;
        for (i = 0; i < obstacles.Count; i++)
        {
            combinationsGeneration.Add(new List<int>() { i });
        }

        // Sets grow one index at a time, and a new set is skipped when it lies within any listed
        // set, which drops duplicates. Three obstacles give {0},{1},{2},{0,1},{0,2},{1,2},{0,1,2}.
        for (int z = 0; z < obstacles.Count; z++)
        {
            int combinationsCount = combinationsGeneration.Count;
            for (int n = 0; n < combinationsCount; n++)
            {
                var combo = new List<int>(combinationsGeneration[n]);

                for (int y = 0; y < obstacles.Count; y++)
                {
                    if (combo.Contains(y))
                        continue;

                    var newCombo = new List<int>() { y }.Concat(combo).ToList();
                    newCombo.Sort();

                    bool repeat = false;
                    foreach (var item in combinationsGeneration)
                    {
                        if (!newCombo.Except(item).Any())
                        {
                            repeat = true;
                            break;
                        }
                    }
                    if (repeat)
                        continue;

                    combinationsGeneration.Add(newCombo);
                }
            }
        }

        // The empty set goes first, so index 0 is the no-obstacle default that GetCombinationIndex
        // falls back to.
        combinationsGeneration.Insert(0, new List<int>());

        combinations = combinationsGeneration.Select(x => new ObstacleCombination(x)).ToList();
        foreach (var item in combinations)
        {
            item.indexList.Sort();

            item.gameObjects = item.indexList.Select(x => obstacles[x].gameObject).ToList();

            var newName = "-";
            foreach (var item_sub in item.gameObjects)
            {
                newName += item_sub.name + "-";
            }
            item.name = newName;
        }
        combinations[0].name = "-default-";

        Debug.Log("OBSTACLE COMBINATIONS GENERATED: " + combinations.Count);

        generateCombinations = false;
    }

    void GenerateGeometryTranslations()
    {
        if (!generateGeometryTranslations)
            return;

        // Requires every combination's geometry to be assigned. The table order follows the
        // combinations order, which TranslateIndexToActiveGeometry relies on.
        foreach (var combination in combinations)
        {
            combination.translations = new List<Translation>();

            foreach (var combinationInside in combinations)
            {
                var indexList = new List<int>();

                foreach (var node in combinationInside.geometry.nodes)
                {
                    // Nearest node by distance; on a tie, the earlier node in the list wins
                    // because OrderBy keeps the original order.
                    var closestNode = combination.geometry.nodes.OrderBy(x => Vector2.Distance(node.position, x.position)).ToList()[0];
                    var index = combination.geometry.nodes.IndexOf(closestNode);

                    indexList.Add(index);
                }

                Translation tr = new Translation()
                {
                    indexes = indexList,
                    name = combination.name + " to " + combinationInside.name
                };
                combination.translations.Add(tr);
            }
        }

        Debug.Log("GEOMETRY TRANSLATIONS GENERATED");

        generateGeometryTranslations = false;
    }
}
