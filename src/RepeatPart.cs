/*
 * Manages one repeating scenery piece. It can measure its own width, report where the next piece
 * should join, and move so its left edge sits at a given point. It hands itself back to
 * RepeatManager once its visual right end scrolls off the left of the camera view.
 */
using UnityEngine;

public class RepeatPart : PoolActive<RepeatPart>
{
	/// <summary>
	/// The width of the background
	/// </summary>
	[SerializeField] private float width;
	/// <summary>
	/// The width of the background that we want to display visually (not used for physics)
	/// </summary>
	public float visualWidth;
	public RepeatManager.Layer layer = RepeatManager.Layer.Main;

	[Button(nameof(CalculateFromBounds))] public ButtonCallback calculateFromBounds;


	public void CalculateFromBounds ()
    {
		// Bounds extents are half sizes, so doubling them gives the full width, and the visual
		// width is reset to match.
		width = gameObject.GetBounds().extents.x * 2f;
		visualWidth = width;
	}

	private void OnDrawGizmosSelected ()
    {
		Vector3 center = transform.position;
		Vector3 halfExtent = Vector3.zero;
		halfExtent.x = visualWidth / 2f;

		Gizmos.color = Color.red;
		Gizmos.DrawLine(center - halfExtent, center + halfExtent);

		halfExtent.x = width / 2f;

		Gizmos.color = Color.green;
		Gizmos.DrawLine(center - halfExtent, center + halfExtent);
	}
	public Vector3 StitchPoint { get
        {
			Vector3 worldPosition = transform.position;
			worldPosition.x += width / 2f;
			return worldPosition;
        } }
	public Vector3 VisualEnd
    {
        get
        {
			Vector3 worldPosition = transform.position;
			worldPosition.x += visualWidth / 2f;
			return worldPosition;
		}
		
    }
	/// <summary>
	/// The position marks the left edge: with width 10, StitchAt at x 20 centres the part at 25 and
	/// puts its StitchPoint at 30.
	/// </summary>
	public void StitchAt(Vector3 position)
	{
		position.x += width / 2f;
		transform.position = position;
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}
	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
	
	private void Update ()
    {
	    if(RepeatManager.Instance == null) return;

		Vector3 end = VisualEnd;
		Camera camera = RepeatManager.Instance.camera;
		Vector3 viewportEnd = camera.WorldToViewportPoint(end);

		bool pooled;

		// In front of the camera the viewport x shows whether the end is left of the view; for a
		// point behind the camera, world x is compared with the camera's x instead.
		if (viewportEnd.z > 0)
        {
			pooled = viewportEnd.x < 0;
		}
		else
		{
			pooled = camera.transform.position.x > end.x;
		}

		if (pooled)
        {
			RepeatManager.Instance.PoolPart(this);
		}
	}
}
