/*
 * Reuses the MissionKillNEnemiesUsingDashAdditive1 summed KillEnemyByDash check and progress
 * unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesUsingDashAdditive3 : MissionKillNEnemiesUsingDashAdditive1 {

		public MissionKillNEnemiesUsingDashAdditive3(string missionID, byte order) : base(missionID, order) {}
	}
}
