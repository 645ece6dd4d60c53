/*
 * Reuses the MissionKillNEnemiesAdditive1 summed KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesAdditive6 : MissionKillNEnemiesAdditive1 {

		public MissionKillNEnemiesAdditive6(string missionID, byte order) : base(missionID, order) {}
	}
}
