// The host's level scenes. Every level shares a container (the box on its floor, the avatar on a shelf of
// its right wall), the camera with LiquidFX, InputManager with its prefabs, an input zone above the
// container, the minimum line and LevelManager; each level adds its obstacle and bakes a geometry for each
// obstacle combination, as the editor does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Set by every NewLevel call and read right after it by that level's own methods to list the
    /// colliders for each geometry. A later NewLevel replaces the list, so a level must make all
    /// its Geometry calls before another level is built.
    /// </summary>
    static List<Collider2D> walls;

    /// <summary>
    /// Serves both for points and for two-value pairs, such as the game area's x and y ranges in
    /// Geometry.
    /// </summary>
    static Vector2 P(float x, float y) => new Vector2(x, y);

    /// <summary>
    /// Places a box collider of the given size at local (x, y) under parent, or at world (x, y)
    /// when parent is null. Its SpriteRenderer gets no sprite here. The collider is returned so
    /// callers can add it to geometry collider lists or parent other objects to it.
    /// </summary>
    static BoxCollider2D Wall(string name, Transform parent, float x, float y, float width, float height)
    {
        var wall = Obj(name, parent, x, y).AddComponent<BoxCollider2D>();
        wall.size = new Vector2(width, height);
        wall.gameObject.AddComponent<SpriteRenderer>();
        return wall;
    }

    /// <summary>
    /// Builds the parts all levels share. It returns the LevelManager with its two floaters set but
    /// with no obstacles and no combinations, so the caller adds its obstacles and must then call
    /// Combine. The zone vertices are world points listed in order around the polygon.
    /// </summary>
    static LevelManager NewLevel(string tip, params Vector2[] zone)
    {
        var camera = MainCamera(6);
        var fx = camera.gameObject.AddComponent<LiquidFX>();
        fx.camera_0 = camera;
        fx.camera_1 = Obj("LiquidCamera", camera.transform).AddComponent<Camera>();
        fx.camera_2 = Obj("OverlayCamera", camera.transform).AddComponent<Camera>();
        fx.waterMaterial = new Material { name = "Water" };
        fx._9_16_orthosize = 6; fx._9_19_5_orthosize = 7;
        fx.density = 0.8f; fx.transparency = 0.3f;

        var level = Obj("Level").transform;
        // From the centres and sizes: the floor spans x -3.4..3.4 and y -4.5..-4.0. The left wall
        // spans y -4.4..0 and the right wall y -4.4..-0.6, so the right one stands 0.6 lower. The
        // shelf spans x 0.8..1.5 and y -2.9..-2.7, and the avatar at y -2.6 sits just above it.
        walls = new List<Collider2D>
        {
            Wall("Floor", level, 0, -4.25f, 6.8f, 0.5f),
            Wall("LeftWall", level, -1.6f, -2.2f, 0.2f, 4.4f),
            Wall("RightWall", level, 1.6f, -2.5f, 0.2f, 3.8f),
            Wall("Shelf", level, 1.15f, -2.8f, 0.7f, 0.2f)
        };

        var manager = Obj("LevelManager").AddComponent<LevelManager>();
        // With no parent, y -3.6 is the line's world height.
        manager.minimumLine = Obj("MinimumLine", null, 0, -3.6f).transform;
        manager.minimumLine.gameObject.AddComponent<SpriteRenderer>();

        var box = Obj("Box", null, -1f, -3.5f);
        var goal = box.AddComponent<Floater>();
        goal.type = Floater.Type.Goal;
        box.AddComponent<Animator>().AddClip("explode", "explode", 0.3f, "StarParticlesExplode", "exploded");
        goal.spriteRenderer = Obj("Sprite", Obj("Pivot", box.transform).transform).AddComponent<SpriteRenderer>();
        // Blank fills the confetti's empty art and sound fields before its numeric fields are set.
        goal.confetti = Blank(Obj("Confetti", box.transform).AddComponent<SFXConfettiLevelBox>());
        goal.confetti.height = 2; goal.confetti.minScale = 0.1f; goal.confetti.maxScale = 0.3f;
        var avatar = Obj("Avatar", null, 1.2f, -2.6f).AddComponent<Floater>();
        avatar.type = Floater.Type.Avatar;
        // The goal box is at index 0 and the avatar at index 1.
        manager.floaters = new List<Floater> { goal, avatar };

        var input = Obj("InputManager").AddComponent<InputManager>();
        input.playerTip = tip;
        input.lineMaterial = new Material { name = "Line" };
        input.linePrefab = Engine.MakeAsset(new GameObject("Line", typeof(LineRenderer)));
        input.triggerPrefab = Engine.MakeAsset(new GameObject("Trigger", typeof(PolygonCollider2D)));
        // Blank runs on the ball's component before MakeAsset, so the prefab already holds the
        // filled art fields.
        var ball = new GameObject("Ball", typeof(SpriteRenderer));
        Blank(ball.AddComponent<Ball>());
        input.ballPrefab = Engine.MakeAsset(ball);

        var area = Obj("InputZone");
        input.zone = area.AddComponent<InputZone>();
        input.zone.lineRenderer = area.AddComponent<LineRenderer>();
        // The line repeats the first vertex at the end to close the outline: the triangle's three
        // points give four positions, the last equal to the first.
        input.zone.lineRenderer.positions = zone.Concat(zone.Take(1)).Select(p => (Vector3)p).ToList();
        input.zone.verticesPlus = area.AddComponent<PolygonCollider2D>();
        // The collider gets the vertices as given, without the repeated first one.
        input.zone.verticesPlus.points = zone;
        // One child transform per vertex, named ControlPoint0 onward. The zone object sits at the
        // origin, so each local position equals its world vertex.
        input.zone.controlPoints = zone.Select((p, i) => Obj("ControlPoint" + i, area.transform, p.x, p.y).transform).ToList();
        // The bounding rectangle comes from the vertices' minima and maxima. For the triangle
        // (-1.4, 0.5), (1.4, 0.5), (0, 3.5) it is x -1.4, y 0.5, width 2.8, height 3.
        input.zone.vertices3 = new Rect(zone.Min(p => p.x), zone.Min(p => p.y), zone.Max(p => p.x) - zone.Min(p => p.x), zone.Max(p => p.y) - zone.Min(p => p.y));
        input.zone.lineMaterial = new Material { name = "Zone" };
        input.zone.lineColor = new Color(1, 1, 1, 0.5f);
        input.zone.lineWidth = 0.05f;
        input.zone.textureScale = 1;
        return manager;
    }

    // a geometry baked by the editor's "auto bake all" over these colliders
    static LevelGeometry Geometry(string name, IEnumerable<Collider2D> colliders)
    {
        var geometry = Obj(name).AddComponent<LevelGeometry>();
        // ToList copies the sequence now, so a walls.Append(...) argument is fixed at this call
        // and later changes to walls don't reach this geometry.
        geometry.levelColliders = colliders.ToList();
        geometry.gameAreaX = P(-3, 3);
        geometry.gameAreaY = P(-4, 4);
        geometry.diameter = 0.2f;
        geometry.columnDiamter = 0.25f;
        geometry.autoBakeAll = true;
        // OnValidate runs here, while the colliders stand where the caller has just put them. For
        // this reason ForestPlank and DesertSlider move their mover before each Geometry call.
        Validate(geometry);
        return geometry;
    }

    // the combinations of the level's obstacles, a geometry for each in the order generated, and their translations
    static void Combine(LevelManager manager, params LevelGeometry[] geometries)
    {
        // A level without obstacles gets one combination with an empty index list, named
        // "-default-", before the generate pass.
        if (manager.obstacles.Count == 0)
            manager.combinations = new List<LevelManager.ObstacleCombination> { new LevelManager.ObstacleCombination(new List<int>()) { name = "-default-" } };
        manager.generateCombinations = true;
        Validate(manager);
        // Geometries are matched to combinations by index, so callers pass them in the generated
        // order. If there are more geometries than combinations, the indexing fails.
        for (int i = 0; i < geometries.Length; i++) manager.combinations[i].geometry = geometries[i];
        // The second Validate runs only after every combination has its geometry, now with the
        // translation flag set.
        manager.generateGeometryTranslations = true;
        Validate(manager);
    }

    static void ForestCup()
    {
        // The input zone is a triangle from y 0.5 to 3.5, above the container.
        var manager = NewLevel("Draw a loop over the box: the water must lift it above the line.", P(-1.4f, 0.5f), P(1.4f, 0.5f), P(0, 3.5f));
        var tutorial = Obj("TutorialLine").AddComponent<TutorialLine>();
        // These are the four corners of a 1.2 by 1 rectangle, x -0.6..0.6 and y 1..2, inside the
        // triangle (at y 2 its left edge is at x -0.7). No repeated point closes this outline.
        tutorial.gameObject.AddComponent<LineRenderer>().positions = new List<Vector3> { new Vector3(-0.6f, 1), new Vector3(0.6f, 1), new Vector3(0.6f, 2), new Vector3(-0.6f, 2) };
        tutorial.pencil = Obj("Pencil", tutorial.transform).AddComponent<SpriteRenderer>();
        // With no obstacles, Combine's default combination takes this single geometry.
        Combine(manager, Geometry("Geometry", walls));
    }

    static void ForestButton()
    {
        var manager = NewLevel("Fill up to the button: it opens the door.", P(-1.4f, 0.5f), P(1.4f, 0.5f), P(0, 3.5f));
        // Its world span, y -0.6..0, fills the gap between the right wall's top at -0.6 and the
        // left wall's top at 0. The door is not added to walls, so only the first geometry
        // includes it.
        var door = Wall("Door", null, 1.6f, -0.3f, 0.2f, 0.6f);
        var button = Obj("MoverButton", null, 0.5f, -3.9f).AddComponent<MoverButton>();
        // The limit sits 0.25 above the button, at world y -3.65.
        button.waterLevelLimitAnchor = Obj("Limit", button.transform, 0, 0.25f).transform;
        button.button = Obj("Plate", button.transform).transform;
        button.buttonlocalPosA = 0; button.buttonlocalPosB = -0.1f;
        button.doors.Add(new MoverButton.Door { transform = door.transform, eulerA = 0, eulerB = 90 });
        var obstacle = Obj("DoorObstacle").AddComponent<Obstacle>();
        obstacle.button = button;
        // Only the door's obstacle is added; the cork below is not one, so the combinations come
        // from the door alone.
        manager.obstacles.Add(obstacle);

        var cork = Obj("Cork", null, -0.2f, -3.9f).AddComponent<MoverCork>();
        // The limit is at local 0.4, world y -3.5.
        cork.waterLevelLimitAnchor = Obj("Limit", cork.transform, 0, 0.4f).transform;
        cork.sprite = Obj("Sprite", cork.transform).transform;
        cork.localPosA = 0; cork.localPosB = -0.2f;
        // Append leaves walls unchanged: the closed-door geometry has five colliders and the open
        // one has the four walls.
        Combine(manager, Geometry("Geometry_DoorClosed", walls.Append(door)), Geometry("Geometry_DoorOpen", walls));
    }

    static void ForestPlank()
    {
        // A pentagon; its bounding rectangle in NewLevel matches the triangle's, x -1.4..1.4 and y
        // 0.5..3.5.
        var manager = NewLevel("The falling water turns the plank.", P(-1.4f, 0.5f), P(1.4f, 0.5f), P(1.4f, 2.5f), P(0, 3.5f), P(-1.4f, 2.5f));
        var rotator = Obj("Rotator", null, 0.2f, -1.2f).AddComponent<MoverLeftRight>();
        rotator.type = MoverLeftRight.Type.Rotator;
        rotator.goesRight = true;
        rotator.leftRotation = 30; rotator.rightRotation = -30;
        rotator.resistanceToWater = 0.5f;
        // The receptor is centred 0.3 above the pivot, 1.4 wide and 1.2 tall.
        rotator.receptor = Obj("Receptor", rotator.transform, 0, 0.3f).AddComponent<BoxCollider2D>();
        ((BoxCollider2D)rotator.receptor).size = P(1.4f, 1.2f);
        // The plank is a child of the rotator at its pivot, so rotating the rotator turns the
        // plank with it.
        var plank = Wall("Plank", rotator.transform, 0, 0, 1.2f, 0.15f);
        var obstacle = Obj("PlankObstacle").AddComponent<Obstacle>();
        obstacle.mover = rotator;
        obstacle.state = Obstacle.State.IsRight;
        manager.obstacles.Add(obstacle);

        // The turned geometry is baked first, with the rotator at rightRotation (-30 degrees),
        // though it is passed second to Combine. The scene is then left with the plank at 20
        // degrees.
        rotator.transform.rotation = Quaternion.Euler(0, 0, rotator.rightRotation);
        var turned = Geometry("Geometry_PlankRight", walls.Append(plank));
        rotator.transform.rotation = Quaternion.Euler(0, 0, 20);  // between its ends: a rotator at an end stays there
        Combine(manager, Geometry("Geometry_PlankStart", walls.Append(plank)), turned);
    }

    static void DesertSlider()
    {
        var manager = NewLevel("Push the block along its rail with the water.", P(-1.4f, 0.5f), P(1.4f, 0.5f), P(0, 3.5f));
        // The block is 0.3 tall and centred at -3.85, so it spans -4.0..-3.7 and rests on the
        // floor's top.
        var slider = Obj("Slider", null, 0.1f, -3.85f).AddComponent<MoverLeftRight>();
        slider.type = MoverLeftRight.Type.Path;
        slider.drag = 1;
        slider.resistanceToWater = 0.5f;
        var block = Wall("Block", slider.transform, 0, 0, 0.4f, 0.3f);
        slider.receptor = Obj("Receptor", slider.transform, 0, 0.2f).AddComponent<BoxCollider2D>();
        ((BoxCollider2D)slider.receptor).size = P(1.2f, 0.8f);
        // PathRight is at the origin, so its single joint's local (0.7, -3.85) is also its world
        // position, 0.6 right of the block's start.
        slider.pathsJointsRight = Obj("PathRight").transform;
        Obj("Joint", slider.pathsJointsRight, 0.7f, -3.85f).AddComponent<SpriteRenderer>();
        var obstacle = Obj("SliderObstacle").AddComponent<Obstacle>();
        obstacle.mover = slider;
        obstacle.state = Obstacle.State.IsRight;
        manager.obstacles.Add(obstacle);

        // The block is moved onto the joint for the right-hand geometry, then put back at 0.1
        // before the left-hand one, which Combine takes first.
        slider.transform.position = new Vector3(0.7f, -3.85f, 0);
        var pushed = Geometry("Geometry_BlockRight", walls.Append(block));
        slider.transform.position = new Vector3(0.1f, -3.85f, 0);
        Combine(manager, Geometry("Geometry_BlockLeft", walls.Append(block)), pushed);
    }
}
