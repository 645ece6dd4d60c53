/*
 * All-or-nothing mission: any Dash use fails it; otherwise it needs KillEnemy at Info.Required and
 * ReachBoss of at least one.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesBeforeBossUsingNoDash1 : Mission {

		public MissionKillNEnemiesBeforeBossUsingNoDash1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			if (SessionStatsManager.Instance.SessionStats.Dash != 0) {
				return false;
			}
            return SessionStatsManager.Instance.SessionStats.KillEnemy >= Info.Required && (SessionStatsManager.Instance.SessionStats.ReachBoss >= 1);
        }
		public override int GetProgressValue()
		{
			// Progress is binary and goes through the virtual check, so it is 1 only while
			// CheckRequirements holds.
			return CheckRequirements () ? 1 : 0;
		}
	}
}
