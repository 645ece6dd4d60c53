/*
 * Reuses the MissionKillNBoss1 KillBoss check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNBoss5 : MissionKillNBoss1 {

		public MissionKillNBoss5(string missionID, byte order) : base(missionID, order) {}
	}
}
