/*
 * Boss mission with a no-lost-life condition: met only when KillBoss reaches Info.Required and
 * LostLife is zero.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNBossNoDie1 : Mission {

		public MissionKillNBossNoDie1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
            return SessionStatsManager.Instance.SessionStats.KillBoss >= Info.Required && SessionStatsManager.Instance.SessionStats.LostLife == 0;
        }
        public override int GetProgressValue()
		{
            // Any lost life zeroes progress, so 2 bosses with LostLife 1 shows 0.
            if (SessionStatsManager.Instance.SessionStats.LostLife == 0) {
                return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.KillBoss,0,Info.Required);
            }
            return 0;
        }
	}
}
