using UnityEngine;

namespace Acme.Helpers
{
    // Shows a flags enum as a list of toggles in the editor; nothing at runtime.
    public class EnumFlagsListAttribute : PropertyAttribute
    {
    }
}
