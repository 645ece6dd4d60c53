/*
 * Tables are keyed by their row type: registering the same type again replaces the earlier table,
 * and GetData throws InvalidOperationException for a type never registered.
 */
using System;
using System.Collections.Generic;

namespace DataPipeline.DesignData
{
    /// <summary>
    /// The read-only design tables, one per row type.
    /// </summary>
    public class DDPool
    {
        private readonly Dictionary<Type, object> _tables = new Dictionary<Type, object>();

        public void RegisterData<T>(RoData<T> data) where T : new()
        {
            _tables[typeof(T)] = data;
        }

        public RoData<T> GetData<T>() where T : new()
        {
            object data;
            if (!_tables.TryGetValue(typeof(T), out data))
            {
                throw new InvalidOperationException("Design table " + typeof(T).Name + " is not registered");
            }
            return (RoData<T>)data;
        }
    }
}
