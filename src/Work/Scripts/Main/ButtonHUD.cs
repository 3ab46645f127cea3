/*
 * Runs a HUD button's click: it plays a "clicked" animation, then goes to the map, the store or
 * the last loaded scene, or does nothing, according to whatHappens.
 */
using UnityEngine;

public class ButtonHUD : MonoBehaviour 
{

    public enum WhereTo
    {
        Nothing = 0,
        Map = 1,
        Store = 2,
        PreviousScene = 3
    }

    public WhereTo whatHappens;
    public MasterFlow.SceneTransition transition;

    Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void OnClick()
    {
        // The click animation plays even for the Nothing option.
        animator.SetTrigger("clicked");

        if(whatHappens == WhereTo.Nothing)
            return;

        if(whatHappens == WhereTo.Map)
        {
            MasterFlow.LoadScene(MasterFlow.MenuScene.Map, transition);
            MasterFlow.PlayAudioClip(MasterFlow.instance.selectB);
        }
        else if(whatHappens == WhereTo.Store)
        {
            MasterFlow.PlayAudioClip(MasterFlow.instance.selectB);
            MasterFlow.LoadScene(MasterFlow.MenuScene.Store, transition);
        }
        else if(whatHappens == WhereTo.PreviousScene)
        {
            // Reloads whatever MasterFlow recorded last, as a level or a menu scene, without a
            // selection sound.
            MasterFlow.LoadScene(MasterFlow.lastLoadedScene, MasterFlow.lastLoadedSceneIsLevel, transition);
        }
    }
}
