/*
 * Met when session Dash count reaches Info.Required; progress clamps Dash into 0..Required, so 4
 * against 3 shows 3.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionUseDashNTimes1 : Mission {

		public MissionUseDashNTimes1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Dash >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Dash,0,Info.Required);
		}
	}
}
