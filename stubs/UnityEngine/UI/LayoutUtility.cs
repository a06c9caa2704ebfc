// Stand-in for Unity UI's LayoutUtility (UnityEngine.UI; the Unity engine is not here): the preferred height of a
// text's rect, measured with a fixed character width and line height, since no font is here.
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace UnityEngine.UI
{
    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            if (rect == null) return 0f;
            string s = rect.GetComponent<TMP_Text>()?.text ?? rect.GetComponent<Text>()?.text;
            return s == null ? 0f : TextMetrics.Height(s, rect.rect.width);
        }
    }

    // A font size of 36 with characters half as wide: rich-text tags take no room, lines wrap at the rect's width.
    internal static class TextMetrics
    {
        const float CharWidth = 18f, LineHeight = 36f;

        static string Visible(string s) { return Regex.Replace(s ?? "", "<[^>]*>", ""); }

        internal static float Width(string s)
        {
            float widest = 0f;
            foreach (string line in Visible(s).Split('\n')) widest = Math.Max(widest, line.Length * CharWidth);
            return widest;
        }

        internal static float Height(string s, float width)
        {
            string visible = Visible(s);
            if (visible.Length == 0) return 0f;
            int lines = 0;
            foreach (string line in visible.Split('\n'))
                lines += width <= 0f ? 1 : Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width));
            return lines * LineHeight;
        }
    }
}
