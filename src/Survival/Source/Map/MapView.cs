/*
 * Map window prefab. Unlisten does nothing, Attach gives a panel this object's transform, and
 * Detach asks the panel to detach itself.
 */
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;

namespace Survival.Map
{
    public class MapView : AbstractWindowPrefab
    {
        public override void Unlisten()
        {
        }

        public void Attach(IPanel panel)
        {
            panel.Attach(transform);
        }

        public void Detach(IPanel panel)
        {
            panel.Detach();
        }
    }
}
