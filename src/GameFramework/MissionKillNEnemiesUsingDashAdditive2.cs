/*
 * Reuses the MissionKillNEnemiesUsingDashAdditive1 summed KillEnemyByDash check and progress
 * unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesUsingDashAdditive2 : MissionKillNEnemiesUsingDashAdditive1 {

		public MissionKillNEnemiesUsingDashAdditive2(string missionID, byte order) : base(missionID, order) {}
	}
}
