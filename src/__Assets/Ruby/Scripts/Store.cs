/*
 * Runs the store screen: each frame the content eases toward a slider target, the background
 * scrolls with it, and the down button and gradients fade with the scroll position. Without a
 * MasterFlow instance, it remembers this scene and loads build index 0 instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Store : MonoBehaviour {
    public RawImage background;
    public RectTransform content;
    public RectTransform slider;
    public Transform downButton;

    public Image bottomGradient;
    public Image topGradient;

    void Awake () {
        if (MasterFlow.instance == null) {
            MasterFlow.lastLoadedScene = SceneManager.GetActiveScene ().buildIndex;
            SceneManager.LoadScene (0);
            return;
        }
    }

    void Start () {
        slider.anchoredPosition = content.anchoredPosition;
    }

    void Update () {
        // The background offset follows the content height, scaled by the uv width; for example,
        // width 1 and content y 600 give a uv y of about -1.
        float uvMod = -0.00166f * background.uvRect.width;
        background.uvRect = new Rect (background.uvRect.x, uvMod * content.anchoredPosition.y, background.uvRect.width, background.uvRect.height);

        //slider
        content.anchoredPosition = Vector2.Lerp (content.anchoredPosition, slider.anchoredPosition, Time.deltaTime * 10);

        //hide down button when at the bottom
        downButton.localScale = Vector2.one * Mathf.Lerp (downButton.localScale.x, content.anchoredPosition.y + 150f > content.sizeDelta.y * 0.5f ? 0f : 1f, Time.deltaTime * 8);

        bottomGradient.color = new Color (1, 1, 1, downButton.localScale.x * 0.9f);
        topGradient.color = new Color (1, 1, 1, Mathf.Lerp (topGradient.color.a, content.anchoredPosition.y > 20f ? 0.9f : 0f, Time.deltaTime * 6));
    }

    public void ScrollToBottom () {
        // Only moves the target; Update eases the content there.
        slider.anchoredPosition = new Vector2 (slider.anchoredPosition.x, slider.sizeDelta.y);
    }
}
