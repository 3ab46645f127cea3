/*
 * Builds a manifest of two worlds, each with groups of one and three levels, eight levels in all.
 * The tests check how the levels are linked and how a rebake numbers them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelManifestTests
{
    static LevelManifest Manifest()
    {
        var manifest = ScriptableObject.CreateInstance<LevelManifest>();
        for (int w = 0; w < 2; w++)
            manifest.allWorlds.Add(new LevelWorld
            {
                groups = new[] { 1, 3 }.Select(n => new LevelGroup { levels = Enumerable.Range(0, n).Select(_ => new Level()).ToList() }).ToList()
            });
        return manifest;
    }

    [Fact]
    public void LinksLevelsWithinTheirGroups()
    {
        // Index 0 is a lone group and indexes 1 to 3 form a group of three; the pattern repeats at
        // 4 to 7. The previous link is -1 at a group's start and the next link -1 at its end, and
        // groups are counted 0 to 3 across both worlds.
        List<LevelLinked> levels = Manifest().GetLevelsLinked();

        Assert.Equal(8, levels.Count);
        Assert.Equal(new[] { 0, 0, 1, 2, 0, 0, 1, 2 }, levels.Select(l => l.manifest_stageInGroup));
        Assert.Equal(new[] { 1, 3, 3, 3, 1, 3, 3, 3 }, levels.Select(l => l.manifest_totalStageCountInGroup));
        Assert.Equal(new[] { 0, 1, 1, 1, 4, 5, 5, 5 }, levels.Select(l => l.linked_firstLevelInGroupIndex));
        Assert.Equal(new[] { -1, -1, 1, 2, -1, -1, 5, 6 }, levels.Select(l => l.linked_previousLevelInGroupIndex));
        Assert.Equal(new[] { -1, 2, 3, -1, -1, 6, 7 }, levels.Take(7).Select(l => l.linked_nextLevelInGroupIndex));
        Assert.Equal(new[] { 0, 1, 1, 1, 2, 3, 3, 3 }, levels.Select(l => l.manifest_independentGroupIndex));
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1 }, levels.Select(l => l.manifest_WorldIndex));
    }

    [Fact]
    public void RebakeNumbersLevelsFromMinIndexInManifestOrder()
    {
        var manifest = Manifest();
        // With minIndex 3, the rebake numbers the eight levels 3 to 10 in manifest order and
        // clears its flag.
        manifest.minIndex = 3;
        manifest.rebakeManifest = true;

        Scenes.Validate(manifest);

        Assert.Equal(Enumerable.Range(3, 8), manifest.GetLevelsLinked().Select(l => l.scene_BuildIndex));
        Assert.False(manifest.rebakeManifest);
    }
}
