/*
 * Met when session KillEnemy reaches Info.Required; progress is KillEnemy clamped to 0..Required,
 * so 9 against Required 5 shows 5.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemies1 : Mission {

		public MissionKillNEnemies1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.KillEnemy >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillEnemy,0,Info.Required);
		}
	}
}
