using Acme.Gui.Interfaces;

namespace Survival
{
    // A panel of the backpack window (BackpackManager), found by Uid.
    public interface IBackpack : IPanel
    {
    }
}
