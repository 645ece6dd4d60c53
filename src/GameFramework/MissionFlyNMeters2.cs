/*
 * Distance mission on session Blocks: met at Info.Required or more, and progress is clamped to
 * 0..Required, so 30 against 50 shows 30.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMeters2 : Mission {

		public MissionFlyNMeters2(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Blocks >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Blocks,0,Info.Required);
		}
	}
}
