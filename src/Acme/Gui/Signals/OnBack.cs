using Zenject;

namespace Acme.Gui.Signals
{
    // Closes the top window (NavigationStack).
    public class OnBack : Signal<OnBack>
    {
    }
}
