using UnityEngine;

public class TutorialLine : MonoBehaviour 
{
    public SpriteRenderer pencil;
    Color from;
    Color to;
    LineRenderer lr;

    public bool zone;

    // Use this for initialization
    void Start () 
    {
        lr = GetComponent<LineRenderer>();

        from = lr.material.color;
        to = from - new Color(0,0,0,1);
    }
	
	// Update is called once per frame
	void Update () 
    {
        // With zone set the line fades out as the pencil grows opaque; otherwise it fades in.
        lr.material.color = Color.Lerp(from, to, zone ? pencil.color.a : 1-pencil.color.a);
    }
}
