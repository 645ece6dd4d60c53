/*
 * Reuses the MissionUseDashNTimesAdditive1 summed Dash check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionUseDashNTimesAdditive3 : MissionUseDashNTimesAdditive1 {

		public MissionUseDashNTimesAdditive3(string missionID, byte order) : base(missionID, order) {}
	}
}
