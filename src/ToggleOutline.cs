/*
 * Shows the child "Outline" renderer when shaping starts or outlines are requested, and hides it
 * one second after shaping ends or outlines are hidden. Without that child no listeners are
 * registered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToggleOutline : MonoBehaviour {
    Renderer outlineRenderer;
    Coroutine disableRendererRoutine;

    void Start () {
        var trans = transform.Find("Outline");
        if(trans) {
            outlineRenderer = trans.gameObject.GetComponent<Renderer>();

            var gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
            gc.shapingStarted.AddListener(ShowOutline);
            gc.shapingDone.AddListener(HideOutline);

            gc.showOutlines.AddListener(ShowOutline);
            gc.hideOutlines.AddListener(HideOutline);
        }
    }

    public void ShowOutline() {
        outlineRenderer.enabled = true;
        // Cancels a pending delayed hide so it cannot switch off an outline that was just shown.
        if (disableRendererRoutine != null) {
            StopCoroutine(disableRendererRoutine);
        }
    }

    public void HideOutline() {
        if (isActiveAndEnabled) {
            // if we hide right away, the outline line can be dragged off the object, which looks ugly
            if (disableRendererRoutine != null) {
                StopCoroutine(disableRendererRoutine);
            }
            disableRendererRoutine = StartCoroutine(DisableRenderer());
        } else {
            // An inactive or disabled component cannot start a coroutine, so the outline is hidden
            // at once.
            outlineRenderer.enabled = false;
        }
    }

    IEnumerator DisableRenderer() {
        // Keeps the outline visible for one second before turning it off.
        yield return new WaitForSeconds(1.0f);
        disableRendererRoutine = null;
        outlineRenderer.enabled = false;
    }
}
