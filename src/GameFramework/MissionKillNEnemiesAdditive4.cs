/*
 * Reuses the MissionKillNEnemiesAdditive1 summed KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesAdditive4 : MissionKillNEnemiesAdditive1 {

		public MissionKillNEnemiesAdditive4(string missionID, byte order) : base(missionID, order) {}
	}
}
