using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cursor moved with a controller instead of the mouse. It answers the mouse part of Input
/// (mousePosition, GetMouseButton...) for one pointer, cursorId, so that a CursorInputModule and
/// the InputManager can treat it like a mouse. Subclasses move cursorScreenPosition in
/// UpdateCursor and answer the button queries; the base keeps the cursor inside the screen and
/// shows it with a Pointer from the PointerCanvas.
/// </summary>
public abstract class CursorInput : MonoBehaviour
{
	/// <summary>
	/// The cursors that are enabled now, in the order they were enabled.
	/// </summary>
	internal static readonly List<CursorInput> enabledCursors = new List<CursorInput>();

	/// <summary>
	/// Screen position in pixels, origin at the bottom left like Input.mousePosition.
	/// </summary>
	public Vector2 cursorScreenPosition;

	protected Pointer pointer;

	/// <summary>
	/// True while the cursor is held at the edge of the area it may move in.
	/// </summary>
	protected bool clamped;

	private Rect moveArea;

	public abstract int cursorId { get; }

	/// <summary>
	/// Whether the pointer takes its clamped look while the cursor is held at the edge.
	/// </summary>
	protected virtual bool useClampedState
	{
		get { return true; }
	}

	/// <summary>
	/// The cursor's position, as Input.mousePosition gives the mouse's (z is 0).
	/// </summary>
	public Vector3 mousePosition
	{
		get { return cursorScreenPosition; }
	}

	/// <summary>
	/// Starts in the middle of the screen with a new pointer from the PointerCanvas, if there is
	/// one.
	/// </summary>
	protected virtual void Start()
	{
		cursorScreenPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

		if (PointerCanvas.Instance != null)
		{
			pointer = PointerCanvas.Instance.GetNewPointer();
		}
	}

	void OnEnable()
	{
		enabledCursors.Add(this);
	}

	void OnDisable()
	{
		enabledCursors.Remove(this);

		if (pointer != null)
		{
			pointer.state = Pointer.State.None;
		}
	}

	void Update()
	{
		if (!HasController())
		{
			// Without a controller the cursor is hidden and stays where it was.
			if (pointer != null)
			{
				pointer.state = Pointer.State.None;
			}
			return;
		}

		if (UpdateCursor())
		{
			Clamp();
		}

		if (pointer != null)
		{
			pointer.transform.position = mousePosition;
			if (GetMouseButton(0))
			{
				pointer.state = Pointer.State.Down;
			}
			else
			{
				pointer.state = (clamped && useClampedState) ? Pointer.State.Clamped : Pointer.State.Normal;
			}
		}
	}

	/// <summary>
	/// Keeps the cursor inside the pointer's move area, or inside the screen without a pointer.
	/// </summary>
	private void Clamp()
	{
		if (pointer != null)
		{
			pointer.GetMoveArea(Screen.width, Screen.height, ref moveArea);
		}
		else
		{
			moveArea.Set(0f, 0f, Screen.width, Screen.height);
		}

		Vector2 wanted = cursorScreenPosition;
		cursorScreenPosition.x = Mathf.Clamp(wanted.x, moveArea.xMin, moveArea.xMax);
		cursorScreenPosition.y = Mathf.Clamp(wanted.y, moveArea.yMin, moveArea.yMax);
		clamped = cursorScreenPosition != wanted;
	}

	/// <summary>
	/// Whether a controller for this cursor is connected and in use.
	/// </summary>
	public abstract bool HasController();

	/// <summary>
	/// Moves cursorScreenPosition from the controller; true if it moved.
	/// </summary>
	protected abstract bool UpdateCursor();

	public abstract bool GetMouseButtonDown(int id);

	public abstract bool GetMouseButton(int id);

	public abstract bool GetMouseButtonUp(int id);
}
