/*
 * Tracks per-run statistics in a singleton that survives scene loads. SessionStats holds the
 * current run, and SessionStatsAccumulator is the SessionStats record kept in StoreDataPool.
 * StartNewSession resets the run. FinishSession saves it at most once per session: it records the
 * best distance outside the tutorial, awards coins, reports the score and, for additive missions,
 * folds the run into the stored record. Pause and quit also write the pool to storage.
 */
using UnityEngine;

public class SessionStatsManager: MonoBehaviour
{
	private bool IsCurrentSessionSaved;

	public static SessionStatsManager Instance 
	{ 
		get
		{
			// When no instance exists, AddComponent runs Awake on the new component, and Awake
			// sets _instance.
			return _instance ?? new GameObject("SessionStatsManager(Singleton)").AddComponent<SessionStatsManager>();
		}
	}

	private static SessionStatsManager _instance;

	public StoreData.SessionStats SessionStats { get; private set; }

	public StoreData.SessionStats SessionStatsAccumulator {  get; private set; }

	void Awake()
	{
		// A second instance destroys itself, so only the first one survives scene loads.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);

		// init current session
		SessionStats = new StoreData.SessionStats
		{
			OwnerMissionID = GameFramework.MissionManager.Instance.GetCurrentMission().ID
		};

		SessionStatsAccumulator = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.SessionStats>();
	}

	public void Clear(string missionUID)
	{
		StoreDataSingleton.GetInstance().StoreDataPool.Clean<StoreData.SessionStats>();

		// The owner ID is set on the freshly cleaned pool entry and saved; the accumulator is then
		// re-read so it refers to whatever the pool now returns.
		StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.SessionStats>().OwnerMissionID = missionUID;

		StoreDataSingleton.GetInstance().StoreDataPool.Dump();

		SessionStatsAccumulator = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.SessionStats>();
		SessionStats = new StoreData.SessionStats
		{
			OwnerMissionID = missionUID
		};
	}

	public void StartNewSession(string missionName)
	{
		// Cleared so that FinishSession saves this new session once.
		IsCurrentSessionSaved = false;

		Boosters.BoosterManagerSingleton.GetInstance().Reset();

		SessionStats = new StoreData.SessionStats
		{
			OwnerMissionID = missionName
		};

		SessionStatsAccumulator = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.SessionStats>();

		// Counts flights since the last pause; OnApplicationPause logs this counter and resets it.
		PlayerPrefs.SetInt ("flights_this_session", PlayerPrefs.GetInt ("flights_this_session", 0) + 1);
	}

	public void FinishSession()
	{
		// Prevents a second save, for example a finished session followed by the application
		// quitting.
		if (IsCurrentSessionSaved) return;

		if (!Tutorial.Instance.IsTutorialNow())
		{
			StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>(); 

			var bestDistance = gameState.BestDistance;

			if (bestDistance < SessionStats.Blocks) // compare only for non tutorial
			{
				StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().BestDistance = SessionStats.Blocks;
			}
		}

		GetRewardForMeters(SessionStats.Blocks);
		GameCenterManager.ReportScore(SessionStats.Blocks);

		GameFramework.Mission mission = GameFramework.MissionManager.Instance.GetCurrentMission();

		// For additive missions the run is added to the stored record, and SessionStats starts
		// afresh for the same mission.
		if (mission.Info.IsAdditive)
		{
			StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.SessionStats>().Accumulate(SessionStats);
			SessionStats = new StoreData.SessionStats()
			{
				OwnerMissionID = mission.ID
			};
		}

		StoreDataSingleton.GetInstance().StoreDataPool.Dump();

		IsCurrentSessionSaved = true;
	}

	/// <summary>
	/// Coins equal blocks, doubled when the coin multiplier is on; for example, 150 blocks give 300
	/// coins.
	/// </summary>
	private void GetRewardForMeters(int metersCount)
	{
		StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();

		int val = gameState.IsCoinMultiplierEnabled ? 2 : 1;

		GameFramework.PlayerController.Instance.AddCoins(metersCount * val, false);
	}

	/// <summary>
	/// Computes the same amount as GetRewardForMeters without awarding it.
	/// </summary>
	public int GetRewardForDistance()
	{
		int metersCount = SessionStats.Blocks;

		StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
		int val = gameState.IsCoinMultiplierEnabled ? 2 : 1;

		return metersCount * val;
	}

	private void OnApplicationQuit() 
	{
		FinishSession();
		iCloud.Instance.PutIn();
	}


	private void OnApplicationPause(bool isPause) 
	{
		if (isPause)
		{
			var param = new System.Collections.Generic.Dictionary<string, string>();
			param.Add ("count", PlayerPrefs.GetInt ("flights_this_session", 0).ToString());
			AnalyticsManager.Instance.LogEventWithParameters ("flights_this_session ", param);
			PlayerPrefs.SetInt ("flights_this_session", 0);


			StoreDataSingleton.GetInstance().StoreDataPool.Dump();
			iCloud.Instance.PutIn();
		}
	}
}
