/*
 * Styles a LineRenderer from inspector values, measures the line's length to tile its texture, and
 * tests points against a rectangle or a 2D polygon collider depending on how many control points
 * are listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputZone : MonoBehaviour
{
    public LineRenderer lineRenderer;

    public Rect vertices3;
    public PolygonCollider2D verticesPlus;

    public List<Transform> controlPoints;

    public Material lineMaterial;
    public Color lineColor;
    public float lineWidth;
    public float textureScale;

    /// <summary>
    /// Sums straight distances between consecutive positions in x and y only; the first pass
    /// compares position 0 with itself and adds zero.
    /// </summary>
    public float Length()
    {
        if (lineRenderer.positionCount <= 0) return 0;

        Vector2 lastPos = lineRenderer.GetPosition(0);
        float distance = 0;

        for (int i = 0; i < lineRenderer.positionCount; i++)
        {
            distance += Vector2.Distance(lastPos, lineRenderer.GetPosition(i));
            lastPos = lineRenderer.GetPosition(i);
        }

        return distance;
    }

    void Awake()
    {
        lineRenderer.numCapVertices = 7;
        lineRenderer.numCornerVertices = 7;

        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;

        lineRenderer.material = lineMaterial;
        lineRenderer.material.color = lineColor;

        // Texture repeats in proportion to length, e.g. length 4 with textureScale 0.5 repeats it
        // twice along the line.
        lineRenderer.material.mainTextureScale = new Vector2(Length() * textureScale, 1f);
    }

    public bool Contains(Vector2 point)
    {
        if (controlPoints.Count == 3)
        {
            return vertices3.Contains(point);
        }
        else if (controlPoints.Count > 3)
        {
            return verticesPlus.OverlapPoint(point);
        }

        // Fewer than three control points give no area, so no point is inside.
        return false;
    }

}
