/*
 * Met when session BlocksWithoutUseJumper reaches Info.Required; progress clamps that
 * single-session counter into 0..Required, so 12 against Required 10 shows 10.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionFlyNMetersWithoutUsingJumper1 : Mission {

		public MissionFlyNMetersWithoutUsingJumper1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.BlocksWithoutUseJumper >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.BlocksWithoutUseJumper,0,Info.Required);
		}
	}
}
