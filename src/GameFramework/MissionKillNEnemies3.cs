/*
 * Reuses the MissionKillNEnemies1 KillEnemy check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemies3 : MissionKillNEnemies1 {

		public MissionKillNEnemies3(string missionID, byte order) : base(missionID, order) {}
	}
}
