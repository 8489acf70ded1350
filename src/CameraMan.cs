/*
 * Follows the tagged Character, or an assigned target, in each LateUpdate. It eases x and y toward
 * the target with SmoothStep, stepping by damping times frame time.
 */
using UnityEngine;

public class CameraMan : MonoBehaviour
{
	public Transform target;
	public float horizontalDamping = 3f;
	public float verticalDamping = 3f;
	public float distance = 60f;

	void Start()
	{
		if ( target == null ) {
			GameObject player = GameObject.FindGameObjectWithTag( "Character" );
			target = player == null ? null : player.transform; 
		}
	}
	
	void LateUpdate()
	{
		if ( !target ) return;
		Vector3 camPosition = transform.position;

		Vector3 targetPosition = target.position;
		if ( horizontalDamping > 0 ) {
			targetPosition.x = Mathf.SmoothStep ( camPosition.x, targetPosition.x, horizontalDamping*Time.deltaTime );
		}
		if ( verticalDamping > 0 ) {
			targetPosition.y = Mathf.SmoothStep ( camPosition.y, targetPosition.y, verticalDamping*Time.deltaTime );
		}

		// This leaves z at -distance whatever the target's depth: target z 5 and distance 60 give
		// 5 - 65 = -60.
		targetPosition.z -= distance + target.position.z;
		
		transform.position = targetPosition;
	}
}
