/*
 * Reuses the MissionCollectNCoins1 coin check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNCoins6 : MissionCollectNCoins1 {

		public MissionCollectNCoins6(string missionID, byte order) : base(missionID, order) {}
	}
}
