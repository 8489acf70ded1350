/*
 * Localizes a UI Text's string once on Awake, applying the localization's font override and size
 * scale, and exposes that string through a cached property.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Platform;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class LocalizeText : MonoBehaviour
{
	public Localization localization;

	Text _uiTtext;
	String _text;

	Text uiTtext {
		get {
			if (_uiTtext) return _uiTtext;
			return _uiTtext = GetComponent<Text>();
		}
	}

	public String text {			
		get { 
			// Cached by Awake or the first read; later reads never relocalize.
			if (_text == null) 
				return _text = Localize();
			return _text;
		}
	}

	void Awake()
	{
		_text = Localize();
	}

	public string Localize()
	{
		if (localization != null) {
			var overide = localization.GetFontOverride();
			if (overide.font != null)
				uiTtext.font = overide.font;
			// The size is scaled and then rounded, e.g. size 20 at scaleFactor 1.5 becomes 30.
			uiTtext.fontSize = Mathf.RoundToInt(uiTtext.fontSize * overide.scaleFactor);
			string localized = localization.Localize (uiTtext.text);
			uiTtext.text = localized;
			return localized;
		} else {
			// With no localization set, the Text's existing string is returned unchanged.
			return uiTtext.text;
		}
	}
}
