/*
 * Adds session and accumulator BlocksWithoutKill; the mission is met when the sum reaches
 * Info.Required, and progress shows the sum clamped to 0..Required, so 10 plus 15 against 40 shows
 * 25.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersNoKillAdditive1 : Mission {

		public MissionFlyNMetersNoKillAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.BlocksWithoutKill + SessionStatsManager.Instance.SessionStatsAccumulator.BlocksWithoutKill >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.BlocksWithoutKill + SessionStatsManager.Instance.SessionStatsAccumulator.BlocksWithoutKill,0,Info.Required);
		}
	}
}
