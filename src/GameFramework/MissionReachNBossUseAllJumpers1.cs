/*
 * Met when ReachBoss reaches Info.Required and Jumper.IsAllJumpersUsed returns true; progress is
 * binary, 1 only while both hold.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionReachNBossUseAllJumpers1 : Mission {
			
		public MissionReachNBossUseAllJumpers1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.ReachBoss >= Info.Required && Jumper.IsAllJumpersUsed ();
		}
		public override int GetProgressValue()
		{
			return CheckRequirements () ? 1 : 0;
		}
	}
}
