using UnityEngine;
using UnityDebugger;

///<summary>
/// Finally. A working one.
///</summary>
public class LimitVelocity : MonoBehaviour {

	//The actual max velocity, squared
	private float maxVelocitySquared;
	public float maxVelocity;

	//If true, the X axis will NOT be altered
	public bool verticalOnly;

	//If true, the Y axis will NOT be altered
	public bool horizontalOnly;

	Rigidbody body;

	//How quick should the object reach maximum velocity from a stand still
	//very high values could result in funny issues
	public float strength = 1;

	void Start(){
		body = GetComponent<Rigidbody>();

		if(body == null){
			// Without a Rigidbody the component disables itself, so FixedUpdate never runs.
			enabled = false;
		}

		// Squared once here so FixedUpdate can compare against sqrMagnitude without a square root.
		// Changing maxVelocity later does not update it.
		maxVelocitySquared = maxVelocity * maxVelocity;
	}

	void FixedUpdate(){
		var correction = Vector3.zero;

		//Force the axis.

		if(verticalOnly){
			Debugger.LogError("Not yet implemented! Please do so now. Thanks, Jordan! ;)");
		}
		else if(horizontalOnly){
			var deviation = Mathf.Abs(body.velocity.x);
			if(deviation > maxVelocity){
				// Pushes back against the excess only. An x of -7 with max 5 and strength 1 gives
				// a force of +2.
				correction.x = -Mathf.Sign(body.velocity.x) * ( deviation - maxVelocity ) * strength;
			}
		}
		//Force the total velocity and continue.
		else if(body.velocity.sqrMagnitude > maxVelocitySquared){
			// The force opposes the direction of travel and is scaled by how far the speed exceeds
			// the cap, times strength.
			correction = -1 * body.velocity.normalized * ( body.velocity.magnitude - maxVelocity) * strength ;
		}

		//Apply the resulting vector
		body.AddForce(correction);
	}


}
