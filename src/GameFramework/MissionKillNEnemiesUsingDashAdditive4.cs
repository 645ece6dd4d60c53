/*
 * Reuses the MissionKillNEnemiesUsingDashAdditive1 summed KillEnemyByDash check and progress
 * unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesUsingDashAdditive4 : MissionKillNEnemiesUsingDashAdditive1 {

		public MissionKillNEnemiesUsingDashAdditive4(string missionID, byte order) : base(missionID, order) {}
	}
}
