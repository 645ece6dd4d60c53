/*
 * Adds session and accumulator Dash counts and is met when the sum reaches Info.Required; progress
 * is the sum clamped to 0..Required, so 1 plus 1 against 5 shows 2.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionUseDashNTimesAdditive1 : Mission {

		public MissionUseDashNTimesAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Dash + SessionStatsManager.Instance.SessionStatsAccumulator.Dash >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Dash + SessionStatsManager.Instance.SessionStatsAccumulator.Dash,0,Info.Required);
		}
	}
}
