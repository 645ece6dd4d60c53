/*
 * Adds session and accumulator JumpOnJumper counts and is met when the total reaches
 * Info.Required; progress is the total clamped to 0..Required, so 4 plus 4 against 6 shows 6.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionJumpNOnJumperAdditive1 : Mission {

		public MissionJumpNOnJumperAdditive1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.JumpOnJumper + SessionStatsManager.Instance.SessionStatsAccumulator.JumpOnJumper >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.JumpOnJumper + SessionStatsManager.Instance.SessionStatsAccumulator.JumpOnJumper,0,Info.Required);
		}
	}
}
