/*
 * Reuses the MissionJumpNOnJumper1 JumpOnJumper check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionJumpNOnJumper2 : MissionJumpNOnJumper1 {

		public MissionJumpNOnJumper2(string missionID, byte order) : base(missionID, order) {}
	}
}
