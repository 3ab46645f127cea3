/*
 * Runs a horizontal character carousel. Start clears the children, adds one anchor per unlockable
 * character 80 apart, then adds four placeholder anchors, and sizes the content and slider to fit.
 * Each frame, anchors scale by their screen distance from the center. The character whose scale
 * passes 0.8 becomes the one in focus; it sets the price and name text and is the one
 * SelectCharacter equips or buys. The arrow buttons move the slider by one spacing, and the
 * content eases toward a snapped slider position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreCharacters : MonoBehaviour {
    /// <summary>
    /// Static, so the chosen and focused characters are shared by all instances and kept across
    /// scene loads.
    /// </summary>
    public static int selectedCharacterIndex;
    public static int inFocusCharacterIndex = 0;

    public GameObject incognitoPrefab;
    public List<Transform> characterAnchors;
    public List<Transform> incognitoAnchors;

    public UnlockablesManifest unlockables;

    public RectTransform slider;
    public RectTransform contentRectTransform;
    public Image arrowLeft;
    public Image arrowRight;

    public Text priceText;
    public Text nameText;
    public Image currencyImage;

    float distantceBetweenChar = 80;
    float charScale = 130;
    public float offset;

    void Start () {
        characterAnchors = new List<Transform> ();
        incognitoAnchors = new List<Transform> ();

        // Starts at 1, so the first character sits at x 80; after the loop it is one past the last
        // character.
        int index = 1;

        foreach (Transform t in transform) {
            Destroy (t.gameObject);
        }

        //init characters
        foreach (UnlockableCharacter cb in unlockables.characters) {
            GameObject anchor = new GameObject ();
            anchor.transform.parent = transform;
            anchor.transform.localPosition = new Vector3 (index * distantceBetweenChar, 0, 0);
            anchor.transform.localScale = Vector3.one;

            GameObject newCharacter = Instantiate (cb.prefab);
            newCharacter.transform.parent = anchor.transform;
            newCharacter.transform.localPosition = Vector3.zero;
            newCharacter.transform.localScale = Vector3.one * charScale;
            // Anchors start at zero scale and grow in through Update.
            newCharacter.transform.parent.localScale = Vector3.zero;
            characterAnchors.Add (anchor.transform);

            index += 1;
        }

        //adjust content right side length
        contentRectTransform.sizeDelta = new Vector2 (distantceBetweenChar * (index + 3), contentRectTransform.sizeDelta.y);
        //adjust slider right side length
        slider.sizeDelta = new Vector2 (contentRectTransform.sizeDelta.x, contentRectTransform.sizeDelta.y);
        //reset content and slder anchored positions
        contentRectTransform.anchoredPosition = Vector3.zero;
        slider.anchoredPosition = contentRectTransform.anchoredPosition;

        //init incognito
        for (int i = 0; i < 4; i++) {
            GameObject anchor = new GameObject ();
            anchor.transform.parent = transform;
            anchor.transform.localPosition = new Vector3 (index * distantceBetweenChar, 0, 0);
            anchor.transform.localScale = Vector3.one;

            GameObject newCharacter = Instantiate (incognitoPrefab.gameObject);
            newCharacter.transform.parent = anchor.transform;
            newCharacter.transform.localPosition = Vector3.zero;
            newCharacter.transform.localScale = Vector3.one * charScale;
            incognitoAnchors.Add (anchor.transform);

            index += 1;
        }
    }

    public void SelectCharacter () {
        //not enough coins
        if (!PlayerData.AllCharactersContainsName (unlockables.characters[inFocusCharacterIndex].CodeName ()) && PlayerData.GetPlayerCoins () - unlockables.characters[inFocusCharacterIndex].price < 0 && unlockables.characters[inFocusCharacterIndex].price >= 0) {
            return;
        }

        selectedCharacterIndex = inFocusCharacterIndex;
        if (PlayerData.AllCharactersContainsName (unlockables.characters[inFocusCharacterIndex].CodeName ())) {
            //equip
            PlayerData.SetSelectedCharacter (unlockables.characters[inFocusCharacterIndex].CodeName ());
            MasterFlow.PlayAudioClip (MasterFlow.instance.selectA);
        } else {
            //add new
            PlayerData.SetPlayerCoins (PlayerData.GetPlayerCoins () - unlockables.characters[selectedCharacterIndex].price);
            PlayerData.AllCharactersAddName (unlockables.characters[inFocusCharacterIndex].CodeName ());
            MasterFlow.PlayAudioClip (MasterFlow.instance.selectD);
        }
    }

    public void ClickLeft () {
        // Moving the slider right brings characters further left into view.
        slider.anchoredPosition += new Vector2 (distantceBetweenChar, 0);
    }

    public void ClickRight () {
        slider.anchoredPosition -= new Vector2 (distantceBetweenChar, 0);
    }

    void Update () {
        foreach (Transform t in characterAnchors) {
            t.transform.localScale = Vector3.Lerp (t.transform.localScale, Vector3.one * CharacterScaleRatio (Camera.main.WorldToScreenPoint (t.position).x), Time.deltaTime * 15f);

            if (t.transform.localScale.x > 0.8f) {
                // Relies on the character anchors being the first children, in the same order as
                // unlockables.characters; if several pass 0.8, the last one checked wins.
                inFocusCharacterIndex = t.GetSiblingIndex ();

                int price = unlockables.characters[inFocusCharacterIndex].price;

                if (!PlayerData.AllCharactersContainsName (unlockables.characters[inFocusCharacterIndex].CodeName ())) {
                    if (price >= 0) {
                        priceText.text = PlayerData.GetPlayerCoins () - price < 0?"LOCKED" : price.ToString ();
                    } else {
                        priceText.text = "VIP ONLY";
                    }
                    currencyImage.enabled = price >= 0;
                } else {
                    priceText.text = unlockables.characters[inFocusCharacterIndex].CodeName () == PlayerData.GetSelectedCharacter () ? "SELECTED" : "SELECT";
                    currencyImage.enabled = false;
                }
                nameText.text = unlockables.characters[inFocusCharacterIndex].title;
            }
        }

        //animate scale - incognitos
        foreach (Transform t in incognitoAnchors) {
            t.transform.localScale = Vector3.Lerp (t.transform.localScale, Vector3.one * CharacterScaleRatio (Camera.main.WorldToScreenPoint (t.position).x), Time.deltaTime * 10f);
        }

        // Snaps the slider x to a spacing step: slider x -100 gives ceil(-1.25) + 1 = 0, so the
        // target is 0, while x -160 gives -80.
        contentRectTransform.anchoredPosition = Vector3.Lerp (contentRectTransform.anchoredPosition, new Vector2 ((Mathf.CeilToInt (slider.anchoredPosition.x / distantceBetweenChar) + 1) * distantceBetweenChar, slider.anchoredPosition.y), Time.deltaTime * 4f);
        arrowLeft.transform.localScale = Vector3.one * Mathf.Lerp (arrowLeft.transform.localScale.x, contentRectTransform.anchoredPosition.x > 10?0f : 1f, Time.deltaTime * 10);
        // The right arrow hides once the content has scrolled past its width minus six spacings,
        // that is, 480 units.
        arrowRight.transform.localScale = Vector3.one * Mathf.Lerp (arrowRight.transform.localScale.x, -contentRectTransform.anchoredPosition.x > contentRectTransform.sizeDelta.x - distantceBetweenChar * 6?0f : 1f, Time.deltaTime * 10);
    }

    /// <summary>
    /// Maps closeness to the center onto a scale. Closeness below 0.45 maps to 0 to 0.4, and above
    /// that to 0.4 to 1; values above 0.85 snap to 1 and values below 0.1 drop to 0. For example, a
    /// point a quarter screen from the center has closeness 0.5 and a scale of about 0.45.
    /// </summary>
    float CharacterScaleRatio (float pixelPos) {
        float mid = 0.45f;
        float feather = 0.4f;
        float rat = 1 - DistanceToXCenter (pixelPos);

        if (rat < mid) {
            rat = Mathf.Lerp (0, feather, rat);
        } else {
            rat = Mathf.Lerp (feather, 1, (rat - mid) / (1 - mid));
        }
        rat = (rat > 0.85f ? 1 : rat);

        if (rat < 0.1) {
            return 0;
        }
        return rat;
    }

    /// <summary>
    /// Returns 0 at the screen center and 1 at either edge; positions off screen are clamped to 1.
    /// </summary>
    float DistanceToXCenter (float pixels) {
        float width = Screen.width;
        pixels = pixels / width;
        pixels = Mathf.Clamp (pixels, 0f, 1f);
        return Mathf.Abs (pixels - 0.5f) * 2f;
    }
}
