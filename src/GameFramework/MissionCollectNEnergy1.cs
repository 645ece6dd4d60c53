/*
 * Energy mission: met when session Energy reaches Info.Required; progress is Energy clamped to
 * 0..Required, so a negative value shows 0.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNEnergy1 : Mission {

		public MissionCollectNEnergy1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Energy >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Energy,0,Info.Required);
		}
	}
}
