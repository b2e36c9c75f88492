/*
 * Backs the saved-data contract with Unity's PlayerPrefs. Every call maps its key through the
 * virtual Key hook, so a subclass can prefix all keys at once. Objects travel as JsonUtility
 * strings. Missing keys read as 0, the empty string, false or default.
 */
using Acme.Cloud.DataService.Interfaces;
using UnityEngine;

namespace Acme.Cloud.DataService
{
    // Saved data kept on PlayerPrefs; objects as JsonUtility JSON.
    public class PlayerPrefsDataService : IDataService
    {
        public T GetObject<T>(string key)
        {
            // The raw key is passed because GetString applies Key itself; mapping it here too
            // would prefix it twice.
            var json = GetString(key);
            // An absent key reads as the empty string, so the result is default (null for classes)
            // and JsonUtility is never asked to parse nothing.
            return string.IsNullOrEmpty(json) ? default : JsonUtility.FromJson<T>(json);
        }

        public void SetObject(string key, object value)
        {
            SetString(key, JsonUtility.ToJson(value));
        }

        public int GetInt(string key)
        {
            return PlayerPrefs.GetInt(Key(key), 0);
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(Key(key), value);
        }

        public string GetString(string key)
        {
            return PlayerPrefs.GetString(Key(key), string.Empty);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(Key(key), value);
        }

        public bool GetBool(string key)
        {
            // Bools share the int slot, and any nonzero stored int counts as true.
            return GetInt(key) != 0;
        }

        public bool Has(string key)
        {
            return PlayerPrefs.HasKey(Key(key));
        }

        public void Delete(string key)
        {
            PlayerPrefs.DeleteKey(Key(key));
        }

        public void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Identity mapping. Every getter, setter, Has and Delete passes through this, so
        /// overriding it renames the whole store.
        /// </summary>
        protected virtual string Key(string key)
        {
            return key;
        }
    }
}
