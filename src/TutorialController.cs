/*
 * Plays a repeating hill-bounce tutorial animation on a terraform point until the player has
 * dragged for at least minDurationToCancelTutorial or the character switches. While shaping is in
 * progress, StartHillBounce retries every 0.1 s; otherwise it runs one bounce, and each bounce
 * schedules the next after bounceEverySeconds. After bouncesWithoutHint bounces the drag-hint
 * variant plays. A drag start launches CancelTutorial, which, if the drag lasts long enough, stops
 * the bouncing, shows the terraform outline and hides the hint canvas. Ending the drag earlier
 * stops that timer.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour {

    public float minDurationToCancelTutorial = 0.5f;

    public Sprite PCDragHint, PCClickHint;

    TerraformPoint terraform;
    Animator animator;

    Character character;

    TerraformPoint lastTerraform;

    bool tutorialCancelled = false;
    bool showDragHint;
    int bounceCounter;
    public int bouncesWithoutHint = 2;
    public float bounceEverySeconds = 7;

    Image dragHintIcon;

    Coroutine hillBounceRoutine;
    Coroutine cancelRoutine;

	// Use this for initialization
	void Start () {

        terraform = GetComponent<TerraformPoint>();

        animator = GetComponent<Animator>();

        SingletonBehavior<GameController>.Instance.shapingStarted.AddListener(OnDragStarted);
        SingletonBehavior<GameController>.Instance.shapingDone.AddListener(OnDragFinished);
        SingletonBehavior<GameController>.Instance.pauseChanged.AddListener(OnPause);

        animator.enabled = false;

        character = GameObject.FindGameObjectWithTag("Character").GetComponent<Character>();
        character.switched.AddListener(ForceCancelTutorial);

        // The hint icon is optional; if either child is missing, dragHintIcon stays null.
        var canvas = transform.Find("Drag Hint Canvas");
        if (canvas != null)
        {
            var hintIcon = canvas.Find("Drag Hint Icon");
            if (hintIcon != null)
                dragHintIcon = hintIcon.GetComponent<Image>();
        }
    }

    public void OnDragStarted()
    {
        // Discards any cancel timer still running from an earlier drag, so only the current drag
        // counts.
        if (cancelRoutine != null)
            StopCoroutine(cancelRoutine);

        cancelRoutine = StartCoroutine(CancelTutorial());
    }
    
    public void OnDragFinished()
    {
        StopCoroutine(cancelRoutine);
    }

    public void ForceCancelTutorial()
    {
        tutorialCancelled = true;
    }

    public void OnPause(bool paused)
    {
        dragHintIcon.enabled = !paused;
    }

	public void StartHillBounce()
	{
        if (tutorialCancelled)
            return;

        if (SingletonBehavior<GameController>.Instance.IsShaping)
        {
            // The retry goes through Invoke by method name and repeats until shaping ends.
            Invoke("StartHillBounce", 0.1f);
        }
        else
        {
            if (hillBounceRoutine != null)
                StopCoroutine(hillBounceRoutine);

            hillBounceRoutine = StartCoroutine(RunHillBounce());
        }
    }
	
	// Update is called once per frame
	void Update ()
	{

	}

    IEnumerator RunHillBounce()
    {
        if(tutorialCancelled)
            yield break;
         
        animator.enabled = true;
		        
        // Tutorial2 plays once showDragHint is set, Tutorial1 before that.
        if (showDragHint)
            animator.SetTrigger("Tutorial2");
        else
            animator.SetTrigger("Tutorial1");

        // we need to wait a frame for the animation system to do it's job
        yield return null;

        // Read after the one-frame wait so the state reflects the triggered animation; the wait
        // adds 0.1 s beyond its length.
        AnimatorStateInfo _info = animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(_info.length + 0.1f);
        
        StopAnimator();
        
        // With the default of 2, the first two bounces play Tutorial1 and the third onward plays
        // Tutorial2.
        if (++bounceCounter >= bouncesWithoutHint)
            showDragHint = true;

        // Each bounce schedules the next; the tutorialCancelled check in StartHillBounce ends the
        // cycle.
        Invoke("StartHillBounce", bounceEverySeconds);

        hillBounceRoutine = null;
    }

    IEnumerator CancelTutorial()
    {
        //along the way cancel the visual feedback (bouncing arrows)
        float duration = 0f;
        // Time is summed only while the coroutine runs, and OnDragFinished stops it, so a drag
        // shorter than the minimum never cancels the tutorial.
        while (duration < minDurationToCancelTutorial)
        {
            yield return null;
            duration += Time.deltaTime;
        }
        
        tutorialCancelled = true;

        if (hillBounceRoutine != null)
            StopCoroutine(hillBounceRoutine);

        ShowTutorialOutline();

        StopAnimator();
    }

    public void ShowTutorialOutline()
    {
        terraform.ShowOutline();
    }
	
	public void HideTutorialOutline()
	{
        terraform.HideOutline();
	}

    public void ShowClickHint()
    {
    }

    /// <summary>
    /// Returns the TerraformPoint on the character's current spline, or null when there is no
    /// spline or it has no TerraformPoint.
    /// </summary>
    TerraformPoint GetCharacterTerraform()
    {
        Spline spline = character.Spline;
        if (spline == null)
            return null;

        TerraformPoint thisTerraform = spline.GetComponent<TerraformPoint>();
        if (thisTerraform == null)
            return null;

        return thisTerraform;
    }
    
    void StopAnimator()
    {
        animator.enabled = false;
        // Hides the whole object holding the hint icon, not only the icon.
        dragHintIcon.transform.parent.gameObject.SetActive(false);
    }
}
