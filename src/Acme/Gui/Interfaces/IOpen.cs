namespace Acme.Gui.Interfaces
{
    // A window that takes a value when it opens (called before Show/Listen).
    public interface IOpen<T>
    {
        void Open(T value);
    }
}
