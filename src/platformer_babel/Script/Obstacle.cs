/*
 * Each frame copies a linked mover's match with the required state, or else a button's on flag,
 * into on, and calls LevelManager.ChangeGeometry whenever that value flips.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public enum State { Free, IsLeft, IsRight }

    [Header("MOVER: LEFT RIGHT")]
    public MoverLeftRight mover;
    public State state;

    public bool on;
    bool onFlag;

    [Header("MOVER: BUTTON")]
    public MoverButton button;

    void Update()
    {
        if (mover != null)
            on = mover.state == state;
        else if (button != null)
            on = button.isOn;

        if (onFlag != on) LevelManager.ChangeGeometry();

        onFlag = on;
    }
}
