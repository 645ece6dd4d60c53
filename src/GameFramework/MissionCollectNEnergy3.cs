/*
 * Reuses the MissionCollectNEnergy1 energy check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNEnergy3 : MissionCollectNEnergy1 {

		public MissionCollectNEnergy3(string missionID, byte order) : base(missionID, order) {}
	}
}
