/*
 * Moves a screen-space cursor with an analog stick. Subclasses supply the raw stick in GetStick,
 * and UpdateCursor shapes it with a power curve, optionally smooths it, scales it by screen height
 * and frame time, and adds it to cursorScreenPosition.
 */
using UnityEngine;

public abstract class StickMouse : CursorInput
{
	public int controllerID;
	public Platform.PlatformThresholds inputValues;

	protected abstract void GetStick(ref Vector2 stick);

	public float moveSpeed = 1f;
	public float smoothingPower = 2f;

	private Vector2 stick = Vector2.zero;
	private Vector2 oldStick = Vector2.zero;

	public override int cursorId
	{
		// Controller 2 gives cursor id 32.
		get { return controllerID + StickCursorModule.POINTER_ID_OFFSET; }
	}

	protected override bool UpdateCursor()
	{
		GetStick(ref stick);

		// The power curve keeps the sign: with smoothingPower 2, a deflection of -0.5 becomes
		// -0.25.
		stick.x = Mathf.Pow(System.Math.Abs(stick.x), smoothingPower) * System.Math.Sign(stick.x);
		stick.y = Mathf.Pow(System.Math.Abs(stick.y), smoothingPower) * System.Math.Sign(stick.y);

		if (inputValues != null)
		{
			stick.x = inputValues.input.SmoothRaw(oldStick.x, stick.x, Time.unscaledDeltaTime);
			stick.y = inputValues.input.SmoothRaw(oldStick.y, stick.y, Time.unscaledDeltaTime);
			// oldStick advances only when inputValues is set, holding the previous smoothed value
			// for SmoothRaw.
			oldStick.Set(stick.x, stick.y);
		}

		// With moveSpeed 1, full deflection moves one screen height per second of unscaled time.
		float speed = moveSpeed * Screen.height * Time.unscaledDeltaTime;
		stick.x *= speed;
		stick.y *= speed;

		cursorScreenPosition.x += stick.x;
		cursorScreenPosition.y += stick.y;

		return stick.x != 0f || stick.y != 0f;
	}

	void OnDrawGizmos()
	{
		if (MainCamera.Instance == null)
			return;

		Vector3 worldPoint = mousePosition;
		worldPoint.z = 10f;
		worldPoint = MainCamera.Instance.ScreenToWorldPoint(worldPoint);
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(worldPoint, 0.3f);
	}

	protected override bool useClampedState
	{
		get { return false; }
	}
}
