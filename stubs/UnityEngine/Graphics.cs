// Stand-in for the Unity engine: colours, canvases and a plain text measure (a full-width
// character is one font size wide, any other half). Not Unity's code; only what the scripts call.
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color green => new Color(0, 1, 0, 1);
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Only #RRGGBB parses here; Unity's also accepts #RGB, #RGBA, #RRGGBBAA and colour
            // names such as red.
            if (htmlString == null || htmlString.Length != 7 || htmlString[0] != '#'
                || !int.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, null, out int rgb)) return false;
            color = new Color((rgb >> 16) / 255f, (rgb >> 8 & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1);
            return true;
        }
    }

    public class Canvas : MonoBehaviour
    {
        public static void ForceUpdateCanvases()
        {
            foreach (VerticalLayoutGroup group in EngineLoop.behaviours.OfType<VerticalLayoutGroup>().ToArray())
                if (group.isLive) group.Rebuild();
        }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
    }

    public class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings) =>
            str.Sum(c => IsFullWidth(c) ? settings.fontSize : settings.fontSize / 2f);

        static bool IsFullWidth(char c) =>
            c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6));
    }
}
