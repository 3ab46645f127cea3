/*
 * Drives the avatar's face, arms and death from fields set elsewhere. A static instance lets other
 * code change the state through the static SetState methods, which pass it to the animator as an
 * integer. Each frame, Update copies the chosen expression sprite and arm pose onto the renderers.
 * It also checks whether the tracked floater has risen past maxiumLine; if so, the avatar dies
 * once and then follows the floater while tilting over.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarCharacter : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so the most recently awoken avatar is the one the static methods act on.
    /// </summary>
    public static AvatarCharacter instance;

    public enum ExpressionFace
    {
        Happy = 0,
        Happy_Blink = 1,
        Afraid = 2,
        Crying = 3,
        Angry = 4,
        Dead = 5
    }

    public enum ExpressionArms
    {
        Up = 0,
        Down = 1
    }

    public enum CharacterState
    {
        Idle = 0,
        Won = 1,
        Dead = 2,
        Crying = 3,
        Angry = 4,
        Afraid = 5
    }

    [Header("EDITOR - COMPONENTS")]
    public Floater floater;
    public Animator animator;
    public Transform maxiumLine;
    public Transform anchor;

    [Header("EDITOR - FACE")]
    public SpriteRenderer face;
    public Sprite faceHappy;
    public Sprite faceHappy_Blink;
    public Sprite faceAfraid;
    public Sprite faceCrying;
    public Sprite faceAngry;
    public Sprite faceDead;

    Dictionary<ExpressionFace,Sprite> faceSpriteDictionary;
    public ExpressionFace expressionFace;

    [Header("EDITOR - BODY")]
    public ExpressionArms expressionArms;

    public SpriteRenderer leftArm;
    public SpriteRenderer rightArm;

    public Transform leftArmJoint;
    public Transform rightArmJoint;

    public Transform headJoint;

    public CharacterState characterState;
    /// <summary>
    /// Maps each state to the integer the animator's "state" parameter expects. This differs from
    /// the enum's own values: Won is 2 and Dead is 1 here, though the enum has Won = 1 and Dead =
    /// 2.
    /// </summary>
    Dictionary<CharacterState,int> characterStateDictionary;

    bool alive = true;

    /// <summary>
    /// Both lookup tables are built here, before any Start or Update, so SetState and Update can
    /// index them at once.
    /// </summary>
    void Awake () 
    {
        instance = this;

        SetupFace();
        SetupCharacter();
    }

    void SetupCharacter()
    {
        characterStateDictionary = new Dictionary<CharacterState, int>();

        characterStateDictionary.Add(CharacterState.Idle,     0);
        characterStateDictionary.Add(CharacterState.Dead,     1);
        characterStateDictionary.Add(CharacterState.Won,      2);
        characterStateDictionary.Add(CharacterState.Crying,   4);
        characterStateDictionary.Add(CharacterState.Angry,    3);
        characterStateDictionary.Add(CharacterState.Afraid,   5);
    }

    void SetupFace()
    {
        faceSpriteDictionary = new Dictionary<ExpressionFace, Sprite>();

        faceSpriteDictionary.Add(ExpressionFace.Happy,          faceHappy);
        faceSpriteDictionary.Add(ExpressionFace.Happy_Blink,    faceHappy_Blink);
        faceSpriteDictionary.Add(ExpressionFace.Afraid,         faceAfraid);
        faceSpriteDictionary.Add(ExpressionFace.Crying,         faceCrying);
        faceSpriteDictionary.Add(ExpressionFace.Angry,          faceAngry);
        faceSpriteDictionary.Add(ExpressionFace.Dead,           faceDead);
    }

    /// <summary>
    /// Plays the transition through the "change" trigger; the immediate variant below fires
    /// "imediateChange" instead.
    /// </summary>
    void SetState()
    {
        animator.SetInteger("state",characterStateDictionary[characterState]);
        animator.SetTrigger("change");
    }

    void SetStateImediately()
    {
        animator.SetInteger("state",characterStateDictionary[characterState]);
        animator.SetTrigger("imediateChange");
    }

    /// <summary>
    /// Dead is final: once the state is Dead, later calls to either static setter leave it
    /// unchanged.
    /// </summary>
    public static void SetState(CharacterState state)
    {
        if(instance == null)
            return;
        if(instance.characterState == CharacterState.Dead)
            return;
        
        instance.characterState = state;
        instance.SetState();
    }

    public static void SetStateImediately(CharacterState state)
    {
        if(instance.characterState == CharacterState.Dead)
            return;
        
        instance.characterState = state;
        instance.SetStateImediately();
    }

    /// <summary>
    /// Returns false when no floater is assigned, so an avatar without one never dies here, even if
    /// its state is Dead.
    /// </summary>
    public bool IsDead()
    {
        if(floater == null) return false;

        return characterState == CharacterState.Dead || floater.transform.position.y > maxiumLine.position.y;
    }

    void Update () 
    {
        face.sprite = faceSpriteDictionary[expressionFace];

        // Up flips the left arm and not the right; Down does the reverse, so exactly one arm is
        // flipped at a time.
        leftArm.flipX = expressionArms == ExpressionArms.Up;
        rightArm.flipX = !leftArm.flipX;

        // The alive flag makes the death state and KillSFX run only on the first frame death is
        // detected.
        if(IsDead() && alive)
        {
            SetState(CharacterState.Dead);
            MasterFlow.KillSFX();
            alive = false;
        }

        if(!alive)
        {
            // Shifts the anchor so its distance below the floater matches its current distance
            // below maxiumLine. For example, floater y 5, line y 4 and anchor y 1 give a new
            // anchor y of 2.
            float dispY = floater.transform.position.y - (maxiumLine.position.y - anchor.transform.position.y);

            anchor.transform.position = new Vector3(anchor.transform.position.x, dispY, anchor.transform.position.z);

            // Eases toward a 45 degree clockwise tilt, covering a deltaTime fraction of the
            // remaining angle each frame.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0,0,-45), Time.deltaTime);
        }
    }
}
