/*
 * Reuses the MissionFlyNMetersAdditive1 summed Blocks check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersAdditive2 : MissionFlyNMetersAdditive1 {

		public MissionFlyNMetersAdditive2(string missionID, byte order) : base(missionID, order) {}
	}
}
