/*
 * Exercises the editor bakes of LevelGeometry and LevelManager. Each test sets bake flags, calls
 * Scenes.Validate as the editor would, then checks the baked nodes, groups, columns, weights,
 * combinations or translations. Bake builds one four-wall layout under the given root and varies
 * only the top of the game area.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The editor's bakes, through the OnValidate calls the editor makes.
[Collection("engine")]
public class BakeTests
{
    // an inactive root, so that nothing in it gets calls from the shared game's frames
    static Transform Root()
    {
        var root = new GameObject("bake");
        root.SetActive(false);
        return root.transform;
    }

    /// <summary>
    /// Centres a box of that size at (x, y): Wall(root, 0, -0.25f, 4, 0.5f) spans x -2 to 2 and y
    /// -0.5 to 0, so the floor's top is y 0.
    /// </summary>
    static BoxCollider2D Wall(Transform root, float x, float y, float width, float height)
    {
        var go = new GameObject("wall");
        go.transform.parent = root;
        go.transform.position = new Vector3(x, y, 0);
        var wall = go.AddComponent<BoxCollider2D>();
        wall.size = new Vector2(width, height);
        return wall;
    }

    // two cups side by side on one floor
    static LevelGeometry Bake(Transform root, float top)
    {
        var geometry = new GameObject("geometry").AddComponent<LevelGeometry>();
        geometry.transform.parent = root;
        // The side walls' inner faces sit at x ±1.8, and the divider spans x -0.1 to 0.1 and y 0
        // to 1, so each cup is 1.7 wide.
        geometry.levelColliders = new List<Collider2D> { Wall(root, 0, -0.25f, 4, 0.5f), Wall(root, -1.9f, 1, 0.2f, 2), Wall(root, 1.9f, 1, 0.2f, 2), Wall(root, 0, 0.5f, 0.2f, 1) };
        // The area matches the inner faces and the floor top. Its width of 3.6 over a
        // columnDiamter of 0.25 is 14.4, hence the 15 columns asserted below.
        geometry.gameAreaX = new Vector2(-1.8f, 1.8f);
        geometry.gameAreaY = new Vector2(0, top);
        geometry.diameter = 0.2f;
        geometry.columnDiamter = 0.25f;
        geometry.autoBakeAll = true;
        Scenes.Validate(geometry);
        return geometry;
    }

    [Fact]
    public void AutoBakeAll_GivesNodesOutsideTheWalls_FinalNodesOnEachFloor_PathsDownToThem_AndColumns()
    {
        var geometry = Bake(Root(), 2);
        var nodes = geometry.nodes;

        Assert.NotEmpty(nodes);
        Assert.DoesNotContain(nodes, n => geometry.levelColliders.Any(c => c.OverlapPoint(n.position)));
        Assert.False(geometry.autoBakeAll || geometry.bakeMesh || geometry.bakeField || geometry.bakeWeight || geometry.bakeFinalNodesGroups || geometry.bakeColumns);

        // The lowest node marks the floor, and every final node must lie at exactly that height.
        float floor = nodes.Min(n => n.position.y);
        Assert.NotEmpty(geometry.finalNodes);
        Assert.All(geometry.finalNodes, i => Assert.Equal(floor, nodes[i].position.y));

        Assert.Equal(2, geometry.finalNodesGroups.Count);
        Assert.Contains(geometry.finalNodesGroups, g => g.indexes.All(i => nodes[i].position.x < 0));
        Assert.Contains(geometry.finalNodesGroups, g => g.indexes.All(i => nodes[i].position.x > 0));

        // GetPathToKeyNode takes no geometry, so activeGeometry is pointed at this bake and
        // restored in finally for the shared game.
        var before = LevelManager.activeGeometry;
        LevelManager.activeGeometry = geometry;
        try
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                int n = i;
                LevelGeometry.GetPathToKeyNode(ref n, nodes.Count, out _);
                Assert.Contains(n, geometry.finalNodes);
                // Nodes within 0.15 of the centre lie over the 0.2-wide divider and may fall
                // either way, so only nodes farther out must stay on their own side.
                if (System.Math.Abs(nodes[i].position.x) > 0.15f) Assert.Equal(nodes[i].position.x > 0, nodes[n].position.x > 0);
            }
        }
        finally { LevelManager.activeGeometry = before; }

        // Column c spans x from -1.8+0.25c to the next edge, with 0.001 slack; column 14, for
        // example, covers 1.7 to 1.95.
        Assert.Equal(15, geometry.columns.Count);
        for (int c = 0; c < geometry.columns.Count; c++)
            Assert.All(geometry.columns[c].groups.SelectMany(g => g.indexes), i => Assert.InRange(nodes[i].position.x, -1.8f + 0.25f * c, -1.8f + 0.25f * (c + 1) + 0.001f));
        // Sorted, the indexes of all column groups must equal 0..count-1, which puts each node in
        // exactly one group.
        Assert.Equal(Enumerable.Range(0, nodes.Count), geometry.columns.SelectMany(c => c.groups.SelectMany(g => g.indexes)).OrderBy(i => i));
        // Each column is looked up at its centre. The last centre, 1.825, lies outside the area,
        // so 1.79 is used instead.
        for (int c = 0; c < geometry.columns.Count; c++)
            Assert.Same(geometry.columns[c], geometry.GetColumn(System.Math.Min(-1.8f + 0.25f * c + 0.125f, 1.79f)));

        // Taking every third final node leaves gaps between the picks, so each pick should form a
        // group of its own.
        var apart = geometry.finalNodes.Where((_, k) => k % 3 == 0).ToList();
        Assert.Equal(apart.Count, geometry.GetNodeGroups(apart).Count);
    }

    [Fact]
    public void RebakingWeightsAfterNewFinalNodesGivesTheWeightsOfAFreshBake()
    {
        var root = Root();
        var rebaked = Bake(root, 2);
        var left = rebaked.finalNodes.Where(i => rebaked.nodes[i].position.x < 0).ToList();
        // Rebaking only the weights after keeping the left cup's final nodes must match a fresh
        // bake that is given those final nodes between phase one and phase two.
        rebaked.finalNodes = left;
        rebaked.bakeWeight = true;
        Scenes.Validate(rebaked);

        var fresh = Bake(root, 2);
        fresh.autoBakePhaseOne = true;
        Scenes.Validate(fresh);
        fresh.finalNodes = left;
        fresh.autoBakePhaseTwo = true;
        Scenes.Validate(fresh);
        Assert.Equal(fresh.nodes.Select(n => n.weight), rebaked.nodes.Select(n => n.weight));
    }

    [Fact]
    public void TwoObstaclesGiveFourCombinations_AndTranslationsMapEachNodeToTheNearest()
    {
        var root = Root();
        var manager = new GameObject("manager").AddComponent<LevelManager>();
        manager.transform.parent = root;
        for (int i = 0; i < 2; i++)
        {
            var obstacle = new GameObject("obstacle" + i).AddComponent<Obstacle>();
            obstacle.transform.parent = root;
            manager.obstacles.Add(obstacle);
        }
        manager.generateCombinations = true;
        Scenes.Validate(manager);

        // Two obstacles give all four subsets, with the empty one first and named -default-.
        Assert.Equal(new[] { "", "0", "1", "0,1" }, manager.combinations.Select(c => string.Join(",", c.indexList)));
        Assert.Equal("-default-", manager.combinations[0].name);
        Assert.Equal("-obstacle0-obstacle1-", manager.combinations[3].name);

        var geometries = new[] { Bake(root, 2), Bake(root, 1.5f), Bake(root, 2), Bake(root, 1) };
        for (int i = 0; i < 4; i++) manager.combinations[i].geometry = geometries[i];
        manager.generateGeometryTranslations = true;
        Scenes.Validate(manager);

        var from = geometries[1].nodes;
        var to = geometries[3].nodes;
        // translations[1] of combination 3 maps each node of geometry 1 (top 1.5) to geometry 3
        // (top 1). The check compares distances, not indexes, so any equally near node passes.
        var translation = manager.combinations[3].translations[1].indexes;
        Assert.Equal(from.Count, translation.Count);
        for (int j = 0; j < from.Count; j++)
            Assert.Equal(to.Min(n => Vector2.Distance(n.position, from[j].position)), Vector2.Distance(to[translation[j]].position, from[j].position));
        Assert.False(manager.generateCombinations || manager.generateGeometryTranslations);
    }
}
