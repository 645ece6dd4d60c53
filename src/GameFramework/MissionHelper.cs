/*
 * Looks up the design-data Mission row whose ID equals the given mission ID, scanning rows in
 * index order and returning the first match.
 */
namespace GameFramework {
	public static class MissionHelper {
		public static DesignData.Mission GetMissionInfoByMissionID(string missionID) {
			var numOfMissions = DesignDataSingleton.GetInstance ().DDPool.GetData<DesignData.Mission> ().GetLineCount ();
			for (var i = 0; i < numOfMissions; i++) {
				var Summary = DesignDataSingleton.GetInstance ().DDPool.GetData<DesignData.Mission> ().Get (i);
				if (Summary.ID == missionID) {
					return Summary;
				}
			}
			// No row matched, so callers such as Mission's constructor get a null Info.
			return null;
		}
	}
}
