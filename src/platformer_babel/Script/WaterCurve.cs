/*
 * Each WaterCurve covers a rectangle and stores its water height over time as an AnimationCurve
 * keyed by the fraction of a run. The first instance to wake becomes manager and holds the list
 * that every instance registers into. SetWater precomputes the level for all registered curves at
 * 0.33 s steps from ball positions. GetWaterLevel later reads that curve using a timer that
 * SetWater resets to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaterCurve : MonoBehaviour
{
    public static WaterCurve manager;
    [HideInInspector]
    public List<WaterCurve> waterCurves;

    public float minX;
    public float maxX;
    public float minY;
    public float maxY;

    public float totalTime;
    public float totalWater;
    float timer;

    public AnimationCurve waterLevel;

    public void Awake()
    {
        if (manager == null)
        {
            manager = this;
            waterCurves = new List<WaterCurve>();
        }
        manager.waterCurves.Add(this);
        waterLevel = new AnimationCurve();
        totalTime = 0;
        timer = 0;
    }

    public void Update()
    {
        timer += Time.deltaTime;
    }

    public static void SetWater(List<Ball> waterBalls)
    {
        if (manager == null || waterBalls.Count == 0) return;

        var ballMaxTime = waterBalls.OrderByDescending(x => x.distanceTotal).ToList()[0];
        // Run length is the farthest ball's distance divided by Ball.speed; 2 s gives iterations 6
        // and samples at 0, 0.33 … 1.98.
        float totalTime = ballMaxTime.distanceTotal / Ball.speed;

        if (totalTime <= 0) return;

        float period = .33f;
        int iterations = Mathf.FloorToInt(totalTime / period);

        for (int i = 0; i <= iterations; i++)
        {
            float time = i * period;

            foreach (var curve in manager.waterCurves)
            {
                if (i == 0)
                {
                    curve.timer = 0;
                    curve.totalWater = LevelManager.activeGeometry.nodes.Where(x => curve.IsWithin(x.position)).ToList().Count;
                    curve.totalTime = totalTime;
                    curve.waterLevel = new AnimationCurve();
                }

                // A height counts as a level only when at least three sampled positions share
                // exactly the same y, and only balls whose travelled fraction has reached
                // bottomPoint take part.
                var levels = waterBalls
                    .Where(u => (time * Ball.speed) / u.distanceTotal >= u.bottomPoint)
                    .Select(k => k.GetPathSimplified(time, 0))
                    .Where(x => curve.IsWithin(x))
                    .GroupBy(a => a.y)
                    .Where(group => group.Count() > 2) //Filter level heights with at least 3 balls in it
                    .Select(b => b.Key)
                    .ToList();

                if (levels.Count == 0)
                {
                    curve.SetWaterLevel(time, curve.minY, totalTime);
                }
                else
                {
                    // The highest qualifying level wins; with none, the floor minY is keyed
                    // instead.
                    float waterLevelValue = levels.OrderByDescending(x => x).ToList()[0];
                    curve.SetWaterLevel(time, waterLevelValue, totalTime);
                }
            }
        }
    }

    bool IsWithin(Vector2 pos)
    {
        return pos.x >= minX && pos.x <= maxX && pos.y >= minY && pos.y <= maxY;
    }

    public void SetWaterLevel(float time, float y, float totalTime)
    {
        if (totalTime <= 0) return;
        float t = (time) / totalTime;

        waterLevel.AddKey(t, y);
    }

    public float GetWaterLevel()
    {
        // Before any keys exist, or when run length is not positive, the level reads as the floor
        // minY; otherwise it is capped at maxY.
        if (totalTime <= 0 || waterLevel.keys.ToList().Count == 0) return minY;
        float t = timer / totalTime;
        return Mathf.Min(maxY, waterLevel.Evaluate(t));
    }
}
