/*
 * Drives an obstacle that water balls push, either turning between two angles (Rotator) or sliding
 * along jointed paths laid out on each side of its start (Path). pos holds the progress. For a
 * rotator it is a 0–1 fraction between leftRotation and rightRotation. For a path it is a signed
 * distance, negative along the left path and positive along the right. Each Update runs
 * StateManager first, which locks movement once pos has rested at an end for over 0.75 s. Movement
 * then eases the transform toward a target derived from pos and from the summed push of balls
 * inside receptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoverLeftRight : MonoBehaviour
{
    public enum Type { Rotator, Path }

    public Collider2D receptor;
    public bool debugWithMouse;
    public Type type;
    public bool move;
    public float pos;
    float stateCounter;
    public Obstacle.State state; //state it is stopped in, if any
    /// <summary>
    /// Computed state from the previous frame; stateCounter grows only while the newly computed
    /// state matches it.
    /// </summary>
    public Obstacle.State stateFlag;

    Vector2 waterDirection = Vector2.zero;
    Vector2 targetPosition;
    Quaternion targetRotation;

    /// <summary>
    /// Divides every push term, so larger values make pos change more slowly.
    /// </summary>
    [Range(.1f, 5)]
    public float resistanceToWater;

    [Header("ROTATOR")]
    public bool goesRight;
    public float leftRotation;
    public float rightRotation;

    [Header("PATH")]
    [Range(1, 10)]
    public int drag;
    public Transform pathsJointsLeft;
    public Transform pathsJointsRight;

    /// <summary>
    /// Stores a path as three AnimationCurves over t in 0..1, where t is the fraction of the
    /// polyline's length from the origin through each child joint in sibling order.
    /// </summary>
    [Serializable]
    public class ObstaclePath
    {
        public float totalLength;
        public AnimationCurve zRotation;
        public AnimationCurve xPos;
        public AnimationCurve yPos;

        public ObstaclePath(Transform origin, Transform pathAnchor)
        {
            zRotation = new AnimationCurve();
            xPos = new AnimationCurve();
            yPos = new AnimationCurve();
            totalLength = 0;
            // With no joints the curves stay empty and totalLength stays zero.
            if (pathAnchor.childCount == 0) return;

            var originFlag = origin;
            float t = 0;

            List<float> valuesPass = new List<float>();
            foreach (Transform point in pathAnchor)
            {
                totalLength += Vector2.Distance(originFlag.transform.position, point.transform.position);
                valuesPass.Add(totalLength);
                // Joint markers lose their SpriteRenderer once they have been measured.
                Destroy(point.GetComponent<SpriteRenderer>());
                originFlag = point;
            }

            zRotation.AddKey(0, origin.transform.eulerAngles.z);
            xPos.AddKey(0, origin.transform.position.x);
            yPos.AddKey(0, origin.transform.position.y);

            // Each segment gets a key at its end plus 50 evenly spaced keys that linearly
            // interpolate position and z angle, so the curve follows straight segments between
            // joints. For example, joints at cumulative distances 3 and 5 give t ranges 0–0.6 and
            // 0.6–1.
            for (int i = 0; i < valuesPass.Count; i++)
            {
                t = valuesPass[i] / totalLength;
                zRotation.AddKey(t, pathAnchor.GetChild(i).transform.eulerAngles.z);
                xPos.AddKey(t, pathAnchor.GetChild(i).transform.position.x);
                yPos.AddKey(t, pathAnchor.GetChild(i).transform.position.y);

                Vector2 pointFlag = i == 0 ? origin.transform.position : pathAnchor.GetChild(i - 1).transform.position;
                Vector2 pointNewPos = pathAnchor.GetChild(i).transform.position;
                float rotationValue = i == 0 ? origin.transform.eulerAngles.z : pathAnchor.GetChild(i - 1).transform.eulerAngles.z;
                float rotationNewValue = pathAnchor.GetChild(i).transform.eulerAngles.z;

                float tMin = i == 0 ? 0 : valuesPass[i - 1] / totalLength;
                float tMax = valuesPass[i] / totalLength;

                for (int j = 1; j <= 50; j++)
                {
                    float curveT = j * 1f / 50;
                    t = tMin + curveT * (tMax - tMin);
                    zRotation.AddKey(t, rotationValue + curveT * (rotationNewValue - rotationValue));
                    Vector2 posNew = pointFlag + curveT * (pointNewPos - pointFlag);
                    xPos.AddKey(t, posNew.x);
                    yPos.AddKey(t, posNew.y);
                }
            }
        }
        public Vector2 EvaluateRelativePosition(float t)
        {
            if (xPos == null || yPos == null) return Vector2.zero;
            return new Vector2(xPos.Evaluate(t), yPos.Evaluate(t));
        }

        public float EvaluateRelativeRotation(float t)
        {
            if (zRotation == null) return 0f;
            return zRotation.Evaluate(t);
        }

        /// <summary>
        /// length is a distance along this path; t is capped at 1, and callers pass a non-negative
        /// length through Mathf.Max.
        /// </summary>
        public Vector2 EvaluatePosition(float length)
        {
            float t = Mathf.Min(1, length / totalLength);
            return EvaluateRelativePosition(t);
        }

        public Quaternion EvaluateRotation(float length)
        {
            float t = Mathf.Min(1, length / totalLength);
            return Quaternion.Euler(0, 0, EvaluateRelativeRotation(t));
        }

        /// <summary>
        /// Unit vector from the point at length toward the point 0.01 of t behind it; near the
        /// start the sample moves forward so the step back stays at t 0 or above.
        /// </summary>
        public Vector2 GetTangentBack(float length)
        {
            float t = Mathf.Min(1, length / totalLength);
            if (t < .01)
                t += .01f;
            return (EvaluateRelativePosition(t - .01f) - EvaluateRelativePosition(t)).normalized;
        }

        /// <summary>
        /// Mirror of GetTangentBack: it steps 0.01 forward, and pulls the sample back near t 1.
        /// </summary>
        public Vector2 GetTangentForward(float length)
        {
            float t = Mathf.Min(1, length / totalLength);
            if (t > .99)
                t -= .01f;
            return (EvaluateRelativePosition(t + .01f) - EvaluateRelativePosition(t)).normalized;
        }
    }
    /// <summary>
    /// Built in Awake only for Path obstacles whose joint anchors are assigned; either one may stay
    /// null.
    /// </summary>
    ObstaclePath pathsCurvesLeft;
    ObstaclePath pathsCurvesRight;

    void Awake()
    {
        move = true;

        if (type == Type.Path)
        {
            if (pathsJointsLeft != null)
                pathsCurvesLeft = new ObstaclePath(transform, pathsJointsLeft);
            if (pathsJointsRight != null)
                pathsCurvesRight = new ObstaclePath(transform, pathsJointsRight);
        }
        else
        {
            // Starting pos is where the current signed angle from up lies between the two
            // rotations, e.g. angle 30 with rotations 0 and 90 gives 30/90 = 1/3.
            float rot = Vector2.SignedAngle(Vector2.up, transform.up);
            rot = rot > 180 ? 360 - rot : rot;
            pos = Mathf.Abs(rot - leftRotation) / Mathf.Abs(leftRotation - rightRotation);
        }

        // Targets start at the current pose, so the easing in Movement leaves the object still
        // until pos changes.
        targetPosition = transform.position;
        targetRotation = transform.rotation;
    }

    /// <summary>
    /// End states need pos to sit exactly on a limit, which happens because Movement clamps pos to
    /// those limits.
    /// </summary>
    Obstacle.State GetState()
    {
        if (type == Type.Rotator)
        {
            if (pos == 0)
                return Obstacle.State.IsLeft;
            else if (pos == 1)
                return Obstacle.State.IsRight;
        }
        else
        {
            if (pathsCurvesLeft != null && pos == -pathsCurvesLeft.totalLength)
                return Obstacle.State.IsLeft;
            else if (pathsCurvesRight != null && pos == pathsCurvesRight.totalLength)
                return Obstacle.State.IsRight;
        }
        return Obstacle.State.Free;
    }

    public void Update()
    {
        StateManager();
        Movement();
    }

    void StateManager()
    {
        var currentState = GetState();
        // After more than 0.75 s at an end, move is cleared, and this class never sets it back to
        // true after Awake, so the obstacle stays at that end.
        if (stateCounter > .75f && currentState != Obstacle.State.Free)
        {
            move = false;
            if (state != currentState)
            {
                state = currentState;
            }
            return;
        }
        else
        {
            // Dividing deltaTime by timeScale makes the 0.75 s count run in unscaled time.
            if (stateFlag == currentState)
                stateCounter += Time.deltaTime / Time.timeScale;
            else
                stateCounter = 0f;
        }
        stateFlag = currentState;
    }

    void Movement()
    {
        // Easing runs before the move check, so a locked obstacle still settles onto its last
        // target.
        transform.position = Vector2.Lerp(transform.position, targetPosition, Time.deltaTime * 20);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 20);

        if (move == false) return;

        if (type == Type.Path)
        {
            var newDir = WaterDirection(true);
            // waterDirection follows the new push at rate 2 when the push is growing and 0.5 when
            // it is shrinking, so pushes build faster than they fade.
            waterDirection = Vector2.Lerp(waterDirection, newDir, (newDir.magnitude > waterDirection.magnitude ? 2 : .50f) * Time.deltaTime);

            // Whichever side pos is on, tangentFlag points along the path toward the left end and
            // tangentNew toward the right end.
            Vector2 tangentFlag = pos < 0 ? (pathsCurvesLeft != null ? pathsCurvesLeft.GetTangentForward(Mathf.Max(0, -pos)) : Vector2.zero) :
            (pathsCurvesRight != null ? pathsCurvesRight.GetTangentBack(Mathf.Max(0, pos)) : Vector2.zero);
            Vector2 tangentNew = pos < 0 ? (pathsCurvesLeft != null ? pathsCurvesLeft.GetTangentBack(Mathf.Max(0, -pos)) : Vector2.zero) :
            (pathsCurvesRight != null ? pathsCurvesRight.GetTangentForward(Mathf.Max(0, pos)) : Vector2.zero);
            float angularDisplement = 0f;
            // Alignment factors fall from 1 when the push runs along a tangent to 0 at 90 degrees
            // or more; 45 degrees gives 0.5, which with drag 2 and resistance 1 adds 0.25 per
            // second.
            float angleFactor = 1 - Mathf.Min(90, Vector2.Angle(waterDirection, tangentFlag)) / 90f;
            float angleNewFactor = 1 - Mathf.Min(90, Vector2.Angle(waterDirection, tangentNew)) / 90f;

            angularDisplement -= (Mathf.Pow(Mathf.Abs(angleFactor), drag)) / resistanceToWater;
            angularDisplement += (Mathf.Pow(Mathf.Abs(angleNewFactor), drag)) / resistanceToWater;

            // A downward tangent adds a gravity-like pull toward that end; with drag 1, a tangent
            // y of -0.5 adds 8 × 0.5 = 4 per second.
            if (pathsCurvesRight != null && tangentNew.y < 0)
                angularDisplement += 8 * Mathf.Pow(Mathf.Abs(tangentNew.y), drag);

            if (pathsCurvesLeft != null && tangentFlag.y < 0)
                angularDisplement -= 8 * Mathf.Pow(Mathf.Abs(tangentFlag.y), drag);

            pos += angularDisplement * Time.deltaTime;

            float lengthMinimum = pathsCurvesLeft == null ? 0 : -pathsCurvesLeft.totalLength;
            float lengthMaximum = pathsCurvesRight == null ? 0 : pathsCurvesRight.totalLength;

            // Limits are the negative left length and the positive right length; a missing side
            // caps pos at 0 on that side.
            pos = Mathf.Clamp(pos, lengthMinimum, lengthMaximum);

            // Negative pos is read on the left path by its magnitude and non-negative pos on the
            // right path; with only one path, pos is floored to 0 before lookup.
            if (pathsCurvesLeft != null && pathsCurvesRight != null)
                targetPosition = pos < 0 ? pathsCurvesLeft.EvaluatePosition(Mathf.Max(0, -pos)) : pathsCurvesRight.EvaluatePosition(Mathf.Max(0, pos));
            else if (pathsCurvesLeft == null && pathsCurvesRight != null)
                targetPosition = pathsCurvesRight.EvaluatePosition(Mathf.Max(0, pos));
            else if (pathsCurvesLeft != null && pathsCurvesRight == null)
                targetPosition = pathsCurvesLeft.EvaluatePosition(Mathf.Max(0, -pos));

            if (pathsCurvesLeft != null && pathsCurvesRight != null)
                targetRotation = pos < 0 ? pathsCurvesLeft.EvaluateRotation(Mathf.Max(0, -pos)) : pathsCurvesRight.EvaluateRotation(Mathf.Max(0, pos));
            else if (pathsCurvesLeft == null && pathsCurvesRight != null)
                targetRotation = pathsCurvesRight.EvaluateRotation(Mathf.Max(0, pos));
            else if (pathsCurvesLeft != null && pathsCurvesRight == null)
                targetRotation = pathsCurvesLeft.EvaluateRotation(Mathf.Max(0, -pos));
        }
        else if (type == Type.Rotator)
        {
            waterDirection = WaterDirection(false);
            float angularDisplement = 0f;
            // A rotator ignores the push's direction and strength: any nonzero push moves pos
            // toward the goesRight end at 1/resistanceToWater per second, so resistance 2 crosses
            // the full range in 2 s.
            angularDisplement += waterDirection.magnitude == 0 ? 0 : (goesRight ? 1 : -1) / resistanceToWater;

            pos += angularDisplement * Time.deltaTime;
            pos = Mathf.Clamp(pos, 0, 1);

            targetRotation = Quaternion.Euler(0, 0, Mathf.Lerp(leftRotation, rightRotation, pos));
        }
    }

    /// <summary>
    /// Gathers balls with a non-negative current index that lie inside receptor, spawns a
    /// subparticle from every tenth one, and returns their summed direction normalised and scaled
    /// by 5 per ball, so three balls give length 15 and no balls give zero.
    /// </summary>
    Vector2 WaterDirection(bool isPath)
    {
        if (debugWithMouse == true)
        {
            // Debug push points from the mouse cursor toward this object.
            return ((Vector2)(transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition))).normalized;
        }

        var balls = Ball.allBalls == null ? new List<Ball>() : Ball.allBalls.Where(ball => ball.GetCurrentIndex() >= 0).Where(ball => receptor.OverlapPoint(ball.transform.position)).ToList();
        int a = 0;
        foreach (var item in balls)
        {
            if (a % 10 == 0)
                item.CreateSubparticle(transform.position - item.transform.position);
            a++;
        }

        // For a rotator each ball's direction is weighted by its distance from receptor, at least
        // 1; normalisation keeps only the direction of the weighted sum.
        List<Vector2> directions;
        if (isPath)
            directions = balls.Select(ball => ball.GetDirection()).ToList();
        else
            directions = balls.Select(ball => ball.GetDirection() * Mathf.Max(1, (receptor.transform.position - ball.transform.position).magnitude)).ToList();

        var sum = directions.Aggregate(Vector2.zero, (total, next) => total + next).normalized * directions.Count * 5;

        return sum;
    }
}
