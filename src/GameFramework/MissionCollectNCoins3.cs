/*
 * Reuses the MissionCollectNCoins1 coin check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNCoins3 : MissionCollectNCoins1 {

		public MissionCollectNCoins3(string missionID, byte order) : base(missionID, order) {}
	}
}
