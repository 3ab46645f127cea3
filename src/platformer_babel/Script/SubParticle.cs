/*
 * The static SpawnParticle creates small sprite particles, tracks them in allParticles and stops
 * creating them past the limit. Each particle flies a ballistic arc from its spawn point while
 * shrinking. It removes itself from the list and is destroyed when it gets tiny, passes two
 * seconds, or overlaps an active level collider.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SubParticle : MonoBehaviour
{
    public static SubParticle instance;
    public static List<SubParticle> allParticles;

    static int particleLimit = 500;

    float scale;

    Vector2 a;
    Vector2 b;
    Vector2 c;

    float timer;
    float speedMultiplier;

    float angle;

    public static void SpawnParticle(Vector2 spawnPoint, Vector2 dir, float scale_, Sprite sprite, int layer)
    {
        if (allParticles == null) allParticles = new List<SubParticle>();
        // The check is strictly greater than, so the list can reach 501 entries before spawning
        // stops.
        if (allParticles.Count > particleLimit) return;
        var gameObject = new GameObject();
        gameObject.layer = layer;
        var spriteRendererFlag = gameObject.AddComponent<SpriteRenderer>();
        spriteRendererFlag.sprite = sprite;
        var particle = gameObject.AddComponent<SubParticle>();
        particle.Spawn(spawnPoint, dir, scale_);
        allParticles.Add(particle);
    }

    public void Spawn(Vector2 spawnPoint, Vector2 dir, float scale_)
    {
        scale = scale_ * Random.Range(.2f, 1f);

        transform.localScale = scale * Vector3.one;

        transform.position = spawnPoint;
        a = spawnPoint;

        speedMultiplier = Random.Range(.8f, 1.2f);
        angle = Random.Range(45f, 90f) * Mathf.Deg2Rad;
        c = dir;
    }


    void Update()
    {
        timer += Time.deltaTime;
        float speed = 5 * speedMultiplier;
        // Only the sign of c.x matters: the particle launches 45 to 90 degrees above horizontal
        // toward that side, at speed 4 to 6, under gravity 9.8.
        transform.position = a + new Vector2(speed * timer * Mathf.Cos(angle) * Mathf.Sign(c.x), speed * timer * Mathf.Sin(angle) - 9.8f / 2 * Mathf.Pow(timer, 2));
        transform.localScale = Vector3.one * Mathf.Lerp(scale, scale * .3f, timer);

        bool isOverGeometry = false;
        if (LevelManager.activeGeometry != null && LevelManager.activeGeometry.levelColliders.Where(x => x.OverlapPoint(transform.position)).Any())
            isOverGeometry = true;

        // Scale lerps to 0.3 of its starting value over one second, so the 0.1 cutoff fires only
        // when the start was below about 0.33; otherwise the two-second limit or a collider hit
        // ends the particle.
        if (transform.localScale.x < .1f || timer > 2 || isOverGeometry)
        {
            if (allParticles != null) allParticles.Remove(this);
            Destroy(gameObject);
        }
    }
}
