using Acme.Cloud.DataService;

namespace Acme.DataService
{
    // A named section of the saved data: its keys are kept as "<name>.<key>".
    public class DictionaryDataService : PlayerPrefsDataService
    {
        private readonly string _name;

        public DictionaryDataService(string name)
        {
            _name = name;
        }

        protected override string Key(string key)
        {
            return _name + "." + key;
        }
    }
}
