/*
 * Opens the configured link in the system browser when clicked.
 */
using UnityEngine;

public class ButtonLink : MonoBehaviour 
{
    public string link;

	public void OnClick()
    {
        Application.OpenURL(link);
    }
}
