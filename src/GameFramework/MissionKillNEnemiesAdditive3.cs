/*
 * Reuses the MissionKillNEnemiesAdditive1 summed KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesAdditive3 : MissionKillNEnemiesAdditive1 {

		public MissionKillNEnemiesAdditive3(string missionID, byte order) : base(missionID, order) {}
	}
}
