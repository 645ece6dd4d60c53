/*
 * Met when session BlocksWithoutDie reaches Info.Required; progress is that counter clamped to
 * 0..Required, so any count above Required displays exactly Required.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersNoDie1 : Mission {

		public MissionFlyNMetersNoDie1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.BlocksWithoutDie >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.BlocksWithoutDie,0,Info.Required);
		}
	}
}
