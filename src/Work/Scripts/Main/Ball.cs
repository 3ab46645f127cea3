/*
 * Moves each water drop along a path of level-geometry nodes and tracks the whole set of drops
 * through static lists. Each ball adds itself to allBalls in Awake, and the first Start runs
 * PositionAllBalls. PositionAllBalls computes every ball's node path, records occupied nodes and
 * builds the animation curves through SetAnimation. It then passes the balls to WaterCurve and
 * schedules water sound timings. Per frame, a ball's timer advances it along curves keyed by the
 * fraction of path distance covered. The static queries count how many balls have reached their
 * key node or the end of their path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Ball : MonoBehaviour 
{
    public Sprite subParticleSprite;

    [HideInInspector]
    public int nodeIndex;
    public bool falling;

    /// <summary>
    /// Holds the final node of each ball that does not sink. It is cleared and refilled on every
    /// PositionAllBalls call.
    /// </summary>
    public static List<int> occupiedNodes;
    public static List<Ball> allBalls;
    bool isBottom;
    /// <summary>
    /// Once set, later Start calls skip PositionAllBalls, so only one automatic positioning pass
    /// runs.
    /// </summary>
    public static bool managed;

    public float bottomPoint;
    public bool sinks;
    public List<int> indexList; 

    public List<Vector2> positions;

    public AnimationCurve posX;
    public AnimationCurve posY;

    /// <summary>
    /// Pairs of path fraction (0 to 1) and node index, in path order, ending with a (1, -1000)
    /// entry; GetCurrentIndex searches it.
    /// </summary>
    public List<KeyValuePair<float,int>> indexCurve;

    public float distanceTotal;
    public static float speed = 5f;

    float timer;

    float wiggleSign = 1f;
    float wiggleRandomizer;

    Vector2 posBuffer;
    Vector2 dirBuffer = Vector2.zero;

    public int keyIndex = -1;

    void Awake()
    {
        if(allBalls == null)
            allBalls = new List<Ball>();

        allBalls.Add(this);

        wiggleRandomizer = Random.Range(0f,2f) * Mathf.PI;
        wiggleSign = Random.Range(0,2) == 0 ? -1f : 1f;

        posBuffer = transform.position;

        falling = true;
    }

    void Start()
    {
        if(occupiedNodes == null)
            occupiedNodes = new List<int>();

        if(!managed)
        {
            managed = true;
            PositionAllBalls();
        }
    }

    public static void PositionAllBalls()
    {
        if(allBalls == null)
            return;

        if(allBalls.Count == 0)
            return;

        occupiedNodes.Clear();

        int geometryNodesCount = LevelManager.activeGeometry.nodes.Count;

        if(allBalls != null && allBalls.Count > 0)
        {
            // Balls are processed from lowest to highest y, so lower balls claim their nodes
            // first.
            allBalls = allBalls.OrderBy(x => x.transform.position.y).ToList();

            foreach(Ball b in allBalls)
            {
                
                int index = b.nodeIndex;
                bool sinks = b.sinks;

                // A ball that is already moving is re-pathed from the node it is heading to now;
                // one past its end (-1) or heading to node 0 keeps its old path.
                if(b.timer > 0f)
                {
                    int keyIndex = b.GetCurrentIndex();
                    
                    if(keyIndex <= 0)
                        continue;
                        
                    index = LevelManager.TranslateIndexToActiveGeometry(keyIndex);
                }

                // The call may move index, and it reports through sinks whether the path ends
                // without settling.
                List<int> indexList = LevelGeometry.GetPathToKeyNode(ref index, geometryNodesCount, out sinks).ToList();

                var groups = LevelManager.activeGeometry.finalNodesGroups.Where(x => x.indexes.Contains(index)).ToList();

                // A ball whose key node lies in no final node group is handled as sinking: it gets
                // the path to that node and is left out of occupiedNodes.
                if(groups.Count == 0)
                {
                    Debug.Log("no group found - why?");

                    b.sinks = true;
                    b.indexList = indexList;

                    b.keyIndex = indexList.Last();

                    b.nodeIndex = b.indexList.Last();

                    b.positions = b.indexList.Select(x => LevelManager.activeGeometry.nodes[x]).Select(x => x.position).ToList();
                    b.timer = 0f;
                    b.SetAnimation();

                    continue;
                }

                var group = groups[0];
                int currkey = indexList.Last();

                // A moving ball whose previous key node lies in the same group, and which does not
                // sink, stops spawning turn splashes.
                if(b.timer > 0 && b.keyIndex > 0)
                {
                    int pastKeyIndex = LevelManager.TranslateIndexToActiveGeometry(b.keyIndex);

                    if(group.indexes.Contains(pastKeyIndex) && !sinks)
                        b.falling = false;
                }

            

                // A settling ball continues into the group's volume, and then tries to path onward
                // from there. If that onward path sinks, the ball counts as sinking and falling
                // again.
                if(!sinks)
                {
                    indexList = indexList.Concat(LevelGeometry.GetPathVolume(ref index, geometryNodesCount)).ToList();

                    LevelGeometry.GetPathToKeyNode(ref index, geometryNodesCount, out sinks);

                    if(sinks)
                    {
                        b.falling = true;
                    }
                }
                
                b.sinks = sinks;
                b.indexList = indexList;
                b.nodeIndex = b.indexList.Last();

                b.keyIndex = currkey;

                b.positions = b.indexList.Select(x => LevelManager.activeGeometry.nodes[x]).Select(x => x.position).ToList();
                b.timer = 0f;

                if(!sinks)
                    occupiedNodes.Add(b.nodeIndex);
                else
                    occupiedNodes.Remove(b.nodeIndex);

                b.SetAnimation();
            }

            WaterCurve.SetWater(allBalls);

            // The first time is when the earliest ball reaches its key node (fraction times length
            // over speed); the second is when the longest path ends. For example, length 10 at
            // speed 5 gives 2 seconds; both times are shifted 0.1 s earlier.
            MasterFlow.SetWaterSFXTimmings(
                Time.time + 
                ( (allBalls
                    .Select(x => (x.bottomPoint * x.distanceTotal))
                    .OrderBy(x => x)).ToList()[0] )
                    / speed - 0.1f,
                 Time.time +
                ( (allBalls
                    .Select(x => (x.distanceTotal))
                    .OrderByDescending(x => x)).ToList()[0] )
                    / speed - 0.1f);
        }
    }

    public static float GetReachedEndRatio()
    {
        if(allBalls == null)
            return 0f;

        // Counts only balls that have passed their key node and also reached the end of their
        // path, as a share of all balls.
        return GetReachedEndPathCount() * 1f / (allBalls.Count * 1f);
    }

    public static int GetReachedEndPathCount()
    {
        if(allBalls == null)
            return 0;

        return  allBalls
            .Where(x => x.HasReachedBottomPoint())
            .Select(x => x.RelativeTimer())
            .Where(k => k>= 1f)
            .ToList().Count;
    }

    /// <summary>
    /// Is zero when no ball has reached its key node. Otherwise it is the share still short of it,
    /// scaled by total count over 1200. For example, 600 balls with 150 arrived gives 0.75 × 0.5 =
    /// 0.375.
    /// </summary>
    public static float WaterViolence()
    {
        float activeBallsCount = GetIndexesReachedBottom().Count;
        float allBallsCount = allBalls == null ? 0 : allBalls.Count;
        float activeBallsRatio = allBallsCount == 0 ? 0 : activeBallsCount == 0 ? 0 : 1f - (activeBallsCount*1f / (allBallsCount*1f));

        return activeBallsRatio * (allBallsCount * 1f / 1200f);
    }

    public static List<int> GetIndexesReachedBottom()
    {
        if(allBalls == null)
            return new List<int>();

        return  allBalls
            .Where(x => x.HasReachedBottomPoint())
            .Select(x => x.GetCurrentIndex())
            .Where(k => k >= 0)
            .ToList();
    }

    public bool HasReachedBottomPoint()
    {
        // With bottomPoint at -1 (no key node on the path), any non-negative progress already
        // counts as reached.
        float percentual = ((timer * speed) / distanceTotal);

        return percentual > bottomPoint;
    }

    public void CreateSubparticle(Vector2 dir)
    {
        SubParticle.SpawnParticle(transform.position, dir, transform.localScale.x, subParticleSprite, gameObject.layer);
    }

    void Update()
    {
        timer += Time.deltaTime;

        transform.position = GetPath();

        bool hasReached = HasReachedBottomPoint();

        // Two upward splashes are spawned on the first frame the key node is passed, and only for
        // non-sinking balls.
        if(hasReached && !isBottom && !sinks)
        {    
            CreateSubparticle(Vector2.up);
            CreateSubparticle(Vector2.up);
        }

        isBottom = hasReached;
    }

    public void SetAnimation()
    {
        // -1 remains when the path has one point, zero length, or never visits keyIndex. If
        // keyIndex appears more than once, the last visit wins.
        bottomPoint = -1f;

        if(positions.Count == 0)
            return;

        posX = new AnimationCurve();
        posY = new AnimationCurve();

        indexCurve = new List<KeyValuePair<float, int>>();

        distanceTotal = 0f;

        // Path keys are cumulative distance over total length. For example, points (0,0), (3,0),
        // (3,4) give keys 0, 3/7 and 1.
        for(int i=1;i<positions.Count;i++)
        {
            distanceTotal += Vector2.Distance(positions[i], positions[i-1]);
        }

        float buffDist = 0f;

        posX.AddKey(0, positions[0].x);
        posY.AddKey(0, positions[0].y);

        indexCurve.Add(new KeyValuePair<float, int>(0f, indexList[0]));

        // A one-point path returns here, so its indexCurve has no trailing -1000 entry.
        if(positions.Count == 1)
            return;

        if(distanceTotal <= 0)
        {
            bottomPoint = -1f;
        }
        else
        {
            for(int i=1;i<positions.Count;i++)
            {
                buffDist += Vector2.Distance(positions[i], positions[i-1]);

                float target = buffDist/distanceTotal;

                posX.AddKey( target , positions[i].x);
                posY.AddKey( target , positions[i].y);

                indexCurve.Add( new KeyValuePair<float, int>(buffDist/distanceTotal, indexList[i]) );

                if(indexList[i] == keyIndex)
                    bottomPoint = buffDist/distanceTotal;
            }
        }
        // This end entry is never returned for a path with length, because GetCurrentIndex caps
        // progress below 1. A zero-length path keeps only this entry and the start entry, so a
        // moving ball on it reports -1000.
        indexCurve.Add(new KeyValuePair<float, int>(1f, -1000));
    }

    float RelativeTimer()
    {
        return (timer * speed) / distanceTotal;
    }

    public Vector2 GetPathSimplified(float time, float delay)
    {
        // Samples the path at an arbitrary time minus delay, clamped to the start and leaving the
        // ball's state untouched.
        float relTimer = distanceTotal <= 0 ? 0 : (Mathf.Max(0f, time - delay) * speed) / distanceTotal;

        Vector2 toReturn =   new Vector2(
            posX.Evaluate(relTimer), 
            posY.Evaluate(relTimer));

        return toReturn;
    }

    Vector2 GetPath()
    {
        float relTimer = RelativeTimer();

        // The scale wobble is 0.05 while moving and fades to zero over the 10 seconds after the
        // path ends (time past end × 0.1).
        transform.localScale = (Vector2.one * .4f) + new Vector2(
            Mathf.Cos(-wiggleRandomizer + Time.time * 10f * wiggleSign),
            Mathf.Sin(-wiggleRandomizer + Time.time * 10f * wiggleSign)) * 
        Mathf.Lerp(0.05f,0,Mathf.Max(0,timer - distanceTotal/speed) * 0.1f);


        Vector2 pathResult = new Vector2(
            posX.Evaluate(relTimer), 
            posY.Evaluate(relTimer));

        Vector2 dir = (pathResult - posBuffer).normalized;

        posBuffer = pathResult;

        if(dirBuffer != Vector2.zero)
        {
            float angle = Vector2.Angle(dir, dirBuffer);

            // While falling, a turn sharper than 35 degrees (50 for sinking balls) spawns a splash
            // that roughly points back along the motion.
            if(angle > (sinks ? 50 : 35) && falling)
                CreateSubparticle( ((dir)+new Vector2(Random.Range(-.5f,.5f),Random.Range(0,.5f))).normalized*-1f);
        }

        dirBuffer = dir;

        // The position wobble fades the same way, but over 4 seconds (× 0.25).
        return  pathResult + new Vector2(
            Mathf.Cos(wiggleRandomizer + Time.time * 5f * wiggleSign),
            Mathf.Sin(wiggleRandomizer + Time.time * 5f * wiggleSign)) * Mathf.Lerp(.05f,0,Mathf.Max(0,timer - distanceTotal/speed) * 0.25f);
    }

    public Vector2 GetDirection()
    {
        float relTimer = RelativeTimer();

        Vector2 sourcePos = new Vector2(
            posX.Evaluate(relTimer), 
            posY.Evaluate(relTimer));
        
        // Approximates the travel direction by sampling the curve 0.01 of the path ahead.
        Vector2 applicationPos = new Vector2(
            posX.Evaluate(relTimer + 0.01f), 
            posY.Evaluate(relTimer + 0.01f));

        return (applicationPos - sourcePos).normalized;
    }

    public int GetCurrentIndex()
    {
        if(indexCurve == null)
            return -1;
        
        if(indexCurve.Count == 0)
            return -1;

        if(indexCurve.Count == 1)
            return indexCurve[0].Value;

        // Capping at 0.99 keeps a finished ball on its last segment, so it reports the final node
        // rather than the -1000 entry.
        float relTimer = Mathf.Min(0.99f,RelativeTimer());

        for(int i=0;i<indexCurve.Count-1;i++)
        {
            if(relTimer >= indexCurve[i].Key)
            {
                // Returns the node at the end of the current segment, that is, the node the ball
                // is heading to.
                if(relTimer < indexCurve[i+1].Key)
                    return indexCurve[i+1].Value;
            }
        }

        return -1;
    }

    public static bool IsNodeOccupied(int node)
    {
        if(occupiedNodes == null)
            return false;

        return occupiedNodes.Contains(node);
    }
}
