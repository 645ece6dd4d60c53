/*
 * Holds per-session counters of player actions such as kills, jumps, blocks, coins and lost lives,
 * tagged with the mission that owns them. Accumulate adds another session's counters into this
 * one, and Copy takes an independent snapshot.
 */
using System;
using DataPipeline.StoreData;
using UnityEngine;

namespace StoreData
{
	public class SessionStats : IVersion
	{
		public string OwnerMissionID;

		// mission Progress
		public int AvoidMonster;
		public int KillEnemy;
		public int KillEnemyNoLoseLife;
		public int KillEnemyByRocket;
		public int KillEnemyByDash;
		public int KillEnemyByJumper;
		public int KillBoss;

		public int JumpOnJumper;
		public int SimpleJump;
		public int Dash;

		public int ReachBoss;

		public int Blocks;
		public int BlocksWithoutUseJumper;
		public int BlocksWithoutKill;
		public int BlocksWithoutDie;

		public int Coins;
		public int Energy;
		public int LostLife;
		public int ReviveCount;

		/// <summary>
		/// A new instance starts with every counter at 0 and the tutorial mission as its owner.
		/// </summary>
		public SessionStats()
		{
			OwnerMissionID = "MissionCompleteTutorial";
		}

		public void Accumulate(SessionStats sessionStats)
		{
			// A null argument leaves the totals unchanged.
			if (sessionStats == null)
			{
				return;
			}
			Debug.Log("SessionStats.Accumulate: " + OwnerMissionID + " accumulates " + sessionStats.OwnerMissionID);

			// Every counter is added, but OwnerMissionID is not, so the receiver keeps its own
			// mission tag.
			AvoidMonster += sessionStats.AvoidMonster;
			KillEnemy += sessionStats.KillEnemy;
			KillEnemyNoLoseLife += sessionStats.KillEnemyNoLoseLife;
			KillEnemyByRocket += sessionStats.KillEnemyByRocket;
			JumpOnJumper += sessionStats.JumpOnJumper;
			KillEnemyByDash += sessionStats.KillEnemyByDash;
			KillEnemyByJumper += sessionStats.KillEnemyByJumper;
			KillBoss += sessionStats.KillBoss;

			ReachBoss += sessionStats.ReachBoss;

			SimpleJump += sessionStats.SimpleJump;
			Dash += sessionStats.Dash;

			Blocks += sessionStats.Blocks;

			BlocksWithoutUseJumper += sessionStats.BlocksWithoutUseJumper;

			BlocksWithoutKill += sessionStats.BlocksWithoutKill;

			BlocksWithoutDie += sessionStats.BlocksWithoutDie;

			Coins += sessionStats.Coins;
			Energy += sessionStats.Energy;
			LostLife += sessionStats.LostLife;

			ReviveCount += sessionStats.ReviveCount;
		}

		public SessionStats Copy()
		{
			// A shallow clone is enough because all fields are ints or an immutable string, so
			// later changes to the copy never reach the original.
			return (SessionStats)MemberwiseClone();
		}

		public int GetVersion()
		{
			return 0;
		}
	}
}
