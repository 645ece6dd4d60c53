/*
 * Keeps the MissionReachNBossUseAllJumpers1 boss-and-all-jumpers check and binary progress
 * unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionReachNBossUseAllJumpers2 : MissionReachNBossUseAllJumpers1 {

		public MissionReachNBossUseAllJumpers2(string missionID, byte order) : base(missionID, order) {}
	}
}
