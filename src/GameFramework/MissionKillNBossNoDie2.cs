/*
 * Reuses the MissionKillNBossNoDie1 boss and LostLife rules unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNBossNoDie2 : MissionKillNBossNoDie1 {

		public MissionKillNBossNoDie2(string missionID, byte order) : base(missionID, order) {}
	}
}
