/*
 * Reuses the MissionJumpNOnJumper1 JumpOnJumper check and progress unchanged.
 */
using UnityEngine;

namespace GameFramework {
	public class MissionJumpNOnJumper3 : MissionJumpNOnJumper1 {

		public MissionJumpNOnJumper3(string missionID, byte order) : base(missionID, order) {}
	}
}
