/*
 * Met when session ReachBoss reaches Info.Required; progress is ReachBoss clamped to 0..Required,
 * so 1 against Required 2 shows 1.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionReachNBoss1 : Mission {

		public MissionReachNBoss1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.ReachBoss >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.ReachBoss,0,Info.Required);
		}
	}
}
