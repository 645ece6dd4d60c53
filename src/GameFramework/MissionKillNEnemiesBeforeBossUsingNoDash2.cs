/*
 * Same rules as the first variant but needs ReachBoss of at least 3; the inherited progress calls
 * this override, so it too shows 1 only then.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesBeforeBossUsingNoDash2 : MissionKillNEnemiesBeforeBossUsingNoDash1 {

		public MissionKillNEnemiesBeforeBossUsingNoDash2(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			if (SessionStatsManager.Instance.SessionStats.Dash != 0) {
				return false;
			}
			return SessionStatsManager.Instance.SessionStats.KillEnemy >= Info.Required && (SessionStatsManager.Instance.SessionStats.ReachBoss >= 3);
		}
	}
}
