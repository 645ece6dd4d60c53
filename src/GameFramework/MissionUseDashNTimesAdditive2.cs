/*
 * Reuses the MissionUseDashNTimesAdditive1 summed Dash check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionUseDashNTimesAdditive2 : MissionUseDashNTimesAdditive1 {

		public MissionUseDashNTimesAdditive2(string missionID, byte order) : base(missionID, order) {}
	}
}
