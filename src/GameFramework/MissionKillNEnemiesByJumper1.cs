/*
 * Reuses the MissionKillNEnemiesByJumper check and progress unchanged under another type.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionKillNEnemiesByJumper1 : MissionKillNEnemiesByJumper {

		public MissionKillNEnemiesByJumper1(string missionID, byte order) : base(missionID, order) {}
	}
}
