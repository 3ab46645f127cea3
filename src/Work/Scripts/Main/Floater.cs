/*
 * Makes an object ride a water level. In Awake it builds a WaterCurve bounded by the surfaces
 * found by raycasting up and down, then sets its x range and y limits. Each frame, Update eases
 * the object toward the curve's water level. Goal floaters also check a minimum height, and they
 * play a one-time explode animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Floater : MonoBehaviour 
{

    public enum Type
    {
        Goal = 0,
        Avatar = 1
    }

    [System.Serializable]
    public class PseudoNodeGroup
    {
        [HideInInspector]
        string name = string.Empty;
        public List<int> indexes;
        public List<Vector2> nodes;

        public Vector2 higherPos;
        public Vector2 lowerPos;

        /// <summary>
        /// Sorts the caller's list in place. nodes is sized to the largest index plus one and
        /// filled only at the listed indexes, leaving zero vectors elsewhere.
        /// </summary>
        public PseudoNodeGroup(List<int> i, string title, LevelGeometry geometry)
        {
            i.Sort();

            nodes = new Vector2[(i.Last()+1)].ToList();

            foreach(int j in i)
            {
                nodes[j] = geometry.nodes[j].position;
            }

            name = title;

            // Both the index order and higherPos/lowerPos follow node y, from lowest to highest.
            indexes = i.OrderBy(k=>geometry.nodes[k].position.y).ToList();

            var nodeList = i.Select(x => geometry.nodes[x].position).OrderBy(k => k.y).ToList();

            higherPos = nodeList.Last();
            lowerPos = nodeList[0];
        }
    }

    public SpriteRenderer spriteRenderer;
    Animator animator;

    public SFXConfettiLevelBox confetti;

    public Type type;

    public List<PseudoNodeGroup> nodeSegmentPerGeometry;

    [HideInInspector] public WaterCurve curve;

    void Awake()
    {   

        curve = gameObject.AddComponent<WaterCurve>();
        curve.minX = transform.position.x - .3f; 
        curve.maxX = transform.position.x + .3f; 

        // A hit counts as a surface unless nothing is hit or the hit carries an InputZone. With no
        // surface, the bounds fall back to -12 and 12.
        var a = Physics2D.Raycast(transform.position,Vector2.down,12f);

        bool hasSurface = true;

        if(a.collider == null)
            hasSurface = false;
        else if(a.collider.gameObject.GetComponent<InputZone>() != null)
            hasSurface = false;

        curve.minY = hasSurface ? a.point.y : -12;

        a = Physics2D.Raycast(transform.position,Vector2.up,12f);

        hasSurface = true;

        if(a.collider == null)
            hasSurface = false;
        else if(a.collider.gameObject.GetComponent<InputZone>() != null)
            hasSurface = false;

        // The upper bound sits 0.4 below the ceiling hit.
        curve.maxY = hasSurface ? a.point.y - .4f : 12;

        transform.position = new Vector2(transform.position.x, curve.minY);
    }

    void Start()
    { 
        if(type == Type.Goal)
        {
            // Goal floaters jump straight to the water level; only goals get an animator, which
            // BoxExplode needs.
            Vector2 targetPos = GetTargetPosition();
            transform.position = targetPos;
            spriteRenderer.transform.parent.localPosition = Vector2.zero;

            animator = GetComponent<Animator>();
        }
    }

    public void StarParticlesExplode()
    {
        confetti.Explode();
    }

    bool exploded;

    public void BoxExplode()
    {    
        if(exploded || type == Type.Avatar)
            return;

        animator.SetTrigger("explode");
        exploded = true;
    }

    float GetPosY()
    {   
        return curve.GetWaterLevel();
    }

    public Vector2 GetTargetPosition()
    {
        return new Vector2(transform.position.x, GetPosY());
    }

    [HideInInspector] public bool isOkay;

    void Update()
    {
        Vector2 targetPos = GetTargetPosition();

        bool fastMove = (targetPos.y - transform.position.y) > 0;

        // Approach rate is 2 when the target is above and 7 when it is below.
        transform.position = Vector2.Lerp(
            transform.position, GetTargetPosition(), 
            Time.deltaTime * (fastMove ? 2.0f : 7.0f));

        // Parsed as (minimum height reached and Goal) or Avatar, so an Avatar floater is always
        // okay.
        isOkay = LevelManager.MinimumHeight(transform.position.y) && type == Type.Goal || type == Type.Avatar;
    }
}
