using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// StopCharacterOnPointerDown is a component adds the ability to stop the character while touching any UI element .
/// </summary>
/// <remarks>
/// This is, for example, useful to stop the character when a button is pressed.
/// This should no longer be neccessary to use as Character (and ControlledCharacter) react to events they think are important.
/// </remarks>
[AddComponentMenu("Deprecated/StopCharacterOnPointerDown")]
public class StopCharacterOnPointerDown : MonoBehaviour, IPointerDownHandler
{
	private MoveOnSpline characterMovement;

	void Start()
	{
		// Expects exactly one object tagged Character that has a MoveOnSpline component when this
		// starts.
		characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
	}

	[Obsolete("Should not be neccesary, as MoveOnSplines listen to shaping and camera events instead")]
	public void OnPointerDown(PointerEventData data)
	{
		// Stops the character on any pointer down on this UI object, before the click itself is
		// handled.
		characterMovement.stop();
	}
}
