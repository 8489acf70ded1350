/*
 * Cursor module gathering SwitchControllerMouse components, yet reporting itself unsupported.
 */
using UnityEngine;

public class StickCursorModule : CursorInputModule
{
	/// <summary>
	/// Added to controllerID in StickMouse.cursorId.
	/// </summary>
	public const int POINTER_ID_OFFSET = 30;

	protected override CursorInput[] GetInputModules()
	{
		return GetComponents<Platform.Switch.SwitchControllerMouse>();
	}

	public override bool IsModuleSupported()
	{
		return false;
	}
}
