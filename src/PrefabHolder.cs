using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The named prefabs that the scene hands over, for code that instantiates them by name.
/// </summary>
public class PrefabHolder : MonoBehaviour
{
    public static PrefabHolder Instance;

    public List<GameObject> Prefabs = new List<GameObject>();

    public void Awake()
    {
        Instance = this;
    }

    public GameObject GetPrefab(string name)
    {
        return Prefabs.Find(prefab => prefab.name == name);
    }
}
