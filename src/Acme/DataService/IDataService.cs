/*
 * Contract for saved game data by string key: typed reads and writes, a presence check, deletion,
 * and an explicit Save to persist.
 */
namespace Acme.Cloud.DataService.Interfaces
{
    public interface IDataService
    {
        T GetObject<T>(string key);
        void SetObject(string key, object value);
        int GetInt(string key);
        void SetInt(string key, int value);
        string GetString(string key);
        void SetString(string key, string value);
        bool GetBool(string key);
        bool Has(string key);
        void Delete(string key);
        void Save();
    }
}
