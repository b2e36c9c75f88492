using UnityEngine;

namespace Acme.Gui
{
    // The scene's canvas root of the interface views (windows, panels).
    public class UIHudInterface : MonoBehaviour
    {
    }
}
