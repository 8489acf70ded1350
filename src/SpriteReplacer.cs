/*
 * At Awake, replaces the object's SpriteRenderer with a MeshRenderer and MeshFilter that draw the
 * same sprite geometry. If the first child is named after the object plus " (Alpha)", that child's
 * sprite is merged into a second submesh with its own material, and the child is then destroyed.
 * The sprite's tint goes into the vertex colors. A second UV set carries a random value per object
 * and each vertex's normalized height. The mesh and string builders are static and shared by every
 * instance.
 */
using UnityEngine;

public class SpriteReplacer : MonoBehaviour
{
	static MeshBuilder meshBuilder;
	static System.Text.StringBuilder stringBuilder;
	static string AlphaPostfix = " (Alpha)";

	/// <summary>
	/// Scratch vectors shared across instances; the z parts of tmpPosition and tmpUV are never
	/// written and stay 0.
	/// </summary>
	static Vector2 tmpInPosition = Vector2.zero;
	static Vector3 tmpPosition = Vector3.zero;
	static Vector3 tmpUV = Vector3.zero;
	static Vector2 tmpNormUV = Vector2.zero;
	void Awake ()
	{
		if (meshBuilder == null) {
			meshBuilder = new MeshBuilder ();
		}
		if (stringBuilder == null) {
			stringBuilder = new System.Text.StringBuilder ();
		}

		stringBuilder.Length = 0;
		stringBuilder.Append (gameObject.name);
		stringBuilder.Append (AlphaPostfix);
		// Recognizes the alpha child only by its exact name; with no children the check is false
		// and only one submesh is built.
		var twoSprites = gameObject.transform.childCount > 0 && stringBuilder.ToString () == gameObject.transform.GetChild (0).name;
		var spriteRenderer = gameObject.GetComponent<SpriteRenderer> ();
		var sprite = spriteRenderer.sprite;

		// A renderer without a sprite is left in place and nothing is converted.
		if (sprite == null) {
			return;
		}

		var material = spriteRenderer.material;
		material.mainTexture = sprite.texture;

		var spriteRendererAlpha = spriteRenderer;
		var spriteAlpha = sprite;
		var materialAlpha = material;

		int verticesCount = sprite.vertices.Length;
		int trianglesCount = sprite.triangles.Length;
		int verticesAlphaCount = 0;
		int trianglesAlphaCount = 0;

		float scaleX = 1;

		// The SpriteRenderer is destroyed later, so a horizontal flip is kept by mirroring every
		// vertex x instead.
		if (spriteRenderer.flipX) {
			scaleX = -1;
		}

		if (twoSprites) {
			spriteRendererAlpha = gameObject.transform.GetChild (0).GetComponent<SpriteRenderer> ();
			spriteAlpha = spriteRendererAlpha.sprite;
			verticesAlphaCount = spriteAlpha.vertices.Length;
			trianglesAlphaCount = spriteAlpha.triangles.Length;
			materialAlpha = spriteRendererAlpha.material;
			materialAlpha.mainTexture = spriteAlpha.texture;
			meshBuilder.SetSubmeshCount (2);
		} else {
			meshBuilder.SetSubmeshCount (1);
		}


		float min_x = sprite.bounds.min.x; // x == 0
		float max_x = sprite.bounds.max.x; // x == 1
		float min_y = sprite.bounds.min.y; // y == 0
		float max_y = sprite.bounds.max.y; // y == 1
		float diff_y = max_y - min_y;

		// The builder is shared, so it is cleared before each object's mesh is built.
		meshBuilder.Clear ();
		int verticesCountTotal = verticesCount + verticesAlphaCount;
		meshBuilder.GrowIfNeededVertices (verticesCountTotal);
		meshBuilder.GrowIfNeededUVs (verticesCountTotal);
		meshBuilder.GrowIfNeededUVs2 (verticesCountTotal);
		meshBuilder.GrowIfNeededColors (verticesCountTotal);
		meshBuilder.GrowIfNeededIndices (verticesCount, 0);
		
		// One random value per object, written to the x of every vertex's second UV, lets a shader
		// vary the look between objects.
		tmpNormUV.x = Random.Range (-999.9f, 999.9f);
		
		if (twoSprites) {
			meshBuilder.GrowIfNeededIndices (verticesAlphaCount, 1);

			// The height range widens to cover both sprites, so the normalized height of the alpha
			// vertices uses the same frame as the main sprite.
			min_x = Mathf.Min (min_x, spriteAlpha.bounds.min.x);
			max_x = Mathf.Max (max_x, spriteAlpha.bounds.max.x);
			min_y = Mathf.Min (min_y, spriteAlpha.bounds.min.y);
			max_y = Mathf.Max (max_y, spriteAlpha.bounds.max.y);
		}

		// The main renderer's color is given to every vertex, including the vertices of the alpha
		// sprite.
		var color32 = (Color32)spriteRenderer.color;
		
		for (int i = 0; i < verticesCount; i++) {
			tmpInPosition = sprite.vertices [i];
			tmpPosition.x = tmpInPosition.x * scaleX;
			tmpPosition.y = tmpInPosition.y;
			meshBuilder.Vertices.Add (tmpPosition);
			tmpUV.x = sprite.uv [i].x;
			tmpUV.y = sprite.uv [i].y;
			meshBuilder.UVs.Add (tmpUV);
			// Second UV y is the vertex height relative to min_y; for min_y -1, a range of 2 and y
			// 0, it is 0.5.
			tmpNormUV.y = InverseLerpFaster (min_y, max_y, diff_y, tmpPosition.y);
			meshBuilder.UVs2.Add (tmpNormUV);
			meshBuilder.Colors.Add (color32);
		}
		
		for (int i = 0; i < trianglesCount; i++) {
			meshBuilder.SubMeshIndices [0].Add (sprite.triangles [i]);
		}
		
		if (twoSprites) {
			for (int i = 0; i < verticesAlphaCount; i++) {
				tmpInPosition = spriteAlpha.vertices [i];
				tmpPosition.x = tmpInPosition.x * scaleX;
				tmpPosition.y = tmpInPosition.y;
				meshBuilder.Vertices.Add (tmpPosition);
				tmpUV.x = spriteAlpha.uv [i].x;
				tmpUV.y = spriteAlpha.uv [i].y;
				meshBuilder.UVs.Add (tmpUV);
				tmpNormUV.y = InverseLerpFaster (min_y, max_y, diff_y, tmpPosition.y);
				meshBuilder.UVs2.Add (tmpNormUV);
				meshBuilder.Colors.Add (color32);
			}
			
			for (int i = 0; i < trianglesAlphaCount; i++) {
				// Alpha vertices follow the main ones in the buffer, so their indices are shifted
				// by verticesCount; with 4 main vertices, alpha index 2 becomes 6.
				meshBuilder.SubMeshIndices [1].Add (verticesCount + spriteAlpha.triangles [i]);
			}
		}
		
		var mesh = meshBuilder.CreateMesh (sprite.name, MeshTopology.Triangles);
		
		// A GameObject can hold only one Renderer, so the SpriteRenderer has to be removed
		// immediately before a MeshRenderer can be added.
		GameObject.DestroyImmediate (spriteRenderer);
		
		var meshRenderer = gameObject.AddComponent<MeshRenderer> ();
		
		if (twoSprites) {
			meshRenderer.materials = new Material[] { material, materialAlpha };
		} else {
			meshRenderer.sharedMaterial = material;
		}
		
		meshRenderer.receiveShadows = false;
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.Object;
		meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		
		var meshFilter = gameObject.AddComponent<MeshFilter> ();
		
		meshFilter.mesh = mesh;
		
		// Passing true releases the CPU-side copy after upload, so the mesh can no longer be read
		// or edited from script.
		mesh.UploadMeshData (true);
		
		if (twoSprites) {
			Destroy (gameObject.transform.GetChild (0).gameObject);
		}
	}
	
	/// <summary>
	/// Divides by a difference worked out in advance instead of subtracting the bounds for each
	/// vertex.
	/// </summary>
	float InverseLerpFaster (float a, float b, float difference, float value)
	{
		return (value - a) / difference;
	}
}
