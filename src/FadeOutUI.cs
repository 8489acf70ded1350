using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the UI graphics on this object and its children out once, when a subclass decides the
/// player did what the UI asked for. Update keeps mouseDelta, the mouse's movement since the last
/// frame, for those decisions.
/// </summary>
public class FadeOutUI : MonoBehaviour
{
	[Tooltip("Seconds the fade takes (unscaled time, so it also runs while paused)")]
	public float fadeDuration = 0.5f;

	/// <summary>
	/// Set when the fade starts, so it starts only once.
	/// </summary>
	protected bool faded;

	protected Vector2 mouseDelta;

	private Vector2 lastMousePosition;

	void Start()
	{
		lastMousePosition = Input.mousePosition;
	}

	protected virtual void Update()
	{
		Vector2 mousePosition = Input.mousePosition;
		mouseDelta = mousePosition - lastMousePosition;
		lastMousePosition = mousePosition;
	}

	/// <summary>
	/// Lowers every graphic's alpha from its current value to 0 over fadeDuration, then disables
	/// the graphics so they no longer take pointer input.
	/// </summary>
	protected IEnumerator fadeOut()
	{
		faded = true;

		Graphic[] graphics = GetComponentsInChildren<Graphic>();
		float[] startAlphas = new float[graphics.Length];
		for (int i = 0; i < graphics.Length; i++)
		{
			startAlphas[i] = graphics[i].color.a;
		}

		float time = 0f;
		while (time < fadeDuration)
		{
			time += Time.unscaledDeltaTime;
			float factor = 1f - Mathf.Clamp01(time / fadeDuration);
			for (int i = 0; i < graphics.Length; i++)
			{
				SetAlpha(graphics[i], startAlphas[i] * factor);
			}
			yield return null;
		}

		for (int i = 0; i < graphics.Length; i++)
		{
			SetAlpha(graphics[i], 0f);
			graphics[i].enabled = false;
		}
	}

	static void SetAlpha(Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}
}
