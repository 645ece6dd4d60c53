/*
 * Met when session KillEnemyByJumper reaches Info.Required; progress is that count clamped to
 * 0..Required, so 7 against Required 5 shows 5.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesByJumper : Mission {

		public MissionKillNEnemiesByJumper(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillEnemyByJumper >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillEnemyByJumper,0,Info.Required);
		}
	}
}
