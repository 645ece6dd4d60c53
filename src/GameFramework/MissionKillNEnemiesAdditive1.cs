/*
 * Adds session and accumulator KillEnemy counts and is met when the total reaches Info.Required;
 * progress is that total clamped to 0..Required, so 3 plus 4 against 10 shows 7.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesAdditive1 : Mission {

		public MissionKillNEnemiesAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillEnemy + SessionStatsManager.Instance.SessionStatsAccumulator.KillEnemy >= Info.Required;
		}
		public override int GetProgressValue()
		{
            return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillEnemy + SessionStatsManager.Instance.SessionStatsAccumulator.KillEnemy,0,Info.Required);
		}
	}
}
