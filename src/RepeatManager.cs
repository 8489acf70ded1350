/*
 * Keeps each layer of repeating scenery filled ahead of the camera by recycling parts. Start
 * finds, per layer, the active part whose stitch point lies furthest along x. Update checks each
 * such frontmost part against the camera. When one comes near enough, it moves a random pooled
 * part of that layer to the stitch point and makes it the new frontmost. PoolPart returns parts to
 * their layer's pool for later reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityDebugger;

public class RepeatManager : SingletonBehavior<RepeatManager>
{
	public enum Layer
	{
		Background1, Background2, Background3, Main, Foreground1, Foreground2, Sky, Background4
	}

	/// <summary>
	/// Per-layer list of z values that successively stitched parts cycle through.
	/// </summary>
	[System.Serializable]
	public struct LayerVariations
	{
		public Layer layer;
		public float[] zValues;

		public int currentIndex {get;private set;}
		public float currentZ
		{
			get
			{
				// The index wraps, so with three z values an index of 4 reads zValues[1].
				return zValues[currentIndex % zValues.Length];
			}
		}

		public void NextIndex()
		{
			currentIndex++;
		}
	}

	public bool onlyMainLayer;

	public Camera camera {
		get {
			return MainCamera.Instance;
		}
	}

	/// <summary>
	/// Inactive parts per layer, waiting to be stitched in.
	/// </summary>
	Dictionary<Layer, LinkedList<RepeatPart>> pool;
	/// <summary>
	/// Per layer, the part furthest along x; new parts are stitched at its stitch point.
	/// </summary>
	Dictionary<Layer, RepeatPart> frontmost;

	/// <summary>
	/// Copies of layerVariations keyed by layer; their indices advance here, not in the public
	/// array, and a later entry for the same layer replaces an earlier one.
	/// </summary>
	Dictionary<Layer, LayerVariations> variations;
	public LayerVariations[] layerVariations;

	public float lookAhead = 1.5f;

	/// <summary>
	/// Parts picked this frame; frontmost and the pools are changed from this list only after the
	/// loop over frontmost has finished.
	/// </summary>
	List<RepeatPart> newLeads = new List<RepeatPart>();

	void OnDrawGizmosSelected()
	{
		if(frontmost != null) {
			var background = frontmost[Layer.Main];
			foreach(var layer in frontmost) {
				if(layer.Value == null) continue;
				var vp = MainCamera.Instance.WorldToViewportPoint(layer.Value.StitchPoint);
				var p = MainCamera.Instance.ViewportToWorldPoint((Vector2)vp, background.transform.position.z);
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(p, layer.Value.StitchPoint);
				Gizmos.DrawSphere(p, 3f);
			}
		}
	}

	void Start()
	{
		var layers = (Layer[])System.Enum.GetValues(typeof(Layer));

		pool = new Dictionary<Layer, LinkedList<RepeatPart>>(layers.Length);
		frontmost = new Dictionary<Layer, RepeatPart>(layers.Length);
		variations = new Dictionary<Layer, LayerVariations>(layers.Length);

		foreach (var l in layers) {
			pool[l] = new LinkedList<RepeatPart>();
			frontmost[l] = null;
		}

		ICollection<RepeatPart> parts = PoolActive<RepeatPart>.GetObjects();

		foreach (var p in parts) {
			var current = frontmost[p.layer];
			// Keeps the larger stitch x; on a tie the part seen first stays.
			if(current != null && p.StitchPoint.x <= current.StitchPoint.x)
				continue;
			frontmost[p.layer] = p;
		}

		foreach (var lv in layerVariations) {
			variations[lv.layer] = lv;
		}
	}

	public void PoolPart(RepeatPart part)
	{
		// The frontmost part must stay active, because its stitch point anchors the next part.
		Debugger.Assert(part != frontmost[part.layer], "frontmost RepeatPart of layer " + part.layer + " fell off the screen!");
		pool[part.layer].AddLast(part);
		part.Deactivate();
	}

	/// <summary>
	/// Right edge of the viewport; its world x at the Main part's depth is the threshold for the
	/// other layers.
	/// </summary>
	Vector2 mainViewThreshold = new Vector2(1f, 0f);

	public void Update()
	{
		newLeads.Clear();

		var cam = camera;

		var background = frontmost[Layer.Main];

		float mainX = cam.ViewportToWorldPoint(mainViewThreshold, background.transform.position.z).x;

		foreach (var p in frontmost) {

			if(p.Value == null || (onlyMainLayer && p.Key != Layer.Main))
				continue;
			var backPoint = p.Value.StitchPoint;

			bool pass;

			// Main, and parts whose stitch z is below the camera's z, compare x directly. Other
			// layers are mapped through the viewport onto the Main depth, so a parallax layer
			// advances when its seam would cross the right edge as seen at that depth.
			if(p.Key == Layer.Main || backPoint.z < cam.transform.position.z) {
				pass = cam.transform.position.x + lookAhead > backPoint.x;
			}
			else {
				var vp = cam.WorldToViewportPoint(backPoint);
				var backScreenPoint = cam.ViewportToWorldPoint((Vector2)vp, background.transform.position.z);
				pass = mainX > backScreenPoint.x;
			}
				
			if(pass) {
				var pool = this.pool[p.Key];
				if(pool.Count == 0) continue;
				// Random.Range with ints excludes the upper bound, so with 3 pooled parts
				// randIndex is 0 to 2 and the walk below stops on that node.
				int randIndex = Random.Range(0, pool.Count);
				var node = pool.First;
				while(randIndex-- > 0) node = node.Next;
				Vector3 stitch = p.Value.StitchPoint;

				// LayerVariations is a struct, so the advanced copy must be written back or the
				// index would never move.
				LayerVariations variation;
				if(variations.TryGetValue(p.Key, out variation)) {
					stitch.z = variation.currentZ;
					variation.NextIndex();
					variations[p.Key] = variation;
				}

				node.Value.StitchAt(stitch);
				newLeads.Add(node.Value);
			}
		}
		
		// At most one part per layer is added per frame, since each layer is visited once.
		foreach (var l in newLeads) {
			frontmost[l.layer] = l;
			pool[l.layer].Remove(l);
			l.Activate();
		}
	}
}
