/*
 * Holds a level number and name for a menu button, and in the editor gives its Image a fixed level
 * icon.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Serializable = System.SerializableAttribute;
using Attribute = System.Attribute;
using UnityEngine.Serialization;

public class LevelButton : MonoBehaviour {

	[FormerlySerializedAs("levelIndex")]
	public int levelNumber;
	public string levelName;

	void OnValidate()
	{
		var sprite = (Sprite)Resources.Load("Sprites/4K/Interface/Menu/icon_lvl_01");		
		// A missing resource leaves the current sprite in place.
		if (sprite != null) {
			GetComponent<Image>().sprite = sprite;
		}
	}

}
