/*
 * Works like NoiseTexGen but draws with the Custom/NoiseTexGenRepeating shader, or with
 * OverrideShader when one is assigned. Start creates the render texture, hands it to the
 * renderer's material as _OffsetMap and builds mat; if any step fails mat stays null and Update
 * skips the per-frame blit of pass 0.
 */
using UnityEngine;

public class NoiseTexGenRepeating : MonoBehaviour {
	[SerializeField]
	private Shader OverrideShader;
	[SerializeField]
	private int NoiseWidth = 4;
	[SerializeField]
	private int NoiseHeight = 128;

	private RenderTexture noiseTexture;
	private Material mat;
	private static Shader noiseShader;
	
	private void Start() {
		noiseTexture = new RenderTexture(NoiseWidth, NoiseHeight, 0);

		if (noiseTexture == null) {
			Debug.Log("NoiseTexGen: couldn't create texture");
			return;
		}

		noiseTexture.autoGenerateMips = false;
		noiseTexture.wrapMode = TextureWrapMode.Repeat;

		noiseTexture.autoGenerateMips = false;

		Renderer rend = gameObject.GetComponent<Renderer>();
		if (rend != null) {
			// Reading material gives this renderer its own material instance, so setting
			// _OffsetMap does not touch other objects that shared the original.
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
			noiseShader = Shader.Find("Custom/NoiseTexGenRepeating");
		}
		Shader shader = noiseShader;
		if (OverrideShader != null) {
			// An override is this instance's own; the static field keeps the default shader.
			shader = OverrideShader;
		}
		if (shader != null) {
			mat = new Material(shader);
		} else {
			Debug.Log("NoiseTexGen: Couldn't find shader NoiseTexGen");
		}
	}

	private void Update() {
		if (mat == null)
			return;

		noiseTexture.DiscardContents();
		Graphics.Blit(null, noiseTexture, mat, 0);
	}

	private void OnDestroy() {
		// Frees the texture's GPU memory, destroys the texture object, then clears the field.
		if (noiseTexture != null) {
			noiseTexture.Release();

			DestroyImmediate(noiseTexture);
			noiseTexture = null;
		}
	}
}
