/*
 * Reuses the MissionKillNBoss1 KillBoss check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNBoss6 : MissionKillNBoss1 {

		public MissionKillNBoss6(string missionID, byte order) : base(missionID, order) {}
	}
}
