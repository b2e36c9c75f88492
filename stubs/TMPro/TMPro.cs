// Stands in for TextMeshPro: the text components keep their text and its <link="id"> tags as linkInfo; nothing is laid out, so no link is ever under the pointer.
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
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
