using UnityEngine;

public class ApplyForceTriggerArea : MonoBehaviour {

	public float strength;

	public Vector3 direction = Vector3.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	void OnTriggerStay(Collider other)
	{
		// This runs every physics step while inside. direction is not normalized, so its length
		// also scales the force.
		other.attachedRigidbody.AddForce (direction * strength);
	}
}
