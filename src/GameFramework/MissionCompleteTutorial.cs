/*
 * Binary mission tied to the tutorial: met when Tutorial reports completion, with progress 1 then
 * and 0 otherwise.
 */
namespace GameFramework {
	public class MissionCompleteTutorial : Mission {

		public MissionCompleteTutorial(string missionID, byte order) : base(missionID, order) {}

		public override bool CheckRequirements()
		{
			return Tutorial.Instance.IsTutorialCompleted ();
		}

		public override int GetProgressValue()
		{
			return Tutorial.Instance.IsTutorialCompleted () ? 1 : 0;
		}
	}
}
