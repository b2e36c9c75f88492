namespace Acme.Gui.Interfaces
{
    // A window that opens over the current one without hiding it.
    public interface IPopUp
    {
    }
}
