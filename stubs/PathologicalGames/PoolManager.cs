// Stand-in for the object-pool library: pools found by name; a spawn reuses a despawned copy or
// instantiates the prefab registered for that name, activates it and sends OnSpawned; a despawn,
// now or after a delay, sends OnDespawned and deactivates. Written from the game's callers; the
// library is not served by this machine's package registry.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key] { get { return _pools[key]; } }

        internal void Add(SpawnPool pool) { _pools[pool.poolName] = pool; }

        internal void Remove(SpawnPool pool)
        {
            if (_pools.TryGetValue(pool.poolName, out var p) && p == pool) _pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
    {
        public string poolName = "";

        /// <summary>The prefabs this pool spawns, each under its own name.</summary>
        public List<GameObject> prefabs = new List<GameObject>();

        /// <summary>How many despawned copies of each prefab the pool makes when it starts.</summary>
        public int preloadAmount;

        readonly List<Transform> _spawned = new List<Transform>();
        readonly Dictionary<string, List<Transform>> _despawned = new Dictionary<string, List<Transform>>();
        readonly Dictionary<Transform, string> _prefabOf = new Dictionary<Transform, string>();

        void Awake()
        {
            // An empty poolName is registered as it stands here, under the empty key, whereas the
            // library fills an empty poolName from the pool's GameObject name.
            PoolManager.Pools.Add(this);
            foreach (var prefab in prefabs)
            {
                for (int i = 0; i < preloadAmount; i++) Free(prefab.name).Add(MakeInstance(prefab, Vector3.zero, Quaternion.identity));
            }
        }

        List<Transform> Free(string prefabName)
        {
            if (!_despawned.TryGetValue(prefabName, out var free)) _despawned[prefabName] = free = new List<Transform>();
            return free;
        }

        Transform MakeInstance(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            var go = (GameObject)Instantiate(prefab, pos, rot);
            go.SetActive(false);
            // Every copy keeps the prefab's bare name in this stub, whereas the library appends a
            // running three-digit count to each new instance's name.
            go.name = prefab.name;
            go.transform.SetParent(transform, true);
            _prefabOf[go.transform] = prefab.name;
            return go.transform;
        }

        void OnDestroy() { PoolManager.Pools.Remove(this); }

        public Transform Spawn(string prefabName) { return Spawn(prefabName, Vector3.zero, Quaternion.identity); }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform instance = null;
            var free = Free(prefabName);
            free.RemoveAll(t => t == null);
            if (free.Count > 0)
            {
                instance = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            if (instance == null)
            {
                GameObject prefab = prefabs.Find(p => p != null && p.name == prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                    return null;
                }
                instance = MakeInstance(prefab, pos, rot);
            }
            instance.position = pos;
            instance.rotation = rot;
            _spawned.Add(instance);
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !_spawned.Remove(instance))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " is not spawned here");
                return;
            }
            instance.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            if (instance.parent != transform) instance.SetParent(transform, true);
            Free(_prefabOf[instance]).Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds));
        }

        IEnumerator DespawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (instance != null && _spawned.Contains(instance)) Despawn(instance);
        }

        public bool IsSpawned(Transform instance) { return _spawned.Contains(instance); }

        public IEnumerator<Transform> GetEnumerator()
        {
            _spawned.RemoveAll(t => t == null);
            return new List<Transform>(_spawned).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
