/*
 * Reuses the MissionKillNEnemiesAdditive1 summed KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesAdditive5 : MissionKillNEnemiesAdditive1 {

		public MissionKillNEnemiesAdditive5(string missionID, byte order) : base(missionID, order) {}
	}
}
