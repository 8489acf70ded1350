/*
 * Starts the inherited fade-out when the left button is held while the mouse moves.
 */
using UnityEngine;

public class FadeOutUIOnDrag: FadeOutUI
{
	protected override void Update()
	{
		base.Update();

		if(faded)
            return;

		if(Input.GetMouseButton(0) && mouseDelta.magnitude > 0.1f)
		{
			StartCoroutine(fadeOut());
		}
	}
}
