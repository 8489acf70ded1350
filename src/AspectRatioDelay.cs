/*
 * Each time the object is enabled, this picks a delay from the screen aspect ratio and starts a
 * coroutine that invokes delayFinished once the delay has passed. StartDelay restarts that wait
 * and CancelDelay stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityDebugger;

public class AspectRatioDelay : MonoBehaviour {

    public float delay4_3;
    public float delay16_9 = 1.5f;
    public float delay18_9 = 1.8f;

    float delay;

    public UnityEngine.Events.UnityEvent delayFinished;

    const float AR18_9 = 2.0f / 1;
    const float AR16_9 = 1.6842105f; // 160 / 95

    Coroutine routine;

    void OnEnable()
    {
        delay = 0.0f;

        var aspectRatio = (float)Screen.width / Screen.height;

        // For example, 2400x1080 gives 2.22 and uses delay18_9, 1920x1080 gives 1.78 and uses
        // delay16_9, and 1024x768 gives 1.33 and uses delay4_3. A ratio exactly on a threshold
        // falls into the lower band.
        if(aspectRatio > AR18_9) // 18 : 9 long screen
    	{
            delay = delay18_9;
        }
        else if(aspectRatio > AR16_9) // 16 : 9 long screen
        {
            delay = delay16_9;
        }
        else
        {
            delay = delay4_3;
        }
        
        Debugger.Log("Screen: " + Screen.width + " , " + Screen.height + " aR: " + aspectRatio + " d: " + delay);

        StartDelay();
    }

    public void StartDelay()
    {
        if (!this.isActiveAndEnabled)
            return;

        if (routine != null)
            StopCoroutine(routine);

        routine = StartCoroutine(RunDelay());
    }

    IEnumerator RunDelay()
    {
        yield return new WaitForSeconds(delay);

        routine = null;

        if(delayFinished != null)
            delayFinished.Invoke();
    }

    public void CancelDelay()
    {
        if (routine != null)
            StopCoroutine(routine);
    }
}
