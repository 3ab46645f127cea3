/*
 * Turns mouse drags into a closed loop that selects where balls appear, then ends the level as
 * won, failed or dead. In Update, holding the button adds one point per frame to a LineRenderer.
 * Releasing it closes the loop, copies it into a PolygonCollider2D and defers GetBalls, which
 * spawns a ball at each node of the active geometry inside both the loop and the zone. A
 * successful draw sets freeze, which fades the line and blocks further drawing. Once the end ratio
 * is reached or the avatar dies, winFailTimer runs and EndLevel picks the next scene from hasWon
 * and the avatar state.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputManager : MonoBehaviour
{
    public float xMin;
    public GameObject linePrefab;
    public GameObject triggerPrefab;
    public GameObject ballPrefab;

    LineRenderer line;
    PolygonCollider2D trigger;
    public InputZone zone;

    public float winFailTimer;
    [HideInInspector]
    public bool freeze;
    public Material lineMaterial;
    Color lineColorInvisible;
    bool hasWon;

    public string playerTip;

    public static InputManager instance;

    void Awake()
    {
        // Recorded before the MasterFlow check, so the scene index is set even when this scene is
        // redirected to scene 0.
        MasterFlow.lastLoadedScene = SceneManager.GetActiveScene().buildIndex;

        if (MasterFlow.instance == null)
        {
            // Without MasterFlow nothing below can run, so scene 0 is loaded and the rest of setup
            // is skipped.
            SceneManager.LoadScene(0);
            return;
        }

        instance = this;

        // The chosen water colour with alpha 0 is the target the line fades to while frozen.
        lineColorInvisible = MasterFlow.waterColorsMasterList[PlayerData.GetWaterColor()];
        lineColorInvisible.a = 0;
        hasWon = false;

        if (!string.IsNullOrEmpty(playerTip))
        {
            MasterFlow.instance.tipHUD.gameObject.SetActive(true);
            MasterFlow.instance.tipHUD.text = "TIP:\n" + playerTip;
        }
        else
        {
            MasterFlow.instance.tipHUD.gameObject.SetActive(false);
        }
    }

    Vector2 lastMousePos;
    void Update()
    {
        // Waits 2 s after death but 1.5 s otherwise; willLoadNewScene makes EndLevel fire only
        // once even though the timer keeps growing.
        if (winFailTimer > (AvatarCharacter.instance.IsDead() ? 2f : 1.5f) && !willLoadNewScene)
        {
            willLoadNewScene = true;
            EndLevel();
        }

        if (Ball.GetReachedEndRatio() >= 1 && !AvatarCharacter.instance.IsDead())
        {
            // Re-evaluated every frame. Won needs every floater to be okay; otherwise the parity
            // of currentLevel plus a truncated multiple of the max level picks the state. For
            // example, a max level of 0 adds 0, so level 3 (odd) gives Crying and level 4 gives
            // Dead.
            AvatarCharacter.SetState(!LevelManager.instance.floaters.Any(x => !x.isOkay)
                ? AvatarCharacter.CharacterState.Won
                : ((MasterFlow.currentLevel + (int)(PlayerData.GetMaxLevel() * 1f * Mathf.PI * 100000f)) % 2 != 0
                    ? AvatarCharacter.CharacterState.Crying
                    : AvatarCharacter.CharacterState.Dead));

            // hasWon ensures the win sound and box explosions happen on the first such frame only.
            if (!LevelManager.instance.floaters.Any(x => !x.isOkay) && !hasWon)
            {
                MasterFlow.BoxWinSFX();
                foreach (var floater in LevelManager.instance.floaters)
                {
                    floater.BoxExplode();
                }
                hasWon = true;
            }

            winFailTimer += Time.deltaTime;
        }
        else if (AvatarCharacter.instance.IsDead())
        {
            winFailTimer += Time.deltaTime;
        }

        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // World units per second. The volume eases toward speed / 20, so 10 units/s aims at 0.5,
        // and toward 0 when the button is up or input is frozen.
        float mouseSpeed = (mousePos-lastMousePos).magnitude / Time.deltaTime;
        lastMousePos = mousePos;
        MasterFlow.drawingSFX.volume = Mathf.Lerp(MasterFlow.drawingSFX.volume, (Input.GetMouseButton(0) && !freeze) ? mouseSpeed / 20f : 0f, Time.deltaTime * 20f);

        if (freeze)
        {
            // While frozen the line only fades out and drawing input is ignored.
            line.material.color = Color.Lerp(line.material.color, lineColorInvisible, Time.deltaTime * 1.5f);
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Only one line exists at a time; a new press discards the previous one.
            if (line != null) Destroy(line.gameObject);

            GameObject go = Instantiate(linePrefab, Vector3.zero, Quaternion.identity);
            line = go.GetComponent<LineRenderer>();
        }

        if (Input.GetMouseButton(0))
        {
            line.positionCount++;
            // Subtracting the camera's z moves the point onto the z = 0 plane.
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(0, 0, Camera.main.transform.position.z);
            line.SetPosition(line.positionCount - 1, point);
            // The line shows the water colour inside the zone and the zone's own colour outside
            // it, as live feedback.
            line.material.color = zone.Contains(point) ? MasterFlow.waterColorsMasterList[PlayerData.GetWaterColor()] : zone.lineColor;
        }

        if (Input.GetMouseButtonUp(0))
        {
            line.positionCount++;
            // Repeating the first point closes the loop.
            line.SetPosition(line.positionCount - 1, line.GetPosition(0));

            if (trigger != null) Destroy(trigger.gameObject);

            GameObject go = Instantiate(triggerPrefab, Vector3.zero, Quaternion.identity);
            trigger = go.GetComponent<PolygonCollider2D>();

            Vector3[] positions = new Vector3[line.positionCount];
            line.GetPositions(positions);
            List<Vector3> positionList = positions.ToList();
            List<Vector2> positionList_ = new List<Vector2>();
            positionList.ForEach(x => positionList_.Add(x));
            // The collider takes the unclamped points, so ball selection uses the raw drawn shape
            // while the clamping below only changes the visible line.
            trigger.points = positionList_.ToArray();

            // With three control points the line is boxed: x lies between the first two control
            // points and y within vertices3's range.
            if (zone.controlPoints.Count == 3)
            {
                for (int i = 0; i < line.positionCount; i++)
                {
                    line.SetPosition(i, new Vector3(
                        Mathf.Clamp(line.GetPosition(i).x, zone.controlPoints[0].position.x, zone.controlPoints[1].position.x),
                        Mathf.Clamp(line.GetPosition(i).y, zone.vertices3.yMin, zone.vertices3.yMax),
                        line.GetPosition(i).z
                        ));
                }
            }
            else if (zone.controlPoints.Count > 3)
            {
                for (int i = 0; i < line.positionCount; i++)
                {
                    if (!zone.Contains(line.GetPosition(i)))
                    {
                        // Each point outside the zone snaps to the nearest vertex of the first
                        // path of verticesPlus.
                        line.SetPosition(i, zone.verticesPlus.GetPath(0).OrderBy(x => Vector2.Distance(x, line.GetPosition(i))).ToList()[0]);
                    }
                }
            }

            line.material.color = MasterFlow.waterColorsMasterList[PlayerData.GetWaterColor()];

            // GetBalls runs after a delay of one frame's duration rather than now.
            Invoke("GetBalls", Time.deltaTime);
        }
    }

    void GetBalls()
    {
        int cnt = 0;
        for (int i = 0; i < LevelManager.activeGeometry.nodes.Count; i++)
        {
            // A node must be inside both the drawn polygon and the zone. Its index in the active
            // geometry is stored on the ball.
            if (trigger.OverlapPoint(LevelManager.activeGeometry.nodes[i].position) && zone.Contains(LevelManager.activeGeometry.nodes[i].position))
            {
                GameObject go = Instantiate(ballPrefab, LevelManager.activeGeometry.nodes[i].position, Quaternion.identity);
                go.GetComponent<Ball>().nodeIndex = i;
                go.name = "ball" + i;
                cnt++;
            }
        }

        Destroy(trigger.gameObject);

        // If no ball was made, the line is removed and the player can draw again; otherwise input
        // freezes.
        if (cnt > 0) { freeze = true; }
        else { Destroy(line.gameObject); }
        AvatarCharacter.SetState(AvatarCharacter.CharacterState.Afraid);
    }

    bool willLoadNewScene;
    /// <summary>
    /// Static, so it goes through instance. A missing or dead avatar forces a reload before hasWon
    /// is checked.
    /// </summary>
    public static void EndLevel()
    {
        if (AvatarCharacter.instance == null || AvatarCharacter.instance.IsDead())
        {
            instance.ReloadScene(true);
            return;
        }

        if (instance.hasWon)
        {
            instance.LoadNextScene();
        }
        else
        {
            instance.ReloadScene(false);
        }
    }

    void LoadNextScene()
    {
        // A level with a next index in its group loads the next level. The last level of a group
        // (negative link) or of the whole list shows the checkpoint popup instead.
        if (MasterFlow.currentLevel + 1 < MasterFlow.allLevels.Count)
        {
            if (MasterFlow.allLevels[MasterFlow.currentLevel].linked_nextLevelInGroupIndex < 0)
            {
                PopUpManager.ActivatePopUpCheckpoint();
            }
            else
            {
                MasterFlow.LoadLevel(MasterFlow.currentLevel+1, MasterFlow.SceneTransition.Flash);
            }
        }
        else { PopUpManager.ActivatePopUpCheckpoint(); }
    }

    void ReloadScene(bool dead)
    {
        // Past the first level of a group, a loss shows the popup. On the first level, the group
        // restarts directly, which reloads this same level.
        if (MasterFlow.allLevels[MasterFlow.currentLevel].linked_firstLevelInGroupIndex != MasterFlow.currentLevel) // if current level IS NOT the first one in the group
        {
            PopUpManager.ActivatePopUpLose();
        }
        else
        {
            MasterFlow.LoadLevel(MasterFlow.allLevels[MasterFlow.currentLevel].linked_firstLevelInGroupIndex, MasterFlow.SceneTransition.Flash);
        }
    }
}
