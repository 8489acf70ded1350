/*
 * Serializable classes that mirror a sprite-sheet JSON layout with a frames array and a meta
 * block. CreateFromJSON parses the text with JsonUtility and then fills a lookup from each frame's
 * filename to its sprite record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TSCUtilities 
{

	[Serializable]
	public class FrameSize
	{
		public int w;
		public int h;
		
		public FrameSize() { }
	}

	[Serializable]
	public class FramePivot
	{
		public float x;
		public float y;
		
		public FramePivot() { }
	}

	[Serializable]
	public class FrameDimension
	{
		public int x;
		public int y;
		public int w;
		public int h;

		public FrameDimension() { }

		public override string ToString ()
		{
			return "x:" + x + " y:" + y + " w:" + w + " h:" + h;
		}
	}

	[Serializable]
	public class SingleSprite
	{
		/// <summary>
		/// Used as the dictionary key, so it has to be unique across frames.
		/// </summary>
		public string filename;
		public FrameDimension frame;
		public bool rotated;
		public bool trimmed;
		public FrameDimension spriteSourceSize;
		public FrameSize sourceSize;
		public FramePivot pivot;

	}
	
	[Serializable]
	public class MetaData
	{
		public string app;
		public string version;
		public string image;
		public string format;
		public FrameSize size;
		public string scale;
		public string smartupdate;
	}

	[Serializable]
	public class SpritesheetData
	{
		public SingleSprite[] frames;
		public MetaData meta;

		/// <summary>
		/// JsonUtility does not fill dictionaries, so this stays empty after parsing until
		/// CreateFromJSON builds it from frames.
		/// </summary>
		public Dictionary<string, SingleSprite> sprites;
	}

	public static SpritesheetData CreateFromJSON(string jsonString)
	{
		SpritesheetData data = JsonUtility.FromJson<SpritesheetData>(jsonString);
		data.sprites = new Dictionary<string, SingleSprite>();
		
		for(int i = 0; i < data.frames.Length; i++)
		{
			// Dictionary.Add throws ArgumentException if two frames share a filename.
			data.sprites.Add(data.frames[i].filename, data.frames[i]);
		}
		
		return data;
	}
}
