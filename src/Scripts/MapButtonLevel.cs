/*
 * Drives one level button on the world map. SetupButton uses saved completion data to decide
 * whether the level is completed and whether it is locked, then sets the sprite, number and lock
 * icon and caches its components. After that, Update slides the button toward visiblePos or
 * hiddenPos at the speed in clock, OnClick loads the level unless it is locked, and AnimateDelay
 * plays the opening animation after a delay. SetupButton has to run before the first Update or
 * click, because those use the cached RectTransform and Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapButtonLevel : MonoBehaviour {


    [HideInInspector]
    public Vector2 visiblePos;

    [HideInInspector]
    public Vector2 hiddenPos;

    [HideInInspector]
    public bool hidden;

    Image image;
    RectTransform rectTransform;
    Animator animator;

    [Header("Components")]
    public Text groupIndexText;
    public Image lockIcon;
    
    public Sprite levelButtonSpriteCompleted;
    public Sprite levelButtonSpriteUncompleted;

    [HideInInspector]
    public int levelIndex;

    [HideInInspector]
    public bool locked;

    [HideInInspector]
    public float clock;
    
    /// <summary>
    /// The level is open if it is already completed, if it is in group 0, or if the first level of
    /// the previous group in the same world is completed; levelIndex must be set before this call.
    /// </summary>
    public void SetupButton(int buttonIndex)
    {

        bool completed = PlayerData.AllLevelsCompletedContains(levelIndex);


        locked = true;

        if (completed)
            locked = false;

        if (MasterFlow.allLevels[levelIndex].manifest_groupIndex == 0) 
        {
            //First One
            locked = false;
        }else if(PlayerData.AllLevelsCompletedContains(MasterFlow.allLevelsNested[MasterFlow.allLevels[levelIndex].manifest_WorldIndex][MasterFlow.allLevels[levelIndex].manifest_groupIndex-1][0].linked_myIndex))
        {
            locked = false;
        }

        image = GetComponent<Image>();
        image.sprite = completed ? levelButtonSpriteCompleted : levelButtonSpriteUncompleted;
        rectTransform = image.rectTransform;
        // The button starts at its parent's origin, and Update then eases it out to its visible or
        // hidden spot.
        rectTransform.anchoredPosition = Vector2.zero;

        groupIndexText.text = string.Empty + (buttonIndex + 1);
        groupIndexText.gameObject.SetActive(!locked);
        lockIcon.gameObject.SetActive(locked);

        animator = GetComponent<Animator>();

    }

    public void OnClick()
    {

        if (locked) return;

        animator.SetTrigger("clicked");
        MasterFlow.LoadLevel(levelIndex, MasterFlow.SceneTransition.Circle);
    }

    void Update()
    {
        // A clock value of 0 freezes the button; larger values close the gap faster.
        rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, !hidden ? visiblePos : hiddenPos, Time.deltaTime * clock);
    }


    public void AnimateDelay(float delay)
    {
        animator.SetTrigger("openStart");
        // Stopping earlier coroutines means only the most recent delay fires the open trigger.
        StopAllCoroutines();
        StartCoroutine(Animate(delay));
    }

    IEnumerator Animate(float delay)
    {
        yield return new WaitForSeconds(delay);
        animator.SetTrigger("open");
    }
}
