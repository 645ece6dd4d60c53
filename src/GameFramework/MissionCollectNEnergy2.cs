/*
 * Reuses the MissionCollectNEnergy1 energy check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNEnergy2 : MissionCollectNEnergy1 {

		public MissionCollectNEnergy2(string missionID, byte order) : base(missionID, order) {}
	}
}
