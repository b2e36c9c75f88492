// Stands in for TextMeshPro: the text components keep their text and its <link="id"> tags as linkInfo; nothing is drawn.
// The layout a link's hit test reads is plain: the visible characters (the tags left out) lie in one row of equal widths across the text's RectTransform world rect.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        string _text = "";
        public virtual string text
        {
            get => _text;
            set
            {
                _text = value ?? "";
                textInfo.linkInfo = Regex.Matches(_text, "<link=[\"']?([^\"'>]*)[\"']?>").Select(m => new TMP_LinkInfo(m.Groups[1].Value)).ToArray();
            }
        }
        public float fontSize = 36;
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        readonly string _id;
        internal TMP_LinkInfo(string id) => _id = id;
        public string GetLinkID() => _id ?? "";
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            var parts = Regex.Split(text.text, "(<[^>]*>)");
            int visible = parts.Where(p => !p.StartsWith("<")).Sum(p => p.Length);
            if (visible == 0 || position.y < corners[0].y || position.y > corners[2].y)
                return -1;
            int at = (int)Math.Floor((position.x - corners[0].x) / (corners[2].x - corners[0].x) * visible), seen = 0, link = -1, inside = -1;
            foreach (var part in parts)
            {
                if (part.StartsWith("<link"))
                    inside = ++link;
                else if (part == "</link>")
                    inside = -1;
                else if (!part.StartsWith("<") && at >= seen && at < (seen += part.Length))
                    return inside;
            }
            return -1;
        }
    }
}
