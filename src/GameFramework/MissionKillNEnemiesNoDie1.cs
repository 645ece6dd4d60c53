/*
 * Counts session KillEnemyNoLoseLife and is met at Info.Required or more; progress is clamped into
 * 0..Required, so anything beyond Required shows Required.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesNoDie1 : Mission {

		public MissionKillNEnemiesNoDie1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillEnemyNoLoseLife >= Info.Required;
		}
		public override int GetProgressValue()
		{
            return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillEnemyNoLoseLife,0,Info.Required);
        }
	}
}
