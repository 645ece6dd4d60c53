/*
 * Reuses the MissionFlyNMeters2 Blocks check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMeters3 : MissionFlyNMeters2 {

		public MissionFlyNMeters3(string missionID, byte order) : base(missionID, order) {}
	}
}
