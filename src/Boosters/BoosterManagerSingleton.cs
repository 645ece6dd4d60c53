/*
 * One lazily made instance holds the run's bought boosters. ActivateBooster looks up the shared
 * object for a name, records it and calls its Activate. Update and OnRevive call the same method
 * on each recorded booster.
 */
using System.Collections.Generic;

namespace Boosters {
    /// <summary>
    /// The boosters bought for the current run. Reset empties the list at each session start;
    /// Update runs the active boosters each frame of the run.
    /// </summary>
    public class BoosterManagerSingleton {
        private static BoosterManagerSingleton Instance;

        public List<BaseBooster> ActiveBoosters { get; private set; }

        private BoosterManagerSingleton() {
            ActiveBoosters = new List<BaseBooster>();
        }

        public static BoosterManagerSingleton GetInstance() {
            if (Instance == null) {
                Instance = new BoosterManagerSingleton();
            }
            return Instance;
        }

        public BaseBooster GetBooster(BoosterManager.BoosterName name) {
            return BoosterManager.Boosters.Find(b => b.info.BoosterName == name.ToString());
        }

        public void ActivateBooster(BoosterManager.BoosterName name) {
            var booster = GetBooster(name);
            // Activating the same name twice adds the object twice and runs Activate twice, so an
            // effect such as RapidReload's delay multiplier applies twice.
            ActiveBoosters.Add(booster);
            booster.Activate();
        }

        public bool IsBoosterActive(BoosterManager.BoosterName name) {
            // Contains compares references, which works because GetBooster returns the one shared
            // object per name.
            return ActiveBoosters.Contains(GetBooster(name));
        }

        public void Reset() {
            ActiveBoosters.Clear();
        }

        public void Update() {
            // ToArray iterates a copy, so a booster's Update may add to or remove from
            // ActiveBoosters without breaking the loop.
            foreach (var booster in ActiveBoosters.ToArray()) {
                booster.Update();
            }
        }

        public void OnRevive() {
            foreach (var booster in ActiveBoosters.ToArray()) {
                booster.OnRevive();
            }
        }
    }
}
