using Acme.Gui.Interfaces;

namespace Acme.Gui.Abstractions
{
    // A window whose view holds panels (the HUD).
    public abstract class AbstractPanelWindowPrefab : AbstractWindowPrefab, IPanelContainer
    {
        public abstract void Attach(IPanel panel);

        public abstract void Detach(IPanel panel);
    }
}
