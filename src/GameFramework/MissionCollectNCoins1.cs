/*
 * Coin mission: met once session Coins reach Info.Required; progress clamps Coins into
 * 0..Required, so 150 coins against Required 100 shows 100.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionCollectNCoins1 : Mission {

		public MissionCollectNCoins1(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return SessionStatsManager.Instance.SessionStats.Coins >= Info.Required;
		}
		public override int GetProgressValue()
		{
			return Mathf.Clamp(SessionStatsManager.Instance.SessionStats.Coins,0,Info.Required);
		}
	}
}
