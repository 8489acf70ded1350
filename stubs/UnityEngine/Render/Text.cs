// Stand-in for the engine's font and text-layout types (UnityEngine): a fixed-advance layout instead of real glyphs.
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }

    public class TextAsset : Object
    {
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float scaleFactor;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public sealed class TextGenerator
    {
        UICharInfo[] chars = new UICharInfo[0];

        public TextGenerator(int initialCapacity)
        {
        }

        public int vertexCount { get; private set; }

        // One line, every character half the font size wide, starting at the rect's left edge
        // (pixels, relative to the pivot); one extra entry for the cursor after the last character.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            str = str ?? "";
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            float advance = settings.fontSize * 0.5f * scale;
            float x = -settings.pivot.x * settings.generationExtents.x * scale;
            float y = (1f - settings.pivot.y) * settings.generationExtents.y * scale;
            chars = new UICharInfo[str.Length + 1];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i].cursorPos = new Vector2(x + i * advance, y);
                chars[i].charWidth = i < str.Length ? advance : 0f;
            }
            vertexCount = str.Length * 4;
            return true;
        }

        public UICharInfo[] GetCharactersArray()
        {
            return (UICharInfo[])chars.Clone();
        }
    }
}
