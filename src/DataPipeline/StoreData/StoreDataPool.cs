using UnityEngine;

namespace DataPipeline.StoreData
{
    /// <summary>
    /// Keeps its tables in PlayerPrefs as JSON, each under the pool's name and the table's type.
    /// </summary>
    public class StoreDataPool : BaseStoreDataPool
    {
        private readonly string _name;

        public StoreDataPool(string name)
        {
            _name = name;
        }

        protected override string KeyOf(StoreDataTableBase table)
        {
            return _name + "." + table.Name;
        }

        protected override string Read(string key)
        {
            return PlayerPrefs.GetString(key, null);
        }

        protected override int ReadVersion(string key)
        {
            return PlayerPrefs.GetInt(key + ".Version", -1);
        }

        protected override void Write(string key, string json, int version)
        {
            PlayerPrefs.SetString(key, json);
            PlayerPrefs.SetInt(key + ".Version", version);
        }
    }
}
