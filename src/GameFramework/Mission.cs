using System.Linq;

namespace GameFramework {
	/// <summary>
	/// Base for every mission. The saved state lives in the shared GameState store, keyed by
	/// mission ID; design data comes from the row with the same ID.
	/// </summary>
	public abstract class Mission {
		protected StoreData.GameState GameState;

		protected Mission(string missionID, byte order) {
			Order = order;
			ID = missionID;
			// Info is null when no design row carries this ID.
			Info = MissionHelper.GetMissionInfoByMissionID (ID);
			GameState = StoreDataSingleton.GetInstance ().StoreDataPool.Get<StoreData.GameState> ();
			//if it's missing
			var mission = GameState.MissionStatus.FirstOrDefault (x => x.MissionName == ID);
			if (mission == null) {
				GameState.MissionStatus.Add (new StoreData.MissionStatus {
					MissionName = ID,
					MissionState = State.Locked
				});
			}
			// This reads back the stored state, so a mission that was saved earlier keeps its
			// progress.
			CurrentState = GameState.MissionStatus.First (x => x.MissionName == ID).MissionState;
		}

		public enum State {
			Locked,
			ActiveUnlocked,
			CompleteAndHasReward,
			Rewarded
		}

		public DesignData.Mission Info { get; private set; }

		public string ID { get; private set; }

		public byte Order { get; private set; }

		/// <summary>
		/// Every get and set goes to the store entry by ID, so changes made through another
		/// instance of the same mission show up here.
		/// </summary>
		public State CurrentState {
			get {
				return GameState.MissionStatus.First(x=> x.MissionName == ID).MissionState;	
			}
			set {
				GameState.MissionStatus.First(x=> x.MissionName == ID).MissionState = value;	
			}
		}

        public int GetRequirement () {
		    return Info.Required;
        }

		string GetDescriptionTID() {
			return ID + "_description";
		}

		/// <summary>
		/// The localization key is the ID plus "_description". Every %VALUE% is replaced with the
		/// requirement, so a required value of 50 turns "Kill %VALUE%" into "Kill 50".
		/// </summary>
		public string GetDescription () {
			var TID = GetDescriptionTID ();
			var desc = I2.Loc.ScriptLocalization.Get (TID);
			desc = desc.Replace ("%VALUE%", GetRequirement().ToString ());
			return desc;
		}

		public abstract bool CheckRequirements();

		/// <summary>
		/// Gets the progress value.
		/// For some missions this value could be the same as GetRequirement
		/// But for others this value returns the step of doables in the mission
		/// </summary>
		/// <value>The value.</value>
		public abstract int GetProgressValue();
	}
}
