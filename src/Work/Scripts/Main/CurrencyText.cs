/*
 * Slides a currency label and its icon, the text's first child, as the text grows. It keeps their
 * starting anchored positions and recomputes both offsets from the character count every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyText : MonoBehaviour 
{
    public float deltaPerCharacter_self;
    public float deltaPerCharacter_icon1;
    public float deltaPerCharacter_icon10;

    Text text;
    RectTransform currencyIcon;

    Vector2 img;
    Vector2 txt;

	// Use this for initialization
	void Start () 
    {
        text = GetComponent<Text>();
        currencyIcon = transform.GetChild(0).GetComponent<RectTransform>(); 

        // These base positions are kept, so each frame offsets from the start rather than adding
        // to the last frame's shift.
        txt = text.rectTransform.anchoredPosition;
        img = currencyIcon.anchoredPosition;

        Reposition();
	}
	
    void Reposition()
    {
        int chars = text.text.ToCharArray().Length;

        text.rectTransform.anchoredPosition = new Vector2(txt.x - chars * deltaPerCharacter_self,txt.y);
        currencyIcon.anchoredPosition = new Vector2(img.x + GetRatio(chars*1f),img.y);

    }

	// Update is called once per frame
	void Update () 
    {
        Reposition();
	}

    /// <summary>
    /// Linear in character count, fitted so 1 character gives icon1 and 10 give icon10. For
    /// example, icon1 = 2 and icon10 = 20 give a slope of 2 and an intercept of 0.
    /// </summary>
    float GetRatio(float f)
    {
        float deltaPerCharacter_max = (deltaPerCharacter_icon10/10f - deltaPerCharacter_icon1/1f) / (-.9f);
        float deltaPerCharacter_min = deltaPerCharacter_icon1 - deltaPerCharacter_max;

        float realDelta = f*deltaPerCharacter_min + deltaPerCharacter_max;

        return realDelta;
    }
}
