/*
 * Animates one confetti piece after Setup: it spins in a random direction while moving from posA,
 * with x heading toward posA.x + 2·posB.x and y following a sine arc of height posB.y. It destroys
 * itself once timer passes 1.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class SFXConfettiLevel : MonoBehaviour
{
	Vector2 posA;
	Vector2 posB;
	float sign;

	public void Setup(Vector2 a, Vector2 b)
	{
		posA = a;
		posB = b;

		int rand = UnityEngine.Random.Range(0, 2);
		sign = rand == 0 ? 1 : -1;

		transform.position = posA;
		transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));

		speed = UnityEngine.Random.Range(0.5f, 0.7f);
		ready = true;
	}

	bool ready;
	float timer;
	float speed = 1;
	void Update()
	{
		if (ready == false) return;

		timer += Time.deltaTime * speed;
		transform.eulerAngles += new Vector3(0, 0, Time.deltaTime * 120 * sign);

		var sin = Mathf.Sin(timer * Mathf.PI);

		if (timer > 1.5f)
			Destroy(gameObject);

		transform.position = new Vector2(Mathf.Lerp(posA.x, posA.x + 2 * posB.x, timer * 0.5f), posA.y + sin * posB.y);
	}


}
