using System;
using UnityEngine;

namespace Assets.Resources.Scripts.Utils
{
    public static class HelpingUtil
    {
        public static float doubleToFloat(double value)
        {
            return (float)value;
        }

        /// <summary>
        /// "RRGGBBAA", e.g. "1E1E1EA0".
        /// </summary>
        public static Color hexToColor(string hex)
        {
            return new Color(hexByte(hex, 0), hexByte(hex, 2), hexByte(hex, 4), hexByte(hex, 6));
        }

        private static float hexByte(string hex, int start)
        {
            return Convert.ToInt32(hex.Substring(start, 2), 16) / 255f;
        }

        /// <summary>
        /// Russian plural ending for count: 1, 21 give one; 2-4, 22-24 give few; 0, 5-20, 25-30
        /// give many.
        /// </summary>
        public static string getCorrectPostfix(this int count, string one, string few, string many)
        {
            int lastTwo = Math.Abs(count) % 100;
            int last = lastTwo % 10;
            if (lastTwo >= 11 && lastTwo <= 14)
            {
                return many;
            }
            if (last == 1)
            {
                return one;
            }
            if (last >= 2 && last <= 4)
            {
                return few;
            }
            return many;
        }

        /// <summary>
        /// Starts every paragraph (non-empty line) with a tab and drops the empty lines and spaces
        /// at the end, so answers appended after the text keep an even gap.
        /// </summary>
        public static string addTabulatingAndRemoveEmptyFromEnd(this string text)
        {
            string[] lines = text.Replace("\r", string.Empty).TrimEnd().Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                lines[i] = line.Length == 0 ? line : "\t" + line;
            }
            return string.Join("\n", lines);
        }
    }
}
