/*
 * ScriptableObject holding one language's texts as a serializable list of key/value pairs, which
 * LocalizationManager copies into a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Acme.Localization
{
    // One language's texts: Resources/Localization/<Language>.json
    [Serializable]
    public class LocalizationTable : ScriptableObject
    {
        public List<Entry> Entries = new List<Entry>();

        [Serializable]
        public class Entry
        {
            public string Key;
            public string Value;
        }
    }
}
