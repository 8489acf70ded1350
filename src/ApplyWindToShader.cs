/*
 * Turns a wind direction and strength into two shader floats set on every material of the
 * renderer. Start caches the materials and applies zero wind. GetStrengthRange copies the main
 * camera's WindManager strength range into the input range of both maps, so wind strengths map
 * over that span.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(WindListener))]
[RequireComponent(typeof(SpriteReplacer))]
public class ApplyWindToShader : MonoBehaviour
{
	[ButtonAttribute("GetStrengthRange", "Get Strength Range")]
	public ButtonCallback getStrengthRange;

	Material[] materials;

	[HideInInspector]
	public float maxOffset = 0.2f;

	public MapFloat strengthToOffset = new MapFloat(0.0f, 15.0f, 0.2f, 0.2f);
	public MapFloat strengthToBaseOffset = new MapFloat(0.0f, 15.0f, 0.0f, 0.0f);

	float offsetFactor = 1.0f;

	void Start ()
	{
		var renderer = GetComponent<Renderer>();
		// These are shared material assets, so the floats set in ApplyWind reach every renderer
		// that uses them, not only this one.
		materials = renderer.sharedMaterials;

		ApplyWind(Vector3.right, 0.0f);
	}

	public void GetStrengthRange()
	{
		var windManager = Camera.main.GetComponent<WindManager>();
		if(windManager != null)
        {
			strengthToOffset.from[0] = windManager.strengthRange.x;
			strengthToOffset.from[1] = windManager.strengthRange.y;
			
			strengthToBaseOffset.from[0] = windManager.strengthRange.x;
			strengthToBaseOffset.from[1] = windManager.strengthRange.y;
		}
	}

	public void ApplyWind(Vector3 direction, float strength)
	{
		var offset = strengthToOffset.Map(strength);
		// The base offset follows the sign of the horizontal direction: x = -3 makes it negative,
		// and x = 0 keeps it positive because Mathf.Sign(0) is 1.
		var baseOffset = strengthToBaseOffset.Map(strength) * Mathf.Sign(direction.x);

		for(var i = 0; i < materials.Length; i++) {
			materials[i].SetFloat(ShaderProperyIDs._OffsetDistance, offset);
			materials[i].SetFloat(ShaderProperyIDs._BaseOffset, baseOffset);
		}
	}
}
