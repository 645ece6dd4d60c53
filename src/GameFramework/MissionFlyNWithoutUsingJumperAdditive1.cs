/*
 * Sums session and accumulator BlocksWithoutUseJumper before comparing with Info.Required; that
 * sum clamped to 0..Required is the progress, so 5 plus 3 against 20 shows 8 and is not yet met.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNWithoutUsingJumperAdditive1 : Mission {

		public MissionFlyNWithoutUsingJumperAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.BlocksWithoutUseJumper + SessionStatsManager.Instance.SessionStatsAccumulator.BlocksWithoutUseJumper >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.BlocksWithoutUseJumper + SessionStatsManager.Instance.SessionStatsAccumulator.BlocksWithoutUseJumper,0,Info.Required);
		}
	}
}
