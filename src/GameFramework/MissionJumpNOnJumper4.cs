/*
 * Reuses the MissionJumpNOnJumper1 JumpOnJumper check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionJumpNOnJumper4 : MissionJumpNOnJumper1 {

		public MissionJumpNOnJumper4(string missionID, byte order) : base(missionID, order) {}
	}
}
