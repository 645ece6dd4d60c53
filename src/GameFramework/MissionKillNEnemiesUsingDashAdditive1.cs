/*
 * Adds session and accumulator KillEnemyByDash and is met when the sum reaches Info.Required;
 * progress is the sum clamped to 0..Required, so 2 plus 6 against 5 shows 5.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesUsingDashAdditive1 : Mission {

		public MissionKillNEnemiesUsingDashAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillEnemyByDash + SessionStatsManager.Instance.SessionStatsAccumulator.KillEnemyByDash >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillEnemyByDash + SessionStatsManager.Instance.SessionStatsAccumulator.KillEnemyByDash,0,Info.Required);
		}
	}
}
