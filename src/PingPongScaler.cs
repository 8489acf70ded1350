/*
 * Scales this object uniformly back and forth between start and target, and resets the scale to
 * start when disabled.
 */
using UnityEngine;

public class PingPongScaler : MonoBehaviour {
	public float start = 0f;
	public float target = 1f;
	public float speed = 1f;

	void Start () {
		transform.localScale = new Vector3 (start, start, start);
	}
	
	void Update () {
		// With start 0, target 1 and speed 1, at time 1.5 s PingPong(1.5, 1) gives 0.5, so the
		// scale is 0.5.
		float s = start + Mathf.PingPong (Time.time * speed, (target - start));
		transform.localScale = new Vector3 (s, s, s);
	}

	void OnDisable () {
		transform.localScale = new Vector3 (start, start, start);
	}
}
