/*
 * Boss mission: met when session KillBoss reaches Info.Required; progress clamps KillBoss to
 * 0..Required, so 1 against 3 shows 1.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNBoss1 : Mission {

		public MissionKillNBoss1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillBoss >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillBoss,0,Info.Required);
		}
	}
}
