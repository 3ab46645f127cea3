/*
 * Builds a node graph for the level in the editor and answers path and area queries on it at play
 * time. Baking, set off by inspector toggles in OnValidate, lays a staggered grid of nodes over
 * the game area outside every level collider. It links each node to nearby nodes at the same or
 * lower height, picks the lowest nodes as final nodes, spreads weights upward from them, records
 * reverse links and sorts links. It then splits final nodes and vertical columns into connected
 * sets. Static queries reach the active instance through LevelManager and walk these links,
 * skipping nodes Ball reports as occupied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelGeometry : MonoBehaviour
{
    public List<Collider2D> levelColliders;

    /// <summary>
    /// Nodes are stored in ascending y; every index list here refers to positions in this list and
    /// goes stale once BakeMesh rebuilds it.
    /// </summary>
    [Header("FULL NODE LIST")] public List<Node> nodes;
    public List<int> surfaceNodes;

    #region VARIABLES
    [Header("BAKE FUNCTIONS")] public bool autoBakeAll;
    public bool autoBakePhaseOne;
    public bool bakeMesh;
    public bool bakeField;
    public Vector2 gameAreaX;
    public Vector2 gameAreaY;
    public bool autoBakePhaseTwo;
    public bool bakeWeight;
    public bool bakeFinalNodesGroups;
    public bool bakeColumns;
    /// <summary>
    /// GetColumn uses the current value, so changing it without rebaking columns makes lookups
    /// index against the old layout.
    /// </summary>
    [Range(0.1f, 0.5f)] public float columnDiamter;
    [Header("DRAW FUNCTIONS")] public bool drawGameplayArea;
    public bool drawMeshPreview;
    public bool drawMesh;
    public bool drawField;
    public bool drawSurfaces;
    public bool drawWeights;
    public bool drawIndexes;
    public bool drawColumns;
    public bool drawColumSubgroups;

    [Header("NODE GROUPS")] public List<int> finalNodes;
    public List<int> sinkNodes;
    public List<IndexGroup> finalNodesGroups;
    public List<IndexGroupColumn> columns;
    /// <summary>
    /// Grid spacing for BakeMesh; 1.66 times it is both the link radius and the height jump that
    /// splits lines in BakeField.
    /// </summary>
    [Range(0.05f, 1f)] public float diameter = 0.5f;
    #endregion

    #region PUBLIC_INTERFACE
    public static LevelGeometry GetInstance()
    {
        return LevelManager.activeGeometry;
    }
    /// <summary>
    /// Follows connections[0], which after BakeWeight is the lowest neighbour (lowest weight among
    /// equal heights). It stops on a node with weight below 1 (unreached) or in finalNodes, or
    /// after maxIterations steps. n is left on the last node and isSink tells whether that node is
    /// in sinkNodes; a start that already qualifies yields a one-element path.
    /// </summary>
    public static List<int> GetPathToKeyNode(ref int n, int maxIterations, out bool isSink)
    {
        List<int> pathFindingReturn = new List<int> { n };
        for (int k = 0; k < maxIterations; k++)
        {
            if (GetInstance().nodes[n].weight < 1 || GetInstance().finalNodes.Contains(n))
            {
                break;
            }
            n = GetInstance().nodes[n].connections[0];
            pathFindingReturn.Add(n);
        }
        isSink = (GetInstance().sinkNodes.Contains(pathFindingReturn.Last()));
        return pathFindingReturn;
    }                                                       //EVALUATES A PATH AND RETURNS IT UNTIL IT REACHES THE END OF THE LINK
    /// <summary>
    /// Backs up from n to a free node, then keeps taking the first free forward link not already in
    /// the path. It stops on a node with weight below 1, a dead end (-1) or after maxIterations
    /// steps, and sets n to the path's last node.
    /// </summary>
    public static List<int> GetPathVolume(ref int n, int maxIterations)
    {
        int startNode = UnocupiedNodeBackwards(n);
        List<int> pathFindingReturn = new List<int> { startNode };

        for (int k = 0; k < maxIterations; k++)
        {
            if (GetInstance().nodes[startNode].weight < 1)
            {
                break;
            }
            startNode = UnocupiedNodeForward(startNode, ref pathFindingReturn);
            if (startNode < 0) { break; }
            pathFindingReturn.Add(startNode);
        }
        n = pathFindingReturn[pathFindingReturn.Count - 1];
        return pathFindingReturn;
    }      //SAME

    public static List<int> GetSurface(List<int> group, List<Ball> balls)
    {
        // Keeps group members (indexes into balls) whose node has every backward-linked node held
        // by a ball of the same group, ordered by node height, lowest first; a node with no
        // backward links always passes.
        return group.Where(x => GetInstance().nodes[balls[x].nodeIndex].backwardConnections.Where(y => group.Select(k => balls[k].nodeIndex).Contains(y) == false).ToList().Count == 0).OrderBy(j => GetInstance().nodes[balls[j].nodeIndex].position.y).ToList();
    }  //EVALUATES THE POSITION OF BALLS AND RETURNS THOSE THAT COMPOSE THE GROUP SURFACE
    #endregion

    #region PRIVATE_FUNCTIONS
    /// <summary>
    /// While the node is occupied, climbs through its last backward link, the highest weight after
    /// BakeWeight's sort. It returns the first free node or one with no backward links. The
    /// nodes.Count cap ends a cycle of occupied nodes, returning wherever the climb stopped.
    /// </summary>
    private static int UnocupiedNodeBackwards(int n)
    {
        for (int k = 0; k < GetInstance().nodes.Count; k++)
        {
            if (GetInstance().nodes[n].backwardConnections.Count == 0)
            {
                return n;
            }
            else if (Ball.IsNodeOccupied(n))
            {
                n = GetInstance().nodes[n].backwardConnections[GetInstance().nodes[n].backwardConnections.Count - 1];
            }
            else
            {
                return n;
            }
        }
        return n;
    }
    /// <summary>
    /// Returns the first link, in BakeWeight's sorted order, that is free and not yet in nodeList,
    /// or -1 when there is none.
    /// </summary>
    private static int UnocupiedNodeForward(int n, ref List<int> nodeList)
    {
        for (int k = 0; k < GetInstance().nodes[n].connections.Count; k++)
        {
            if (!Ball.IsNodeOccupied(GetInstance().nodes[n].connections[k]) && !nodeList.Contains(GetInstance().nodes[n].connections[k]))
            {
                return GetInstance().nodes[n].connections[k];
            }
        }
        return -1;
    }
    /// <summary>
    /// Picks the column's group whose band (maxHeight[i-1], maxHeight[i]) strictly holds pos.y; the
    /// last match wins and group 0 is the default. With maxHeight [1, 3, 5], y 4 selects group 2,
    /// while y 0.5 or 6 falls back to group 0.
    /// </summary>
    public List<int> GetColumnSegment(Vector2 pos)
    {
        IndexGroupColumn a = GetColumn(pos.x);
        int n = 0;
        if (a == null || a.groups.Count == 0 || a.maxHeight.Count == 0) { return new List<int>(); }
        if (a.groups.Count > 1)
        {
            for (int i = 1; i < a.maxHeight.Count; i++)
            {
                if (pos.y < a.maxHeight[i] && pos.y > a.maxHeight[i - 1])
                {
                    n = i;
                }
            }
        }
        return a.groups[n].indexes;
    }
    public IndexGroupColumn GetColumn(float posX)
    {
        if (columns == null) { return null; }
        if (columns.Count <= 0) { return null; }
        // Offset from the area's left edge, clamped so points left of the area map to column 0.
        posX -= Mathf.Min(gameAreaX.x, gameAreaX.y);
        posX = Mathf.Max(posX, 0);
        int i;
        float a = Mathf.Abs(gameAreaX.x - gameAreaX.y);
        posX /= a;
        // The divide-then-multiply serves the posX < 1 test, sending points at or past the right
        // edge to the last column. With gameAreaX (-3, 3), columnDiamter 0.5 and x 0.2: offset
        // 3.2, index floor(3.2 / 0.5) = 6.
        if (posX < 1) { i = Mathf.FloorToInt(posX * a / columnDiamter); }
        else { i = columns.Count - 1; }
        if (i < 0 || i >= columns.Count) { return null; }
        return columns[i];
    }
    #endregion

    #region FUNCTIONS
    /// <summary>
    /// The toggle checks cascade in order, so autoBakeAll sets both phase flags and those expand
    /// into the five bake flags in the same call. Each Bake method acts only when its flag is set
    /// and clears it when done. The call order matters: the field needs the mesh, weights need
    /// final nodes, and grouping follows the backward links weights build.
    /// </summary>
    void OnValidate()
    {
        if (autoBakeAll) { autoBakeAll = false; autoBakePhaseOne = true; autoBakePhaseTwo = true; }
        if (autoBakePhaseOne) { autoBakePhaseOne = false; bakeMesh = true; bakeField = true; }
        if (autoBakePhaseTwo) { autoBakePhaseTwo = false; bakeWeight = true; bakeFinalNodesGroups = true; bakeColumns = true; }

        BakeMesh();
        BakeField();
        BakeWeight();
        BakefinalNodesGroups();
        BakeColumns();
    }
    private void BakeMesh()
    {
        if (bakeMesh)
        {
            float a = diameter;
            float xMin = Mathf.Min(gameAreaX.x, gameAreaX.y); float xMax = Mathf.Max(gameAreaX.x, gameAreaX.y); float xDiff = xMax - xMin;
            // Rows are 0.75 * a apart, so dividing the height by 0.75 counts rows: gameAreaY (0,
            // 3) with a = 0.5 gives 8 rows at y 0, 0.375, ... 2.625.
            float yMin = Mathf.Min(gameAreaY.x, gameAreaY.y); float yMax = Mathf.Max(gameAreaY.x, gameAreaY.y); float yDiff = (yMax - yMin) / 0.75f;
            List<Vector2> locations = new List<Vector2>();
            List<Vector2> keptTiles = new List<Vector2>();
            int xSteps = (int)(xDiff / a); int ySteps = (int)(yDiff / a);

            for (int x = 0; x < xSteps; x++)
            {
                for (int y = 0; y < ySteps; y++)
                {
                    // Odd rows shift half a spacing right; neighbours in adjacent rows then sit
                    // about 0.9 * a apart.
                    locations.Add(new Vector2(Mathf.Min(gameAreaX.x, gameAreaX.y) + x * a + (y % 2 == 0 ? 0f : 0.5f * a), Mathf.Min(gameAreaY.x, gameAreaY.y) + y * a * 0.75f));
                }
            }

            nodes = new List<Node>();
            foreach (Vector2 loc in locations)
            {
                bool removed = false;
                foreach (Collider2D levelCollider in levelColliders)
                {
                    if (levelCollider.OverlapPoint(loc))
                    {
                        removed = true;
                        break;
                    }
                }

                if (!removed)
                {
                    keptTiles.Add(loc);
                    Node n = new Node(loc);
                    nodes.Add(n);

                }


            }


            // Index order now follows height, so BakeField sees the lowest node of each x first.
            nodes = nodes.OrderBy(k => k.position.y).ToList();

            for (int k = 0; k < nodes.Count; k++)
            {
                for (int j = 0; j < nodes.Count; j++)
                {
                    // Links k to every other node no higher than it within 1.66 * diameter: row
                    // neighbours (a), adjacent-row neighbours (about 0.9a) and the node two rows
                    // straight below (1.5a). Nodes at equal height link both ways; the pairwise
                    // check is quadratic in node count.
                    if (nodes[k].position.y >= nodes[j].position.y && Vector2.Distance(nodes[k].position, nodes[j].position) <= diameter * 1.66f && k != j)
                    {
                        nodes[k].connections.Add(j);
                    }
                }
            }


            Debug.Log(Time.time + ": MESH SUCCESSFULLY BAKED");
            bakeMesh = false;
        }
    }
    private void BakeField()
    {
        if (bakeField && nodes != null)
        {
            //NODES BELOW PLAYER AND FIRST LAYER OF OCUPPIED
            for (int k = 0; k < nodes.Count; k++)
            {
                if (nodes[k].connections.Count == 0)
                {
                    continue;
                }
                float curYPos = nodes[nodes[k].connections[0]].position.y;
                foreach (int r in nodes[k].connections)
                {
                    if (nodes[r].position.y < curYPos)
                    {
                        curYPos = nodes[r].position.y;
                    }
                }
            }


            //HIGHEST OCCCUPIABLE SLOTS
            Dictionary<float, int> highestOpenNode = new Dictionary<float, int>();
            for (int k = 0; k < nodes.Count; k++)
            {
                // Keys are exact x values, and every node in one vertical line shares one; the
                // entry per x ends on the node with the smallest y.
                if (!highestOpenNode.ContainsKey(nodes[k].position.x))
                {
                    highestOpenNode.Add(nodes[k].position.x, k);
                }
                else
                {

                    if (nodes[highestOpenNode[nodes[k].position.x]].position.y > nodes[k].position.y)
                    {
                        highestOpenNode[nodes[k].position.x] = k;
                    }
                }
            }
            List<int> highNodesList = highestOpenNode.Values.OrderBy(k => nodes[k].position.x).ToList();


            //EACH LINE
            List<List<int>> separateByLines = new List<List<int>>();
            List<List<int>> heightCorrectedLines = new List<List<int>>();
            List<int> finalNodeList = new List<int>();

            separateByLines.Add(new List<int> { highNodesList[0] });
            for (int k = 1; k < highNodesList.Count; k++)
            {
                // A height change larger than the link radius between neighbouring x lines starts
                // a new segment.
                if (Mathf.Abs(nodes[highNodesList[k]].position.y - nodes[highNodesList[k - 1]].position.y) > diameter * 1.66f)
                {
                    separateByLines.Add(new List<int>());
                }
                separateByLines[separateByLines.Count - 1].Add(highNodesList[k]);
            }

            // Segments are compared by their first node. One segment is kept; of two, the one
            // whose first node is lower is kept, the second on a tie.
            if (separateByLines.Count == 1) { heightCorrectedLines = new List<List<int>>(separateByLines); }
            else if (separateByLines.Count == 2)
            {
                if (nodes[separateByLines[1][0]].position.y > nodes[separateByLines[0][0]].position.y)
                {
                    heightCorrectedLines.Add(separateByLines[0]);
                }
                else { heightCorrectedLines.Add(separateByLines[1]); }
            }
            else
            {
                // With three or more, the first and last are kept when lower than their only
                // neighbour, and inner segments only when lower than both neighbours.
                if (nodes[separateByLines[1][0]].position.y > nodes[separateByLines[0][0]].position.y)
                {
                    heightCorrectedLines.Add(separateByLines[0]);
                }

                if (separateByLines.Count >= 3)
                {
                    for (int k = 1; k < separateByLines.Count - 1; k++)
                    {
                        if (nodes[separateByLines[k][0]].position.y < nodes[separateByLines[k - 1][0]].position.y && nodes[separateByLines[k][0]].position.y < nodes[separateByLines[k + 1][0]].position.y)
                        {
                            heightCorrectedLines.Add(separateByLines[k]);
                        }
                    }
                }

                if (nodes[separateByLines[separateByLines.Count - 1][0]].position.y < nodes[separateByLines[separateByLines.Count - 2][0]].position.y)
                {
                    heightCorrectedLines.Add(separateByLines[separateByLines.Count - 1]);
                }
            }


            foreach (List<int> heightCorrectedLine in heightCorrectedLines)
            {
                float offset = nodes[heightCorrectedLine[0]].position.y;
                for (int k = 0; k < heightCorrectedLine.Count; k++)
                {
                    if (nodes[heightCorrectedLine[k]].position.y < offset)
                    {
                        offset = nodes[heightCorrectedLine[k]].position.y;
                    }
                }
                // Within each kept segment only nodes at its minimum height stay.
                heightCorrectedLine.RemoveAll(k => nodes[k].position.y > offset);
            }

            foreach (List<int> eachLine in heightCorrectedLines)
            {
                foreach (int index in eachLine)
                {
                    finalNodeList.Add(index);
                }
            }


            finalNodes = new List<int>(finalNodeList);

            surfaceNodes = new List<int>();
            // A node is a surface node when none of its links points straight down; Unity's
            // Vector2 == is approximate, so the normalized direction need not be exactly (0, -1).
            for (int k = 0; k < nodes.Count; k++)
            {
                bool valid = true;
                foreach (int index in nodes[k].connections)
                {
                    if ((nodes[index].position - nodes[k].position).normalized == new Vector2(0f, -1f))
                    {
                        valid = false;
                        break;
                    }
                }

                if (valid == true)
                {
                    surfaceNodes.Add(k);
                }
            }




            Debug.Log(Time.time + ": FIELD SUCCESSFULLY BAKED");
            bakeField = false;
        }
    }
    /// <summary>
    /// Breadth-first spread from keys: each round, every node with negative weight that links to a
    /// node in the current frontier gets weight round + 2, so nodes linking to a key get 2 and
    /// nodes linking to those get 3. The two lists swap frontier roles by round parity. Links point
    /// to lower or level nodes, so the spread climbs. It returns the round at which no negative
    /// weight is left, or nodes.Count if some nodes stay at -1.
    /// </summary>
    private int Populate(List<int> keys)
    {
        List<int> last = new List<int>(keys);
        List<int> a = new List<int>();

        for (int n = 0; n < nodes.Count; n++)
        {
            bool res = true;
            foreach (Node j in nodes)
            {
                if (j.weight < 0) { res = false; break; }
            }
            if (res) { return n; }
            (n % 2 != 0 ? last : a).Clear();

            for (int k = 0; k < nodes.Count; k++)
            {
                foreach (int index in (n % 2 == 0 ? last : a))
                {
                    if (nodes[k].connections.Contains(index) && nodes[k].weight < 0)
                    {
                        (n % 2 != 0 ? last : a).Add(k);
                        nodes[k].weight = n + 2;
                    }
                }

            }
        }
        return nodes.Count;
    }
    private void BakeWeight()
    {
        if (bakeWeight && nodes != null && finalNodes != null)
        {
            foreach (Node n in nodes) { n.weight = -1; }

            foreach (int f in finalNodes)
            {
                nodes[f].weight = 1;
            }
            // Sink nodes get weight 1 but are not passed to Populate, so they never join the
            // frontier and keep weight 1.
            foreach (int f in sinkNodes)
            {
                nodes[f].weight = 1;
            }

            Populate(finalNodes);

            foreach (Node n in nodes)
            {
                // Rebuilds reverse links by scanning every node's links for n; the lists are not
                // cleared first, and Distinct drops repeats when baking runs again.
                for (int k = 0; k < nodes.Count; k++)
                {
                    foreach (int j in nodes[k].connections)
                    {
                        if (nodes[j] == n)
                        {
                            n.backwardConnections.Add(k);
                        }
                    }
                }
                n.backwardConnections = n.backwardConnections.Distinct().ToList();
            }

            foreach (Node n in nodes)
            {
                // Adding y / 100 makes height a tie-breaker in the sorts below: two weight 3 nodes
                // at y 0.5 and 1.0 sort as 3.005 and 3.01. This holds while the height span stays
                // under 100 units; the bump is subtracted afterwards.
                n.weight += (n.position.y / 100);
            }

            foreach (Node n in nodes)
            {
                // Forward links go lowest first, then by weight; backward links go by weight,
                // lowest first. The path queries take the first forward and the last backward
                // entry.
                n.connections = n.connections.OrderBy(y => nodes[y].position.y).ThenBy(x => nodes[x].weight).ToList();
                n.backwardConnections = n.backwardConnections.OrderBy(x => nodes[x].weight).ToList();
            }

            foreach (Node n in nodes)
            {
                n.weight -= (n.position.y / 100);
            }



            Debug.Log(Time.time + ": WEIGHT SUCCESSFULLY BAKED");
            bakeWeight = false;
        }
    }
    /// <summary>
    /// Splits finalNodes into connected sets; the flood follows both link directions once
    /// BakeWeight has built the backward ones.
    /// </summary>
    private void BakefinalNodesGroups()
    {
        if (bakeFinalNodesGroups && nodes != null && finalNodes != null)
        {
            finalNodesGroups = new List<IndexGroup>();
            List<List<int>> tempGroups = GetNodeGroups(finalNodes);
            foreach (List<int> i in tempGroups)
            {
                finalNodesGroups.Add(new IndexGroup(i));
            }

            Debug.Log("FINAL KEYNODE GROUPS BAKED");
            bakeFinalNodesGroups = false;
        }
    }
    private void BakeColumns()
    {
        if (bakeColumns && nodes != null)
        {
            float minX = Mathf.Min(gameAreaX.x, gameAreaX.y); float maxX = Mathf.Max(gameAreaX.x, gameAreaX.y); float diffX = maxX - minX;
            // Rounds up, so a width of 6 with columnDiamter 0.5 gives 12 columns and a width of
            // 6.2 gives 13, the last narrower.
            int columnAmt = Mathf.CeilToInt(diffX / columnDiamter);
            if (columnAmt <= 1) { Debug.Log("ERROR: INSUFFICIENT COLUMNS"); bakeColumns = false; }
            columns = new List<IndexGroupColumn>();
            for (int i = 1; i <= columnAmt; i++)
            {
                List<int> temp = new List<int>();
                foreach (Node n in nodes)
                {
                    if (i == columnAmt)
                    {
                        // Column i takes x in (minX + d(i-1), minX + d i]; the first also takes x
                        // equal to minX and the last extends to maxX.
                        if ((n.position.x > minX + columnDiamter * (columnAmt - 1) || i == 1 && n.position.x >= minX) && n.position.x <= maxX)
                        {
                            temp.Add(nodes.IndexOf(n));
                        }
                    }
                    else
                    {
                        if ((n.position.x > minX + columnDiamter * (i - 1) || i == 1 && n.position.x >= minX) && n.position.x <= minX + columnDiamter * i)
                        {
                            temp.Add(nodes.IndexOf(n));
                        }
                    }
                }
                columns.Add(new IndexGroupColumn(GetNodeGroups(temp), nodes));
            }
            Debug.Log("COLUMNS BAKED");
            bakeColumns = false;
        }
    }
    /// <summary>
    /// Floods from the first remaining index, removes the found set and repeats until none are
    /// left, capped at the starting count. Zero or one index comes back as a single group, which
    /// may be empty.
    /// </summary>
    public List<List<int>> GetNodeGroups(List<int> indexes)
    {
        if (indexes.Count <= 1) { return new List<List<int>> { indexes }; }
        List<List<int>> groups = new List<List<int>>();
        for (int i = 0, count = indexes.Count; i < count; i++)
        {
            List<int> tempGroup = PathfindFlood(indexes);
            if (tempGroup.Count == 0) { break; }
            groups.Add(tempGroup);
            indexes = indexes.Except(tempGroup).ToList();
            if (indexes.Count == 0) { break; }
        }
        return groups;
    }
    private List<int> PathfindFlood(List<int> indexes)
    {
        if (indexes.Count == 0) { return null; }
        List<int> groupCollector = new List<int> { indexes[0] };
        if (indexes.Count == 1) { return groupCollector; }
        // Each round grows from a snapshot of the group through forward and backward links inside
        // indexes; indexes.Count rounds suffice because any chain within the set has fewer steps.
        for (int it = 0; it < indexes.Count; it++)
        {
            List<int> last = new List<int>(groupCollector);
            foreach (int i in last)
            {
                foreach (int n in nodes[i].backwardConnections)
                {
                    if (!groupCollector.Contains(n) && indexes.Contains(n))
                    {
                        groupCollector.Add(n);
                    }

                }
                foreach (int n in nodes[i].connections)
                {
                    if (!groupCollector.Contains(n) && indexes.Contains(n))
                    {
                        groupCollector.Add(n);
                    }

                }
            }
        }
        return groupCollector;

    }
    #endregion

    #region TYPES
    [Serializable]
    public class Node
    {
        public Vector2 position;
        public List<int> connections;
        public List<int> backwardConnections;
        /// <summary>
        /// -1 marks a node no bake has reached; baked weights start at 1 for final and sink nodes.
        /// </summary>
        public float weight;
        public Node(Vector2 pos)
        {
            position = pos;
            connections = new List<int>();
            backwardConnections = new List<int>();
            weight = -1;
        }
    }
    [Serializable]
    public class IndexGroup
    {
        [HideInInspector] public string name;
        public List<int> indexes;
        public IndexGroup(List<int> i)
        {
            indexes = new List<int>(i);
        }
        public IndexGroup(List<int> i, string title)
        {
            indexes = new List<int>(i);
            name = title;
        }
    }
    [Serializable]
    public class IndexGroupColumn
    {
        public List<IndexGroup> groups;
        public List<float> maxHeight;
        /// <summary>
        /// groups[i] and maxHeight[i] stay paired: null or empty groups are skipped for both, and
        /// maxHeight[i] is the greatest y among groups[i]'s nodes.
        /// </summary>
        public IndexGroupColumn(List<List<int>> i, List<Node> nodeList)
        {
            groups = new List<IndexGroup>();
            maxHeight = new List<float>();
            foreach (List<int> j in i)
            {
                if (j == null) { continue; }
                if (j.Count == 0) { continue; }
                groups.Add(new IndexGroup(j));
                List<float> poss = j.Select(x => nodeList[x].position.y).ToList();
                poss.Sort();
                maxHeight.Add(poss.Last());
            }
        }
    }
    #endregion
}
