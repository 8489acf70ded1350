/*
 * Moves a RectTransform to a marker's spot in a UI Text, then swaps the marker for a replacement
 * string. Start runs this once; later calls do nothing once the marker is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PositionInText : MonoBehaviour
{
	public Text text;
	public string textAnchor = "<ANCHOR>";
	public string replacementString = string.Empty;

	public RectTransform toPosition;

	string originalText;

	[Button("Position")]
	public ButtonCallback position;

	void Start()
	{
		Position();
	}

	void OnValidate()
	{
	}

	public void Position()
	{
		int anchorIndex = text.text.IndexOf(textAnchor);
		// No marker means nothing is moved or replaced.
		if (anchorIndex < 0)
			return;
		string replacedText = text.text.Replace(textAnchor , replacementString);
		int replacementLength = replacementString.Length;
		var textgen = new TextGenerator(replacedText.Length);
		textgen.Populate(replacedText, text.GetGenerationSettings(text.rectTransform.rect.size));
		var pre = textgen.GetCharactersArray()[anchorIndex];
		// Text before the marker keeps its indices after the replacement, so these two characters
		// bracket the inserted string.
		var post = textgen.GetCharactersArray()[anchorIndex + replacementLength];
		// Averaging both cursor positions finds the replacement's centre, converted from pixels to
		// units.
		Vector2 midpoint = ((pre.cursorPos + post.cursorPos))/2.0f/text.pixelsPerUnit;
		midpoint.y -= text.fontSize / 2;

		toPosition.anchoredPosition = midpoint;

		Debug.LogFormat("MiddleChar '{4}' [{5}], fontsize={6}; #chers={7}, vertices={8}\nCalculated Position at {0} / {1} || extents {2} / {3}", midpoint.x, midpoint.y, toPosition.sizeDelta.x, toPosition.sizeDelta.y, text.text[anchorIndex], anchorIndex, text.fontSize, text.text.Length, text.cachedTextGenerator.vertexCount);

		text.text = replacedText;
	}
}
