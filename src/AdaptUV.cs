/*
 * Each frame rewrites the mesh UVs as offset plus the UVs cached in Start scaled by extent, so
 * (1,1) with offset (0.5,0) and extent (0.5,0.5) becomes (1,0.5).
 */
using UnityEngine;

using UnityEngine.Events;

public class AdaptUV : MonoBehaviour {

	// Use this for initialization
	void Start () {

		var mesh = GetComponent<MeshFilter>().mesh;
		initialUVs = mesh.uv;

	}
	
	// Update is called once per frame
	void Update () {
		var mesh = GetComponent<MeshFilter>().mesh;

		var vertices = mesh.vertices;
		var newUVs = new Vector2[vertices.Length];

		for (var i = 0; i < newUVs.Length; i++)
		{
			newUVs[i].x = offset.x + initialUVs[i].x * extent.x;
			newUVs[i].y = offset.y + initialUVs[i].y * extent.y;
		}

		mesh.uv = newUVs;

	}

	private Vector2[] initialUVs;

	public Vector2 offset = Vector2.zero;
	public Vector2 extent = Vector2.one;
}
