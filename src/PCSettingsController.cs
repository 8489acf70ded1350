/*
 * Drives one settings row whose left and right buttons step an index through a list of options and
 * write the selected one into the content text. Start builds the list first, then hooks the
 * buttons. Only the Resolution type fills a list, from Screen.resolutions; Music and SoundEffects
 * leave the row unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityDebugger;


public class PCSettingsController : MonoBehaviour {
	public PCSettingsType type;

	public GameObject name;
	public GameObject buttonLeft;
	public GameObject buttonRight;
	public GameObject content;

	/// <summary>
	/// Kept between minIndex and maxIndex minus one, starting at zero.
	/// </summary>
	private int currentIndex;
	private int minIndex;
	private int maxIndex;

	public GameObject audioLinePrefab;


	public enum PCSettingsType {
		Music,
		SoundEffects,
		Resolution,
	}
	
	private Resolution[] resolutions;

	//Building the content and hooking up the buttons
	private void Start () {
		CreateContent();

		if (buttonLeft != null) {
			var btn = buttonLeft.GetComponent<Button>();
			if (btn!=null) {
				btn.onClick.AddListener(OnLeft);
			}
		}
		
		if (buttonRight != null) {
			var btn = buttonRight.GetComponent<Button>();
			if (btn!=null) {
				btn.onClick.AddListener(OnRight);
			}
		}
	}

	private void CreateContent(){
		if (content == null)
			return;

		var rectTransform = (RectTransform) content.transform;
		var containSize = rectTransform.rect.width;

		switch (type) {
			case PCSettingsType.Music:
				break;
			case PCSettingsType.Resolution:
				resolutions = Screen.resolutions;
				// maxIndex holds a count, so OnRight caps the index at Length minus one.
				maxIndex = resolutions.Length;

				//name
				if (name != null) {
					var txt = name.GetComponent<Text>();
					if (txt!=null) {
						txt.text = "Resolution";
					}
				}
				break;
			default:
				break;
		}
	}

	private void UpdateContent() {
		if (content == null)
			return;

		switch (type) {
			case PCSettingsType.Music:
				break;
			case PCSettingsType.Resolution:
				// Needs a Text component on content and a filled resolutions array, which only
				// CreateContent's Resolution case provides.
				content.GetComponent<Text>().text = resolutions[currentIndex].width + " x " + resolutions[currentIndex].height;
				break;
			default:
				break;
		}
	}

	public void OnLeft() {
		// Clamping at minIndex means pressing left on the first entry just shows it again.
		this.currentIndex = Mathf.Max(minIndex, currentIndex - 1);

		Debugger.Log("OnLeft: " + this.currentIndex);
		

		UpdateContent();
	}
	public void OnRight(){
		this.currentIndex = Mathf.Min(maxIndex -1, currentIndex + 1);

		UpdateContent();
	}
}
