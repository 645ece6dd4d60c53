/*
 * Inherits MissionKillNEnemiesNoDie1, so it tests KillEnemyNoLoseLife against Info.Required.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillBossInNSeconds1 : MissionKillNEnemiesNoDie1 {

		public MissionKillBossInNSeconds1(string missionID, byte order) : base(missionID, order) {}
	}
}
