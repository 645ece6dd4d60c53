/*
 * Reuses the MissionFlyNMetersAdditive1 summed Blocks check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersAdditive4 : MissionFlyNMetersAdditive1 {

		public MissionFlyNMetersAdditive4(string missionID, byte order) : base(missionID, order) {}
	}
}
