/*
 * Water-driven pressure button. Awake attaches a WaterCurve over a narrow strip above the button.
 * Each frame the water level there, relative to the limit anchor, sets how far the button sinks;
 * reaching the anchor latches isOn, which turns every door toward its eulerB angle.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoverButton : MonoBehaviour
{
    #region VARIABLES
    public Transform waterLevelLimitAnchor;
    public Transform button;
    public float buttonlocalPosA;
    public float buttonlocalPosB;
    public bool isOn;

    private float posX;

    private WaterCurve curve;

    [System.Serializable]
    public class Door
    {
        public Transform transform;
        public float eulerA;
        public float eulerB;
    }
    public List<Door> doors;
    #endregion //VARIABLES

    private void Awake()
    {
        curve = gameObject.AddComponent<WaterCurve>();
        curve.minX = transform.position.x - 0.4f;
        curve.maxX = transform.position.x + 0.4f;
        curve.minY = transform.position.y;
        RaycastHit2D hitresult = Physics2D.Raycast(transform.position, Vector2.up, 12f);
        // With nothing hit within 12 units the strip reaches 12 units up; otherwise it ends 0.43
        // below the hit point.
        curve.maxY = hitresult.collider == null ? transform.position.y + 12f : hitresult.point.y - 0.43f;
        posX = 0;

    }

    public float PressedRatio()
    {
        // Water 1 unit above the button with the anchor 2 units above gives 0.5.
        return (Mathf.Abs(curve.GetWaterLevel() - transform.position.y) / Mathf.Abs((transform.position.y - waterLevelLimitAnchor.position.y)));
    }

    // Update is called once per frame
    void Update()
    {
        if (PressedRatio() >= 1f)
        {
            // Nothing here sets isOn back to false, so the doors stay turned toward eulerB.
            isOn = true;
        }

        foreach (Door door in doors)
        {
            door.transform.rotation = Quaternion.Slerp(door.transform.rotation, Quaternion.Euler(0f , 0f , isOn ? door.eulerB : door.eulerA), Time.deltaTime * 10f);
        }
        // Target y is the lower of the current y and the pressed position, so the button only
        // moves down; Mathf.Lerp clamps the ratio to 0..1, and x goes toward posX, which stays 0.
        button.localPosition = Vector2.Lerp(button.localPosition, new Vector2(posX, Mathf.Min(button.localPosition.y, Mathf.Lerp(buttonlocalPosA, buttonlocalPosB, PressedRatio()))), Time.deltaTime * 10f);
    }

}
