/*
 * Two localization contracts: text lookup by key, and reading, setting or cycling the current
 * language.
 */
using Acme.Localization.Enums;

namespace Acme.Localization.Interfaces
{
    public interface ILocalization
    {
        string Get(string key);
    }

    public interface ILocalizationLanguage
    {
        Language CurrentLanguage { get; set; }
        void NextLanguage();
    }
}
