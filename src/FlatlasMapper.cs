/*
 * Derives an animation name and frame number from a sprite's name and turns them into a prefab
 * path and an object path. Results are cached per sprite until Clear is called. GetSpriteInfo
 * returns null for a null sprite or for a name whose frame part fails to parse.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlatlasMapper
{

	private static Dictionary<Sprite, FlatlasSpriteEventInfo> spriteInfos = new Dictionary<Sprite, FlatlasSpriteEventInfo>();

	public static void Clear()
	{
		spriteInfos.Clear();

	}

	public static FlatlasSpriteEventInfo GetSpriteInfo(Sprite sprite)
	{
		if (sprite == null) {
			return null;
		}

		if (!spriteInfos.ContainsKey(sprite)) {
			try {
				FlatlasOriginalSpriteInfo originalInfo = new FlatlasOriginalSpriteInfo(sprite);

				FlatlasSpriteEventInfo info = new FlatlasSpriteEventInfo(originalInfo);
				spriteInfos.Add(sprite, info);
				return info;
			} catch (System.Exception) {
				return null;
			}

		} else {
			return spriteInfos[sprite];
		}
	}

}

public class FlatlasOriginalSpriteInfo
{
	public Sprite Original;
	public string AnimationName;
	public int Frame;


	public FlatlasOriginalSpriteInfo(Sprite original)
	{
		this.Original = original;
		// A full match splits into four parts: empty, name, frame, empty. The greedy first group
		// ends before the last '0' that has three characters after it, so "Run0004" gives "Run"
		// and "0004", and Frame becomes 4. A name with no match stays as one piece and falls back
		// to frame 1.
		var result = System.Text.RegularExpressions.Regex.Split(original.name, "^(.+)(?=0...)(.+)$");
		if (result.Length != 4) {
			AnimationName = original.name;
			Frame = 1;
		} else {
			AnimationName = result[1];

			// A name such as "Run0abc" gives "0abc", which fails to parse and throws.
			if (!int.TryParse(result[2], out Frame))
				throw new System.Exception("Could not parse frames of " + original.name);
		}

	}


}

public class FlatlasSpriteEventInfo
{
	public string PrefabPath;
	public string ObjectPath;

	public FlatlasSpriteEventInfo(FlatlasOriginalSpriteInfo info)
	{
		// "Run" frame 4 gives "Run/4" and "Run Frame 4".
		PrefabPath = info.AnimationName + "/" + info.Frame;
		ObjectPath = info.AnimationName + " Frame " + info.Frame;
	}

}
