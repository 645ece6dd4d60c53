/*
 * Adds the accumulator's Blocks to the current session's Blocks before comparing with
 * Info.Required; the sum clamped to 0..Required is the progress, so 20 plus 35 against 50 is met
 * and shows 50.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersAdditive1 : Mission {

		public MissionFlyNMetersAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Blocks + SessionStatsManager.Instance.SessionStatsAccumulator.Blocks >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Blocks + SessionStatsManager.Instance.SessionStatsAccumulator.Blocks,0,Info.Required);
		}
	}
}
