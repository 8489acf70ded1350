/*
 * Drives one intro actor through animator triggers. GetPost fires the get-post trigger and swaps
 * the arm renderers once the Get Post state is reached. TeleportHome stops the spline mover and
 * sets it on a given point, and ActivateNextActor hands off to the next actor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IntroCharacterActing : MonoBehaviour
{
    public Renderer armWithPost;
    public Renderer armWithoutPost;

    public SplineAligned teleportTarget;

    public GameObject nextActor;

    Animator animator;
    MoveOnSpline mover;

    void Awake()
    {
        animator = GetComponent<Animator>();
        mover = GetComponent<MoveOnSpline>();
    }

    void Start()
    {
        if (armWithPost != null)
        {
            armWithPost.enabled = false;
        }
    }
	
    public void GetPost()
    {
        animator.SetTrigger("get post");
        StartCoroutine(WaitForPost());
    }
	
    IEnumerator WaitForPost()
    {
        var getPostState = Animator.StringToHash("Get Post");

        // Polls every frame on layer 0; if that state is never entered, the coroutine keeps
        // waiting and the arms never swap.
        while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != getPostState)
        {
            yield return null;
        }

        armWithoutPost.enabled = false;
        armWithPost.enabled = true;
    }

    public void TeleportHome()
    {
        mover.stop ();
        mover.Set(teleportTarget);
    }

	public void ActivateNextActor()
	{
        // An inactive actor is switched on; one that is already active is restarted with its start
        // trigger instead.
        if (!nextActor.gameObject.activeInHierarchy)
        {
            nextActor.gameObject.SetActive(true);
        }
        else
        {
            nextActor.GetComponent<Animator> ().SetTrigger ("start");
        }
	}
}
