/*
 * Reuses the MissionCollectNEnergy1 energy check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNEnergy14 : MissionCollectNEnergy1 {

		public MissionCollectNEnergy14(string missionID, byte order) : base(missionID, order) {}
	}
}
