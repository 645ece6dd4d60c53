/*
 * Tracks the player's missions through the states Locked, ActiveUnlocked, CompleteAndHasReward and
 * Rewarded, building one Mission object per design-data row at startup by reflection. A single
 * persistent MissionManager object owns the ordered list. StartMission picks the active mission,
 * and Update then checks its requirements every frame once session stats exist. When they are met,
 * CompleteMission grants experience, logs analytics and leaves the reward pending. ClaimReward
 * pays coins and battery and closes the mission, after which UnlockFirstLockedMission or
 * MakeConsistent brings the next locked mission into play.
 */
namespace GameFramework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DesignData;
    using DG.Tweening;
    using ExtensionMethods;
    using StoreData;
    using UnityEngine;

    public class MissionManager : MonoBehaviour
    {
        /// <summary>
        /// Returns the existing instance or, when there is none, creates a new GameObject and adds
        /// this component. AddComponent runs Awake at once, which sets _instance, so later reads
        /// reuse the same object.
        /// </summary>
        public static MissionManager Instance => _instance
                                                 ?? new GameObject("MissionManager (Singletone)").AddComponent<MissionManager>();

        /// <summary>
        /// Set to true by CompleteMission and reset by StartMission, so it tells whether the
        /// mission tracked in the current run has been completed.
        /// </summary>
        public bool IsMissionCompleteThisSession { get; private set; }

        /// <summary>
        /// Filled in Awake in design-data row order. Each mission's Order is its index here, and
        /// every lookup below returns the first match in this order.
        /// </summary>
        [HideInInspector]
        public List<Mission> MissionsOrderedList;
        /// <summary>
        /// The mission Update checks each frame. StartMission assigns it, and it is cleared after
        /// completion so the same mission is not completed twice in one run.
        /// </summary>
        [HideInInspector]
        public Mission ActiveMission;

        private static MissionManager _instance;

        /// <summary>
        /// Reads the saved GameState mission statuses instead of MissionsOrderedList, so it works
        /// as a static query with no instance. It is true if any status is CompleteAndHasReward.
        /// </summary>
        public static bool HasReward()
        {
            return StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().MissionStatus.FirstOrDefault(x => x.MissionState == Mission.State.CompleteAndHasReward) != null;
        }

        private void Awake()
        {
            // A second copy destroys itself and stops here, so only the first registered instance
            // keeps the list.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            // Registering before the list is built lets the Instance call below return this object
            // instead of creating another.
            _instance = this;
            DontDestroyOnLoad(gameObject);
            MissionsOrderedList = new List<Mission>();

            // Each design-data row index becomes the mission's order, and the row's ID names both
            // the mission and the class to construct.
            int missionsCount = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Mission>().GetLineCount();
            for (byte i = 0; i < missionsCount; i++)
            {
                DesignData.Mission missionDD = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Mission>().Get(i);
                MissionsOrderedList.Add(CreateMissionByID(missionDD.ID, i));
            }

            // The tutorial mission is moved to ActiveUnlocked while it is still Locked, so a
            // profile with no progress starts with it in play.
            Mission completeTutorialMission = Instance.GetMission("MissionCompleteTutorial");
            if (completeTutorialMission.CurrentState == Mission.State.Locked)
                completeTutorialMission.CurrentState = Mission.State.ActiveUnlocked;

            // True here means that no mission was active or awaiting a reward, so one had to be
            // unlocked; that case is reported through the error log.
            if (MakeConsistent())
                Debug.LogError("After load mission: dont have active mission");
        }
        
        /**********/
        /* Logic */
        /********/

        public void StartMission()
        {
            // Resets the session flag and caches the active mission so Update starts checking it.
            // If no mission is active, ActiveMission becomes null and Update does nothing.
            IsMissionCompleteThisSession = false;
            ActiveMission = GetActiveMission();
        }

        public void ClaimReward(Mission mission)
        {
            // Only a mission awaiting its reward pays out, so claiming a Rewarded mission again
            // changes nothing.
            if (mission.CurrentState != Mission.State.CompleteAndHasReward)
                return;

            StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Battery += mission.Info.BatteryReward;
            StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Coins += mission.Info.CoinsReward;
            mission.CurrentState = Mission.State.Rewarded;
            // Resets the session counter that CompleteMission reports as flights_required, so the
            // count starts over for the next mission.
            StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().CurrentMissionSessionCount = 0;
            AnalyticsManager.Instance.LogEventWithParameters("claim_reward", new Dictionary<string, string> { { "mission_ID", mission.Order.ToString() } });
        }

        public Mission GetCurrentMission()
        {
            // Prefers the active mission, then one awaiting its reward, and otherwise the last
            // mission in the list, as when every mission is Rewarded. It returns null only for an
            // empty list.
            Mission result = GetActiveMission();
            if (result != null)
                return result;

            result = GetCompleteMission();
            if (result != null)
                return result;

            return MissionsOrderedList.LastOrDefault();
        }

        public Mission GetActiveMission()
        {
            return MissionsOrderedList.FirstOrDefault(x => x.CurrentState == Mission.State.ActiveUnlocked);
        }

        public Mission GetCompleteMission()
        {
            return MissionsOrderedList.FirstOrDefault(x => x.CurrentState == Mission.State.CompleteAndHasReward);
        }

        /// <summary>
        /// Unlock first locked mission and return it. If no locked mission - return null
        /// </summary>
        public Mission UnlockFirstLockedMission()
        {
            // At most one mission is kept active this way. If one already is, its session stats
            // are cleared and it is returned unchanged, and no other mission unlocks.
            Mission activeMission = GetActiveMission();
            if (activeMission != null)
            {
                Debug.LogError("trying to unlock mission but already have unlocked mission: " + activeMission.ID);
                SessionStatsManager.Instance.Clear(activeMission.ID);
                return activeMission;
            }

            // Missions unlock in list order. The method returns null when no mission is Locked.
            Mission missionToUnlock = MissionsOrderedList.FirstOrDefault(x => x.CurrentState == Mission.State.Locked);
            if (missionToUnlock != null)
            {
                missionToUnlock.CurrentState = Mission.State.ActiveUnlocked;
                SessionStatsManager.Instance.Clear(missionToUnlock.ID);
            }

            return missionToUnlock;
        }

        public Mission GetMission(string missionName)
        {
            return MissionsOrderedList.FirstOrDefault(x => x.ID == missionName);
        }

        /****************/
        /* Inner Logic */
        /**************/

        private void Update()
        {
            // Nothing is checked until StartMission has set a mission and session stats exist.
            if (ActiveMission == null || SessionStatsManager.Instance.SessionStats == null)
                return;

            bool completeCondition = ActiveMission.CheckRequirements();

            if (completeCondition)
            {
                CompleteMission(ActiveMission);
                // Clearing it stops further checks in this run, so StartMission must be called
                // again to track the next mission.
                ActiveMission = null;
            }
        }

        private void CompleteMission(Mission mission)
        {
            // Upgrade levels are recorded before experience is added, so that after a level-up
            // they can be compared with the new values.
            int oldLivesUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Lives);
            int oldEnergyUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Energy);
            int oldMagnetUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Magnet);
            int oldRocketUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Rocket);

            StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();

            gameState.Experience += mission.Info.ExpReward;
            
            int oldLvl = gameState.XPLevel;
            // The level is recomputed from total experience, so one reward can raise it by several
            // levels. The comparison below only asks whether it changed.
            gameState.XPLevel = new ExperienceHelper().
                GetLevelByExp(gameState.Experience);
            
            bool isOnLevelUp = (oldLvl != gameState.XPLevel);
            mission.CurrentState = Mission.State.CompleteAndHasReward;
            IsMissionCompleteThisSession = true;

            PopupsManager.Instance.ShowTextPopupWithAutoHide(I2.Loc.ScriptLocalization.Get("mission_complete"));
            SoundManager.PlaySound("bonus");

            // Event names count from 1 while Order counts from 0, so the first mission logs
            // mission_1_completed.
            AnalyticsManager.Instance.LogEventWithParameters(string.Format("mission_{0}_completed", mission.Order + 1), new Dictionary<string, string>
            {
                {"flights_required",gameState.CurrentMissionSessionCount.ToString() },
                {"player_lvl",gameState.XPLevel.ToString() }
            });

            // Only an upgrade type whose available level rose, for example Lives going from 2 to
            // 3, sends an unlock event.
            if (isOnLevelUp)
            {
                int newLivesUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Lives);
                int newEnergyUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Energy);
                int newMagnetUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Magnet);
                int newRocketUpgLvl = UpgradeManager.Instance.GetAvailableUpgradeLevel(Upgrade.UpgradeType.Rocket);

                if (newLivesUpgLvl > oldLivesUpgLvl)
                    SendUpgradeUnlockEvent(Upgrade.UpgradeType.Lives);
                if (newEnergyUpgLvl > oldEnergyUpgLvl)
                    SendUpgradeUnlockEvent(Upgrade.UpgradeType.Energy);
                if (newMagnetUpgLvl > oldMagnetUpgLvl)
                    SendUpgradeUnlockEvent(Upgrade.UpgradeType.Magnet);
                if (newRocketUpgLvl > oldRocketUpgLvl)
                    SendUpgradeUnlockEvent(Upgrade.UpgradeType.Rocket);
            }
        }

        private void SendUpgradeUnlockEvent(Upgrade.UpgradeType upgType)
        {
            Upgrade lifeUpgrade = UpgradeManager.Instance.GetUpgrade(upgType);
            int livesLevel = UpgradeManager.Instance.GetAvailableUpgradeLevel(upgType);
            int costOfNewLvl = lifeUpgrade.GetCost(livesLevel);
            int coinsDif = costOfNewLvl - StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Coins;
            // With these bounds the clamp only lifts negative values to 0, which happens when the
            // player already has enough coins. Positive shortfalls stay as they are.
            coinsDif = Mathf.Clamp(coinsDif, 0, coinsDif);

            // Buckets the shortfall by the largest threshold it strictly exceeds. A cost of 12000
            // with 4000 coins gives 8000 and ">5000", while a shortfall of 500 or less stays "0".
            string sLackOfCoins = "0";
            if (coinsDif > 500000)
                sLackOfCoins = ">500000";
            else if (coinsDif > 400000)
                sLackOfCoins = ">400000";
            else if (coinsDif > 200000)
                sLackOfCoins = ">200000";
            else if (coinsDif > 100000)
                sLackOfCoins = ">100000";
            else if (coinsDif > 90000)
                sLackOfCoins = ">90000";
            else if (coinsDif > 80000)
                sLackOfCoins = ">80000";
            else if (coinsDif > 70000)
                sLackOfCoins = ">70000";
            else if (coinsDif > 60000)
                sLackOfCoins = ">60000";
            else if (coinsDif > 50000)
                sLackOfCoins = ">50000";
            else if (coinsDif > 45000)
                sLackOfCoins = ">45000";
            else if (coinsDif > 40000)
                sLackOfCoins = ">40000";
            else if (coinsDif > 35000)
                sLackOfCoins = ">35000";
            else if (coinsDif > 30000)
                sLackOfCoins = ">30000";
            else if (coinsDif > 25000)
                sLackOfCoins = ">25000";
            else if (coinsDif > 20000)
                sLackOfCoins = ">20000";
            else if (coinsDif > 15000)
                sLackOfCoins = ">15000";
            else if (coinsDif > 10000)
                sLackOfCoins = ">10000";
            else if (coinsDif > 5000)
                sLackOfCoins = ">5000";
            else if (coinsDif > 2500)
                sLackOfCoins = ">2500";
            else if (coinsDif > 1000)
                sLackOfCoins = ">1000";
            else if (coinsDif > 500)
                sLackOfCoins = ">500";

            Dictionary<string, string> parameters = new Dictionary<string, string>() { { "lack_of_coins_for_upgrade", sLackOfCoins } };

            // The player level is derived again from experience here instead of being read from
            // GameState.XPLevel.
            int playerLvl = new ExperienceHelper().GetLevelByExp(StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Experience);

            // The event name embeds the player level, the upgrade type and the upgrade level, for
            // example upgrade_new_herolevel_5_typeLives_level3_unlocked.
            string eventName = string.Format("upgrade_new_herolevel_{0}_type{1}_level{2}_unlocked", playerLvl, upgType.ToString(), livesLevel);
            AnalyticsManager.Instance.LogEventWithParameters(eventName, parameters);
        }

        private Mission CreateMissionByID(string ID, byte order)
        {
            // A mission ID must match a class name in the GameFramework namespace. That class is
            // then built with the ID and the order as constructor arguments, so it needs a
            // constructor taking a string and a byte.
            Type missionType = Type.GetType("GameFramework." + ID);
            if (missionType == null)
            {
                Debug.LogError("can not find class for mission id " + ID);
                return null;
            }

            return Activator.CreateInstance(missionType, ID, order) as Mission;
        }

        /// <summary>
        /// Returns true only when it had to unlock a mission because none was active and none
        /// awaited a reward. It returns false when every mission is Rewarded, when a mission is
        /// active or awaiting a reward, or when nothing was left to unlock.
        /// </summary>
        public bool MakeConsistent()
        {
            if (CountCompleted() == MissionsOrderedList.Count)
                return false; //no inconsistent missions exists

            if (GetActiveMission() == null && CountCompleteAndHasReward() == 0)
                return UnlockFirstLockedMission() != null;

            return false;
        }

        public int CountCompleted()
        {
            // Counts Rewarded missions only, so a mission still awaiting its reward is not counted
            // as completed here.
            return MissionsOrderedList.Count(x => x.CurrentState == Mission.State.Rewarded);
        }

        public int CountCompleteAndHasReward()
        {
            return MissionsOrderedList.Count(x => x.CurrentState == Mission.State.CompleteAndHasReward);
        }
        
        public static void SetProgressbar(Mission currentMission, SimpleProgressBar progress)
        {
            // Missions flagged to show progress as text display an empty or full bar, 0 of 0 or 1
            // of 1, with a localized completed or not-completed label.
            if (currentMission.Info.IsProgressAsString)
            {
                progress.UseCustomText = true;
                // Any state other than ActiveUnlocked counts as complete here, Locked included.
                var isComplete = !(currentMission.CurrentState == Mission.State.ActiveUnlocked);
                var flagInt = isComplete ? 1 : 0;

                var str = isComplete
                    ? I2.Loc.ScriptLocalization.Get("mission_progress_bar_completed")
                    : I2.Loc.ScriptLocalization.Get("mission_progress_bar_not_completed");
                
                SimpleProgressBarHelpers.Set(progress, flagInt, flagInt);
                progress.CustomText = str;
            }
            else
            {
                progress.UseCustomText = false;
                // Outside ActiveUnlocked the bar is drawn full, because the requirement serves as
                // both the value and the maximum.
                var curProgress =
                    (currentMission.CurrentState == Mission.State.ActiveUnlocked
                        ? currentMission.GetProgressValue()
                        : currentMission.GetRequirement());
                
                SimpleProgressBarHelpers.Set(progress,
                    curProgress,
                    currentMission.GetRequirement());
            }
        }

        /**************/
        /* DEBUGGING */
        /************/

        [ContextMenu("DbgUnlockFirstLockedMission")]
        public void DbgUnlockFirstLockedMission()
        {
            UnlockFirstLockedMission();
        }
        
        /// <summary>
        /// Runs the completion path at once for the active mission, without the requirement check
        /// that Update performs.
        /// </summary>
        [ContextMenu("DbgCompleteCurrentMission")]
        private void DbgCompleteCurrentMission()
        {
            CompleteMission(GetActiveMission());
        }

        [ContextMenu("DbgShowActiveMission")]
        private void DbgShowActiveMission()
        {
            Debug.Log(ActiveMission == null ? "ActiveMission === null" : ActiveMission.ID);
        }
        
        [ContextMenu("DbgShowStats")]
        private void DbgShowStats()
        {
            Debug.Log("SessionStats:" + JsonUtility.ToJson(SessionStatsManager.Instance.SessionStats, true));
        }

        [ContextMenu("DbgShowAdditiveStats")]
        private void DbgShowAdditiveStats()
        {
            Debug.Log("Additive SessionStats:" + JsonUtility.ToJson(SessionStatsManager.Instance.SessionStatsAccumulator, true));
        }
        
        [ContextMenu("DbgClaimReward")]
        public void DbgClaimReward()
        {
            var cMission = GetCompleteMission();
            if (cMission == null)
            {
                Debug.Log("Complete any mission first");
                return;
            }
                
            ClaimReward(cMission);
        }
        
        [ContextMenu("DbgShowGameState")]
        public void DbgShowGameState()
        {
            var gState = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>();
            Debug.Log(JsonUtility.ToJson(gState));
        }
    }
}
