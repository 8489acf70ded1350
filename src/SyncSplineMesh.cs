/*
 * Copies settings from a SplineMeshHill on the parent, or else the grandparent, to the
 * SplineMeshHill on this object, then rebuilds the mesh. It always shares the parent's spline and
 * split mode. The chosen side decides whether it covers the parent's segment range or the part
 * before or after it. Optional flags add texture, sprite-sheet region, UV scale and offset, XY
 * scale, inset and UV flip settings. It runs at Start and from the inspector button.
 */
using UnityEngine;
using UnityDebugger;

[RequireComponent(typeof(SplineMeshHill))]
public class SyncSplineMesh : MonoBehaviour 
{

	public enum Side
	{
		Both,
		Left,
		Right
	}

	public Side side;
	public bool syncTexture = true;
	public bool syncUVScale = false;
	public bool syncXYScale = false;
	public bool syncInsets = true;
	public bool syncUVFlip = true;

	[Button("SyncParameters", "Sync parameters to parent.SplineMeshHill")]
	public ButtonCallback syncParameters;

	SplineMeshHill mesh;
	SplineMeshHill parentMesh;

	void Start () 
	{
		SyncParameters();
	}
	

	public void SyncParameters()
	{
		parentMesh = transform.parent == null ? null : transform.parent.GetComponent<SplineMeshHill>();

		if(parentMesh == null)
		{
			// Falls back to the grandparent. If neither has the component, it returns without
			// changes, and it warns only when this object is not a prefab.
			parentMesh = transform.parent == null || transform.parent.parent == null ? null : transform.parent.parent.GetComponent<SplineMeshHill>();
			if(parentMesh == null)
			{
				if(!gameObject.IsPrefab())
					Debugger.LogWarning(this.GetPath() + " didn't find SplineMeshHill in parent " + transform.parent, this);
			
				return;
			}
		}

		mesh = GetComponent<SplineMeshHill>();
		mesh.spline = parentMesh.spline;
		mesh.splitMode = parentMesh.splitMode;

		switch (side)
		{
		  // Example with a parent range of 0.3–0.7: Both gives 0.3–0.7, Left gives 0–0.3, and
		  // Right gives 0.7–1.
		  case Side.Both:
			  mesh.segmentStart = parentMesh.segmentStart;
			  mesh.segmentEnd = parentMesh.segmentEnd;
			  break;

			case Side.Left:
			  mesh.segmentStart = 0;
			  mesh.segmentEnd = parentMesh.segmentStart;
			  break;

			case Side.Right:
			  mesh.segmentStart = parentMesh.segmentEnd;
			  mesh.segmentEnd = 1;
				break;	
		}	

		if(syncTexture)
		{
			mesh.HillTexture = parentMesh.HillTexture;

			mesh.SpritesheetSprite.IsInUse = parentMesh.SpritesheetSprite.IsInUse;
			mesh.SpritesheetSprite.MinX = parentMesh.SpritesheetSprite.MinX;
			mesh.SpritesheetSprite.MaxX = parentMesh.SpritesheetSprite.MaxX;
			mesh.SpritesheetSprite.MinY = parentMesh.SpritesheetSprite.MinY;
			mesh.SpritesheetSprite.MaxY = parentMesh.SpritesheetSprite.MaxY;
			// Materials are refreshed at once because the texture and sprite region changed. The
			// geometry is rebuilt only by the final UpdateMesh, after all fields are copied.
			mesh.ForceUpdateMaterials();
		}

		if(syncUVScale)
		{
			mesh.uvScale   = parentMesh.uvScale;
			mesh.uvXOffset = parentMesh.uvXOffset;
			mesh.uvYOffset = parentMesh.uvYOffset;
		}

		if(syncXYScale)
		{
			mesh.xyScale   = parentMesh.xyScale;
		}

		if(syncInsets)
		{
			mesh.DisbaleUVInsetX = parentMesh.DisbaleUVInsetX;
			mesh.DisbaleUVInsetY = parentMesh.DisbaleUVInsetY;
		}

		if(syncUVFlip)
		{
			mesh.FlipUVX = parentMesh.FlipUVX;
		}

		mesh.UpdateMesh();
	}
}
