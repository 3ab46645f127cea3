/*
 * Adds its own WaterCurve spanning 0.3 units either side of this object at wake-up. Each frame it
 * eases a smoothed progress value toward that curve's current water rise, and slides the sprite
 * between two local heights. Once progress reaches one, the sprite keeps dropping.
 */
using System.Linq;
using UnityEngine;

public class MoverCork : MonoBehaviour
{
	public Transform waterLevelLimitAnchor;
	public Transform sprite;

	public float localPosA;
	public float localPosB;

	float posX;
	WaterCurve curve;
	public bool hasSunk;
	float bufferedProgress;

	void Awake()
	{
		curve = gameObject.AddComponent<WaterCurve>();

		curve.minX = transform.position.x - .3f;
		curve.maxX = transform.position.x + .3f;
		curve.minY = transform.position.y;
		var result = Physics2D.Raycast(transform.position, Vector2.up, 12f);
		// The curve's ceiling sits 0.43 below the first collider within 12 units straight up; with
		// no hit it is the absolute height 12.
		curve.maxY = result.collider == null ? 12f : result.point.y - .43f;

		posX = 0;
	}


	public float BudgeProgress()
	{
		return (Mathf.Abs(curve.GetWaterLevel() - transform.position.y)) / (Mathf.Abs(transform.position.y - waterLevelLimitAnchor.position.y));
	}

	void Update()
	{
		bufferedProgress = Mathf.Lerp(bufferedProgress, BudgeProgress(), Time.deltaTime * 2);

		if (bufferedProgress >= 1) hasSunk = true;

		if (hasSunk == false)
			sprite.localPosition = Vector2.Lerp(sprite.localPosition, new Vector2(posX, Mathf.Min(sprite.localPosition.y, Mathf.Lerp(localPosA, localPosB, bufferedProgress))), Time.deltaTime * 10);
		else
			sprite.localPosition -= Vector3.up * Time.deltaTime * 4;
				
	}
}
