/*
 * A window view that panels can be attached to.
 */
namespace Acme.Gui.Interfaces
{
    public interface IPanelContainer : IWindowPrefab
    {
        void Attach(IPanel panel);
    }
}
