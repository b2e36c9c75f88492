using Acme.Gui.Interfaces;

namespace Survival
{
    // A panel of the HUD window (HudPanelManager).
    public interface IHud : IPanel
    {
    }
}
