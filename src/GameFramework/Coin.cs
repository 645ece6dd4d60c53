/*
 * Keeps a static list of the transforms of all enabled coins, adding each on enable and removing
 * it on disable.
 */
using UnityEngine;
using System.Collections.Generic;
namespace GameFramework
{
    public class Coin : MonoBehaviour
    {
        public static List<Transform> AllCoins = new List<Transform>(100);

        public void OnEnable()
        {
            AllCoins.Add(this.transform);
        }

        public void OnDisable()
        {
            AllCoins.Remove(this.transform);
        }
    }
}
