/*
 * Reuses the MissionCollectNCoins1 coin check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNCoins5 : MissionCollectNCoins1 {

		public MissionCollectNCoins5(string missionID, byte order) : base(missionID, order) {}
	}
}
