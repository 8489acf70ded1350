/*
 * Starts the inherited fade-out when the left button is released after almost no mouse movement.
 */
using UnityEngine;

public class FadeOutUIOnTap: FadeOutUI
{
    protected override void Update()
    {
        base.Update();

        if (faded)
            return;

        if (Input.GetMouseButtonUp(0) && mouseDelta.magnitude < 0.01f)
        {
            StartCoroutine(fadeOut());
        }
    }
}
