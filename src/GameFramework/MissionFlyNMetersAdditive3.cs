/*
 * Reuses the MissionFlyNMetersAdditive1 summed Blocks check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersAdditive3 : MissionFlyNMetersAdditive1 {

		public MissionFlyNMetersAdditive3(string missionID, byte order) : base(missionID, order) {}
	}
}
