/*
 * Each frame, enables the linked button only while in-app purchases are available, or always when
 * its StoreTag mode is not IAP. When disabled, this object's image is tinted darker and more
 * transparent than its starting color.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPButton : MonoBehaviour
{
    public Button button;
    private Image image;
    private StoreTag storeTag;
    private Color originalColor;
    private Color disabledColor;

    void Start ()
    {
        image = GetComponent<Image>();
        storeTag = button.GetComponent<StoreTag>();
        originalColor = image.color;
        // Subtracting the color darkens each channel by 0.1 and lowers alpha by 0.66. For example,
        // opaque white becomes (0.9, 0.9, 0.9, 0.34).
        disabledColor = originalColor - new Color(0.1f, 0.1f, 0.1f, 0.66f);
    }

    void Update ()
    {
        if (storeTag == null)
        {
            button.enabled = IAPManager.IAPEnabled();
        }
        else
        { 
            button.enabled = (IAPManager.IAPEnabled() || storeTag.mode != StoreTag.Mode.IAP);
        }
        
        image.color = button.enabled ? originalColor : disabledColor;
    }
}
