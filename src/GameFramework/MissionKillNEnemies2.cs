/*
 * Reuses the MissionKillNEnemies1 KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemies2 : MissionKillNEnemies1 {

		public MissionKillNEnemies2(string missionID, byte order) : base(missionID, order) {}
	}
}
