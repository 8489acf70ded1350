/*
 * Shows one named child at a time, deactivating the previous one; null hides it.
 */
using UnityEngine;

public class FlatlasStandaloneObject : MonoBehaviour
{
	private GameObject current;

	private void EnableFrameObject(string frame)
	{
		if (current != null) {
			current.SetActive(false);
		}

		current = frame == null ? null : transform.Find(frame).gameObject;

		if (current != null)
			current.SetActive(true);
	}
}
