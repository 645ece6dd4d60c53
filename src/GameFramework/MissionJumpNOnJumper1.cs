/*
 * Met when session JumpOnJumper reaches Info.Required; progress is that count clamped to
 * 0..Required, so 2 against 5 shows 2.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionJumpNOnJumper1 : Mission {

		public MissionJumpNOnJumper1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.JumpOnJumper >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.JumpOnJumper,0,Info.Required);
		}
	}
}
