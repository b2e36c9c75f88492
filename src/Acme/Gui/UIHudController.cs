using UnityEngine;

namespace Acme.Gui
{
    // The scene's canvas root of the control views (HUD).
    public class UIHudController : MonoBehaviour
    {
    }
}
