/*
 * Reuses the MissionFlyNMetersNoDie1 BlocksWithoutDie check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersNoDie2 : MissionFlyNMetersNoDie1 {

		public MissionFlyNMetersNoDie2(string missionID, byte order) : base(missionID, order) {}
	}
}
