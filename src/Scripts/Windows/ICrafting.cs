using Acme.Gui.Interfaces;

namespace Survival.Interfaces
{
    // A panel of the crafting window (CraftingManager), found by Uid.
    public interface ICrafting : IPanel
    {
    }
}
