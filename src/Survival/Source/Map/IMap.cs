namespace Acme.Gui.Interfaces
{
    // A panel of the map window.
    public interface IMap
    {
    }
}
