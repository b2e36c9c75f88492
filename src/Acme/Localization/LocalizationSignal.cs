/*
 * Zenject signal fired after the language changes and its table has reloaded.
 */
namespace Acme.Localization.Signals
{
    public static class LocalizationSignal
    {
        public class OnLanguageChanged : Zenject.Signal<OnLanguageChanged> { }
    }
}
