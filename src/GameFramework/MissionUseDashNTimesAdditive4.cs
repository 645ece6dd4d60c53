/*
 * Reuses the MissionUseDashNTimesAdditive1 summed Dash check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionUseDashNTimesAdditive4 : MissionUseDashNTimesAdditive1 {

		public MissionUseDashNTimesAdditive4(string missionID, byte order) : base(missionID, order) {}
	}
}
