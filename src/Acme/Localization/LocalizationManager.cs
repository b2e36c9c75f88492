/*
 * Loads one language's key-to-text table from Resources and answers lookups from it. Setting
 * CurrentLanguage to a new value reloads the table and then fires the language-changed signal, so
 * listeners read the new texts. The constructor loads the table for the enum's default value and
 * fires nothing.
 */
using System;
using System.Collections.Generic;
using Acme.Localization.Enums;
using Acme.Localization.Interfaces;
using Acme.Localization.Signals;
using UnityEngine;

namespace Acme.Localization.Controllers
{
    public class LocalizationManager : ILocalization, ILocalizationLanguage
    {
        private readonly LocalizationSignal.OnLanguageChanged _onLanguageChanged;
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private Language _language;

        public LocalizationManager(LocalizationSignal.OnLanguageChanged onLanguageChanged)
        {
            _onLanguageChanged = onLanguageChanged;
            Load();
        }

        public Language CurrentLanguage
        {
            get => _language;
            set
            {
                // Setting the same language does nothing: there is no reload and no signal.
                if (_language == value)
                    return;

                _language = value;
                Load();
                _onLanguageChanged.Fire();
            }
        }

        public void NextLanguage()
        {
            // Steps the underlying int and wraps by the number of enum values. With three values,
            // 2 becomes (2+1)%3 = 0.
            CurrentLanguage = (Language) (((int) _language + 1) % Enum.GetValues(typeof(Language)).Length);
        }

        // A key the table lacks comes back as the key.
        public string Get(string key)
        {
            return key != null && _texts.TryGetValue(key, out var text) ? text : key;
        }

        public string Get(string sheet, string key)
        {
            // Sheet-qualified keys are stored flat as "sheet.key" in the same table.
            return Get(sheet + "." + key);
        }

        public string GetText(string key, object[] values)
        {
            // A null array is swapped for an empty one, so a text with no placeholders comes back
            // unchanged.
            return string.Format(Get(key), values ?? Array.Empty<object>());
        }

        private void Load()
        {
            // Cleared first, so a missing table leaves every lookup returning its key rather than
            // the previous language's text.
            _texts.Clear();
            var table = Resources.Load<LocalizationTable>("Localization/" + _language);
            if (table == null)
                return;

            foreach (var entry in table.Entries)
            {
                // Indexer assignment: if a key appears twice, the last entry wins.
                _texts[entry.Key] = entry.Value;
            }
        }
    }
}
