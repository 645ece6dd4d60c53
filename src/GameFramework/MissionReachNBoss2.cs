/*
 * Reuses the MissionReachNBoss1 ReachBoss check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionReachNBoss2 : MissionReachNBoss1 {

		public MissionReachNBoss2(string missionID, byte order) : base(missionID, order) {}
	}
}
