/*
 * Creates a render texture, binds it to the renderer's material as _OffsetMap, and each frame
 * redraws it with pass 0 of a material built from the Custom/NoiseTexGen shader. Any failure in
 * Start leaves mat null, so Update then does nothing.
 */
using UnityEngine;

public class NoiseTexGen : MonoBehaviour {
	[SerializeField]
	private int NoiseWidth = 4;
	[SerializeField]
	private int NoiseHeight = 128;

	private RenderTexture noiseTexture;
	private Material mat;
	/// <summary>
	/// Static, so the shader lookup happens once and is shared by every instance.
	/// </summary>
	private static Shader noiseShader;
	
	private void Start() {
		noiseTexture = new RenderTexture(NoiseWidth, NoiseHeight, 0);

		if (noiseTexture == null) {
			Debug.Log("NoiseTexGen: couldn't create texture");
			return;
		}

		noiseTexture.autoGenerateMips = false;
		noiseTexture.wrapMode = TextureWrapMode.Repeat;

		Renderer rend = gameObject.GetComponent<Renderer>();
		if (rend != null) {
			Material material = rend.material;
			if (material != null) {
				material.SetTexture("_OffsetMap", noiseTexture);
			} else {
				Debug.Log("NoiseTexGen: Couldn't find material of renderer " + rend);
				return;
			}
		} else {
			Debug.Log("NoiseTexGen: Couldn't find renderer of object " + gameObject);
			return;
		}

		if (noiseShader == null) {
			noiseShader = Shader.Find("Custom/NoiseTexGen");
		}
		if (noiseShader != null) {
			mat = new Material(noiseShader);
		} else {
			Debug.Log("NoiseTexGen: Couldn't find shader NoiseTexGen");
		}
	}

	private void Update() {
		if (mat == null)
			return;

		// The blit overwrites the whole texture, so its previous contents need not be kept.
		noiseTexture.DiscardContents();
		Graphics.Blit(null, noiseTexture, mat, 0);
	}

	private void OnDestroy() {
		if (noiseTexture != null) {
			noiseTexture.Release();

			DestroyImmediate(noiseTexture);
			noiseTexture = null;
		}
	}
}
