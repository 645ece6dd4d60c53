/*
 * StoreDataTable<T> keeps Data for one saved type and converts it with Unity's JsonUtility.
 * FromJson and Clean both set IsLoaded, which BaseStoreDataPool checks before loading, and the
 * type's short name becomes part of the save key.
 */
using UnityEngine;

namespace DataPipeline.StoreData
{
    /// <summary>
    /// Holds the one live object of a saved table once it has been read.
    /// </summary>
    public abstract class StoreDataTableBase
    {
        public bool IsLoaded { get; protected set; }

        public abstract string Name { get; }

        public abstract int Version { get; }

        public abstract void FromJson(string json);

        public abstract string ToJson();

        public abstract void Clean();
    }

    public class StoreDataTable<T> : StoreDataTableBase where T : IVersion, new()
    {
        public T Data { get; private set; }

        public override string Name
        {
            get { return typeof(T).Name; }
        }

        public override int Version
        {
            // A new T is made only to read its GetVersion, so the version must be fixed for the
            // type, not taken from saved data.
            get { return new T().GetVersion(); }
        }

        public override void FromJson(string json)
        {
            Data = JsonUtility.FromJson<T>(json);
            IsLoaded = true;
        }

        public override string ToJson()
        {
            return JsonUtility.ToJson(Data);
        }

        public override void Clean()
        {
            Data = new T();
            IsLoaded = true;
        }
    }
}
