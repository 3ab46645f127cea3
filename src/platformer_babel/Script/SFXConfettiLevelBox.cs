/*
 * Explode works once, starting a coroutine that spawns confetti at this transform in ten bursts
 * 0.05 s apart. Each piece gets the sprite, a random scale and palette colour, and a mostly
 * background sorting layer. It also gets an SFXConfettiLevel driver whose Setup receives a random
 * sideways-and-upward offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SFXConfettiLevelBox : MonoBehaviour
{
    public Sprite sprite;
    public float height;
    public float minScale;
    public float maxScale;

    bool exploded;

    public void Explode()
    {
        if (exploded) return;
        StartCoroutine(ExplodeCoroutine());
        exploded = true;
    }

    IEnumerator ExplodeCoroutine()
    {
        int counter = 10;
        for (int i = 0; i < counter; i++)
        {
            // Integer Random.Range excludes its upper bound, so rand is 10 to 49, and halving
            // gives 5 to 24 pieces per burst.
            int rand = Random.Range(10, 50) / 2;
            for (int j = 0; j < rand; j++)
            {
                InstantiateConfetti();
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    void InstantiateConfetti()
    {
        GameObject confetti = new GameObject();
        confetti.name = "confettiParticle";
        confetti.transform.localScale = Vector3.one * Random.Range(minScale, maxScale);

        SpriteRenderer render = confetti.AddComponent<SpriteRenderer>();
        render.sprite = sprite;

        confetti.layer = 9;

        int rand = Random.Range(0, 10);
        // One roll in ten puts a piece on the foreground layer.
        render.sortingLayerName = rand == 0 ? "foreground" : "background";

        rand = Random.Range(0, 5);
        var colors = new List<Color>()
        {
            new Color(0.73f, 0.156f, 1f),
            new Color(1f, 0.847f, 0.058f),
            new Color(0.925f, 0.525f, 0.298f),
            new Color(0.47f, 0.839f, 0.937f),
            new Color(0.525f, 0.874f, 0.533f)
        };

        render.color = colors[rand];
        var script = confetti.AddComponent<SFXConfettiLevel>();
        // The x component is the sine of a random angle, between -1 and 1; after normalising with
        // y 0.5, the vector is scaled to between half of height and all of it.
        var posB = new Vector2(Mathf.Sin(Random.Range(-1f, 1f) * Mathf.PI), 0.5f).normalized * height * Random.Range(0.5f, 1f);
        script.Setup(transform.position, posB);
    }
}
