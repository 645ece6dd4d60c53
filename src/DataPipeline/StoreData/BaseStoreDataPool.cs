using System;
using System.Collections.Generic;

namespace DataPipeline.StoreData
{
    /// <summary>
    /// Saved progress: one live object per registered table, read on first use and written back by
    /// Dump. Each table is saved with its version; a table saved under another version starts new.
    /// </summary>
    public abstract class BaseStoreDataPool
    {
        private readonly Dictionary<Type, StoreDataTableBase> _tables = new Dictionary<Type, StoreDataTableBase>();

        protected abstract string Read(string key);

        protected abstract int ReadVersion(string key);

        protected abstract void Write(string key, string json, int version);

        protected abstract string KeyOf(StoreDataTableBase table);

        public void RegisterData<T>(StoreDataTable<T> table) where T : IVersion, new()
        {
            _tables[typeof(T)] = table;
        }

        /// <summary>
        /// The live object that callers change; the same object until Clean replaces it.
        /// </summary>
        public T Get<T>() where T : IVersion, new()
        {
            var table = GetTable<T>();
            if (!table.IsLoaded)
            {
                Load(table);
            }
            return table.Data;
        }

        public void Dump()
        {
            foreach (var table in _tables.Values)
            {
                if (!table.IsLoaded)
                {
                    Load(table);
                }
                Write(KeyOf(table), table.ToJson(), table.Version);
            }
        }

        public void Clean()
        {
            foreach (var table in _tables.Values)
            {
                table.Clean();
            }
        }

        public void Clean<T>() where T : IVersion, new()
        {
            GetTable<T>().Clean();
        }

        private StoreDataTable<T> GetTable<T>() where T : IVersion, new()
        {
            StoreDataTableBase table;
            if (!_tables.TryGetValue(typeof(T), out table))
            {
                throw new InvalidOperationException("Store data table " + typeof(T).Name + " is not registered");
            }
            return (StoreDataTable<T>)table;
        }

        private void Load(StoreDataTableBase table)
        {
            string key = KeyOf(table);
            string json = Read(key);
            if (string.IsNullOrEmpty(json) || ReadVersion(key) != table.Version)
            {
                table.Clean();
            }
            else
            {
                table.FromJson(json);
            }
        }
    }
}
