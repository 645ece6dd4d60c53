/*
 * Reuses the MissionFlyNMetersNoDie1 BlocksWithoutDie check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersNoDie3 : MissionFlyNMetersNoDie1 {

		public MissionFlyNMetersNoDie3(string missionID, byte order) : base(missionID, order) {}
	}
}
