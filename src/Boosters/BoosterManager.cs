/*
 * The list is built on the first read of Boosters, in the table's row order, and kept for the life
 * of the process. Create maps each row's BoosterName text to the enum and then to a subclass.
 */
using System.Collections.Generic;

namespace Boosters {
    /// <summary>
    /// Every booster of the game, one object per row of the Booster design table, its class chosen
    /// by the row's BoosterName.
    /// </summary>
    public static class BoosterManager {
        public enum BoosterName {
            RapidReload,
            StrongShield,
            Regeneration,
            DeadlyDash
        }

        private static List<BaseBooster> _boosters;

        public static List<BaseBooster> Boosters {
            get {
                // Later reads return this same list and the same booster objects, which
                // BoosterManagerSingleton finds by name and compares by reference.
                if (_boosters == null) {
                    _boosters = new List<BaseBooster>();
                    var data = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Booster>();
                    for (int i = 0; i < data.GetLineCount(); i++) {
                        _boosters.Add(Create(data.Get(i)));
                    }
                }
                return _boosters;
            }
        }

        private static BaseBooster Create(DesignData.Booster info) {
            // Enum.Parse here is case sensitive and throws ArgumentException when the text names
            // no member.
            var name = (BoosterName)System.Enum.Parse(typeof(BoosterName), info.BoosterName);
            switch (name) {
                case BoosterName.RapidReload:
                    return new BoosterRapidReload(info);
                case BoosterName.StrongShield:
                    return new BoosterStrongShield(info);
                case BoosterName.Regeneration:
                    return new BoosterRegeneration(info);
                // DeadlyDash is reached through default, so any member without its own case would
                // also get a DeadlyDash object.
                default:
                    return new BoosterDeadlyDash(info);
            }
        }
    }
}
