/*
 * When the entering collider or its direct parent has a BoatController, puts that boat in water on
 * boatLine and deactivates this trigger's GameObject.
 */
using UnityEngine;

public class EnterWaterTrigger : MonoBehaviour {
	public HorizontalLine boatLine;

	private void OnTriggerEnter(Collider collider) {
		if (boatLine != null) {
			BoatController boat = collider.GetComponent<BoatController>();
			if (boat == null && collider.transform.parent != null) {
				boat = collider.transform.parent.GetComponent<BoatController>();
			}
			if (boat != null) {
				boat.EnterWater();
				boat.LakeLine = boatLine;
				gameObject.SetActive(false);
			}
		}
	}
}
