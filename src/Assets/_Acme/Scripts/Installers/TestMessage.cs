/*
 * Draws a repeated red debug-build banner along the top and bottom edges of the screen on every
 * GUI pass. The sizes are computed once from the screen width at start, and the object is kept
 * across scene loads.
 */
namespace Installers {
    using UnityEngine;

    public class TestMessage: MonoBehaviour
    {
        private const string _text = "!DEBUGING BUILD! !DEBUGING BUILD! !DEBUGING BUILD! !DEBUGING BUILD! "
            + "!DEBUGING BUILD! !DEBUGING BUILD! !DEBUGING BUILD! !DEBUGING BUILD! !DEBUGING BUILD! ";

        private Rect _upRect;
        private Rect _downRect;
        private GUIStyle _style;
        private Vector2 _centerRight;

        private void Start() {
            // Scales relative to a 1024-pixel-wide screen: at 2048 pixels wide, k is 2, so the
            // band height and font size are both 60.
            var k = Screen.width / 1024f;
            var offset = 30 * k;
            _upRect = new Rect(0, 0, Screen.width, offset);
            // The bottom band starts a fixed 30 pixels above the screen bottom, while its height
            // is the scaled offset.
            _downRect = new Rect(0, Screen.height - 30, Screen.width, offset);
            _style = new GUIStyle();
            _style.normal.textColor = Color.red;
            _style.fontSize = (int)offset;

            // Keeps the object across scene loads so the banner stays on screen.
            DontDestroyOnLoad(this);
        }

        private void OnGUI() {
            GUI.Label(_upRect, _text, _style);
            GUI.Label(_downRect, _text, _style);
        }
    }
}
