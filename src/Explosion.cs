/*
 * Offsets each particle randomly, moves it by a fixed random step every frame and shrinks it by
 * 10% until its scale is 0.2 or less, then destroys it.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
	private Vector3 translation;

	void Start() {
		transform.position += new Vector3(UnityEngine.Random.value * 2, UnityEngine.Random.value * 2, -1);
		translation = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
	}

	void Update () {
		transform.position +=  translation;
		if(transform.localScale.x > 0.2)
			transform.localScale *= 0.9f;
		else
			Destroy(this.gameObject);
	}
}
