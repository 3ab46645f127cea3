/*
 * Drives levels of the shared booted game. Each test loads a level with Game.Level, feeds draw
 * commands through Program.Command, advances time with Engine.Run or Engine.Frame, and then
 * inspects the objects in the scene. State carries over between tests, so each one sets what it
 * relies on, such as VIP off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The levels' mechanics, played in the shared booted game.
[Collection("engine")]
public class LevelTests
{
    /// <summary>
    /// Single asserts that exactly one drawn line exists.
    /// </summary>
    static LineRenderer Line() => Object.FindObjectsOfType<LineRenderer>().Single(l => l.name == "Line(Clone)");

    static void AssertBallsOnTheActiveGeometry()
    {
        // After an obstacle switches the geometry, each ball must lie within 0.1 of its node in
        // the active geometry.
        Assert.All(Ball.allBalls, b => Assert.True(Vector2.Distance(b.transform.position, LevelManager.activeGeometry.nodes[b.nodeIndex].position) < 0.1f));
    }

    [Fact]
    public void Obstacles_WaterOpensTheDoorSinksTheCorkTurnsThePlankPushesTheBlock_AndTheBallsReroute()
    {
        PlayerData.SetPlayerVIP(false);
        Game.Level(1);
        Program.Command(Play.WinLoop);
        Engine.Run(4);
        var button = Object.FindObjectsOfType<MoverButton>().Single();
        Assert.True(button.isOn);
        Assert.InRange(button.doors[0].transform.eulerAngles.z, 85, 95);
        Assert.True(Object.FindObjectsOfType<MoverCork>().Single().hasSunk);
        // Opening the door switches to combination 1, whose geometry becomes the active one.
        Assert.Equal(1, LevelManager.activeCombinationIndex);
        Assert.Same(LevelManager.instance.combinations[1].geometry, LevelManager.activeGeometry);
        AssertBallsOnTheActiveGeometry();

        Game.Level(2);
        Program.Command(Play.WinLoop);
        Engine.Run(4);
        var plank = Object.FindObjectsOfType<MoverLeftRight>().Single();
        Assert.Equal(1, plank.pos);
        Assert.Equal(Obstacle.State.IsRight, plank.state);
        Assert.Equal(1, LevelManager.activeCombinationIndex);
        AssertBallsOnTheActiveGeometry();

        Game.Level(3);
        Program.Command(Play.WinLoop);
        Engine.Run(4);
        var block = Object.FindObjectsOfType<MoverLeftRight>().Single();
        Assert.Equal(Obstacle.State.IsRight, block.state);
        Assert.Equal(0.7f, block.transform.position.x, 2);
        Assert.Equal(1, LevelManager.activeCombinationIndex);
        AssertBallsOnTheActiveGeometry();
    }

    [Fact]
    public void Effects_SplashesConfettiLiquidMaterialTutorialFadeAndCurrencyLayout()
    {
        PlayerData.SetPlayerVIP(false);
        Game.Level(0);
        var fx = Object.FindObjectsOfType<LiquidFX>().Single();
        Assert.Equal(6, fx.camera_1.orthographicSize);
        Assert.Equal(6, fx.camera_2.orthographicSize);
        Assert.Equal(MasterFlow.waterColorsMasterList[PlayerData.GetWaterColor()], fx.waterMaterial.GetColor("_LiquidColor"));
        Assert.Equal(MasterFlow.levelColorR, fx.waterMaterial.GetColor("_LevelColorR"));
        Assert.Equal(0.8f, fx.waterMaterial.GetFloat("_Density"));

        var tutorial = Object.FindObjectsOfType<TutorialLine>().Single();
        // An alpha of 0.25 on the pencil must reach the tutorial line's material after one frame.
        tutorial.pencil.color = new Color(1, 1, 1, 0.25f);
        Engine.Frame();
        Assert.Equal(0.25f, tutorial.GetComponent<LineRenderer>().material.color.a, 3);

        Program.Command(Play.WinLoop);
        // The counts are sampled for at most 40 steps of 0.1 seconds while scene 3 stays loaded,
        // keeping the maximum of each. A null particle list counts as 0.
        int particles = 0, confetti = 0;
        for (int i = 0; i < 40 && Game.Scene == 3; i++)
        {
            Engine.Run(0.1f);
            particles = System.Math.Max(particles, SubParticle.allParticles?.Count ?? 0);
            confetti = System.Math.Max(confetti, Object.FindObjectsOfType<SFXConfettiLevel>().Length);
        }
        Assert.True(particles > 0);
        Assert.True(confetti > 0);

        var coins = MasterFlow.instance.coinsLabel;
        // The coin label sits 6 units left per character, so "20" gives x -12, and its first child
        // sits at a positive x.
        Assert.Equal(-coins.text.Length * 6, coins.rectTransform.anchoredPosition.x, 3);
        Assert.True(coins.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x > 0);
    }

    [Fact]
    public void ProgressBar_ShowsTheStagesOfTheGroup_DoneUpToThisOne()
    {
        var bar = MasterFlow.instance.progressBar;
        Game.Level(1);
        // Stage two of two shows two images, both completed. Stage one shows completed then
        // uncompleted. Level 2's lone stage shows no images.
        Assert.Equal(new[] { true, true, false, false, false }, bar.levelsImgs.Select(i => i.enabled));
        Assert.Equal(new[] { bar.completed, bar.completed }, bar.levelsImgs.Take(2).Select(i => i.sprite));
        Game.Level(0);
        Assert.Equal(new[] { bar.completed, bar.uncompleted }, bar.levelsImgs.Take(2).Select(i => i.sprite));
        Game.Level(2);
        Assert.DoesNotContain(bar.levelsImgs, i => i.enabled);
    }

    [Fact]
    public void Store_ScrollingMovesTheBackgroundAndShowsTheTopGradient()
    {
        Game.Menu(MasterFlow.MenuScene.Store);
        var store = Object.FindObjectsOfType<Store>().Single();
        Assert.True(store.topGradient.color.a < 0.1f);
        store.ScrollToBottom();
        Engine.Run(1);
        Assert.True(store.content.anchoredPosition.y > 20);
        Assert.True(store.topGradient.color.a > 0.5f);
        // The background scrolls with the content: its uv y is -0.00166 times the content's y.
        Assert.Equal(-0.00166f * store.content.anchoredPosition.y, store.background.uvRect.y, 3);
    }

    [Fact]
    public void Drawing_ALoopWithNoNodeSpawnsNothing_AndALineOutsideTheZoneIsClampedToIt()
    {
        Game.Level(0);
        // This 0.04 by 0.03 triangle encloses no node, so no ball spawns and the line is gone
        // within 0.1 seconds.
        Program.Command("draw 0.05,1.0 0.09,1.0 0.09,1.03");
        Engine.Run(0.1f);
        Assert.Null(Ball.allBalls);
        Assert.DoesNotContain(Object.FindObjectsOfType<LineRenderer>(), l => l.name == "Line(Clone)");

        // Points out at x -3 and y 4 are clamped into x ±1.4 and y 0.5 to 3.5. The check runs
        // before time advances, while the line still exists.
        Program.Command("draw -3,1 -2,1 -2,2.5 -3,4");
        Assert.All(Line().positions, p => { Assert.InRange(p.x, -1.4f, 1.4f); Assert.InRange(p.y, 0.5f, 3.5f); });
        Engine.Run(0.1f);
        Assert.Null(Ball.allBalls);

        Game.Level(2);
        var zone = Object.FindObjectsOfType<InputZone>().Single();
        Program.Command("draw 0,1 2.5,1 2.5,4 0,2");
        // In level 2, each point is inside the zone or is one of its extra vertices, and the
        // clamped line passes the corner (1.4, 2.5).
        Assert.All(Line().positions, p => Assert.True(zone.Contains(p) || zone.verticesPlus.points.Contains((Vector2)p)));
        Assert.Contains(Line().positions, p => (Vector2)p == new Vector2(1.4f, 2.5f));
    }
}
