// Stand-in for TextMesh Pro (TMPro): rich text without layout. A page is a fixed number of visible
// characters (tags left out); links come from <link="id">...</link> tags; a pointer's x is read
// as a column of the visible text.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public struct TMP_LinkInfo {
        internal string id;
        internal int linkTextfirstCharacterIndex;
        internal int linkTextLength;

        public string GetLinkID() {
            return id;
        }
    }

    public class TMP_TextInfo {
        public int pageCount;
        public TMP_LinkInfo[] linkInfo;
    }

    public class TMP_Text : Graphic {
        /// <summary>Visible characters on one page.</summary>
        private const int PAGE_LENGTH = 500;
        private static readonly Regex tag = new Regex("<[^<>]*>");
        private static readonly Regex link = new Regex("^<link=\"?([^\">]*)\"?>$");
        private TMP_TextInfo info;
        private string infoText;

        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
        public int pageToDisplay { get; set; } = 1;

        /// <summary>Kept up to date with the text, as the render would.</summary>
        public TMP_TextInfo textInfo {
            get {
                if (info == null || infoText != text) {
                    ForceMeshUpdate();
                }
                return info;
            }
        }

        public void ForceMeshUpdate() {
            infoText = text ?? "";
            var links = new List<TMP_LinkInfo>();
            int column = 0, last = 0;
            TMP_LinkInfo? open = null;
            foreach (Match m in tag.Matches(infoText)) {
                column += m.Index - last;
                last = m.Index + m.Length;
                Match l = link.Match(m.Value);
                if (l.Success) {
                    open = new TMP_LinkInfo { id = l.Groups[1].Value, linkTextfirstCharacterIndex = column };
                } else if (m.Value == "</link>" && open.HasValue) {
                    TMP_LinkInfo done = open.Value;
                    done.linkTextLength = column - done.linkTextfirstCharacterIndex;
                    links.Add(done);
                    open = null;
                }
            }
            int length = column + infoText.Length - last;
            info = new TMP_TextInfo {
                pageCount = System.Math.Max(1, (length + PAGE_LENGTH - 1) / PAGE_LENGTH),
                linkInfo = links.ToArray()
            };
        }
    }

    public class TextMeshProUGUI : TMP_Text {
    }

    public static class TMP_TextUtilities {
        /// <summary>The index in textInfo.linkInfo of the link at column position.x of the visible
        /// text, else -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) {
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            int column = (int)position.x;
            for (int i = 0; i < links.Length; i++) {
                if (column >= links[i].linkTextfirstCharacterIndex
                    && column < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) {
                    return i;
                }
            }
            return -1;
        }
    }
}
