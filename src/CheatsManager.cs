/*
 * Draws an IMGUI debug overlay whose Cheats button cycles through four pages: stats and saves,
 * missions, upgrades, and timers. Each page edits the shared game state directly. The
 * inspector-set TimeScale is copied into Time.timeScale every frame. A bot toggle makes
 * FixedUpdate start a coroutine that jumps and dashes at random intervals and turns on god mode.
 * Clearing the toggle stops the coroutine, and isThinking keeps it from being started twice.
 */
using System;
using System.Collections;
using UnityEngine;
using GameFramework;

public class CheatsManager : MonoBehaviour
{
    /// <summary>
    /// Optional FPS display object toggled on page 4; the null check lets it be left empty.
    /// </summary>
    [SerializeField] private GameObject _fpsGameObject;
    private bool isThinking;

    public bool IsBotEnabled;

	/// <summary>
	/// Only used to show the level for the current experience.
	/// </summary>
	ExperienceHelper expHelper;
    
    [Range(0f, 3f)]
    public float TimeScale = 1;

    /// <summary>
    /// Current page, 0 to 4; page 0 shows only the Cheats button and the cheated label.
    /// </summary>
    private int cheats;

    public void Awake()
    {
        expHelper = new ExperienceHelper();
    }

    public void Update()
    {
        // Overwrites Time.timeScale every frame, so any other change to it lasts at most until the
        // next Update while this component is enabled.
        Time.timeScale = TimeScale;
    }

    private void FixedUpdate()
    {
        if (IsBotEnabled)
        {
            // isThinking becomes true on the first FixedUpdate with the bot on, so the opening
            // dash, the coroutine start and god mode run once per activation.
            if (!isThinking)
            {
                isThinking = true;

                // The opening dash is only tried before flight has started.
                if (PlayerController.Instance != null && !PlayerController.Instance.IsFlyStarted())
                    PlayerController.Instance.TryToDash();

                // Started by name so the StopCoroutine call below can stop it by the same name.
                StartCoroutine("BotThink");
                if (PlayerController.Instance != null)
                    PlayerController.Instance.IsGodMode = true;
            }
        }
        else
        {
            if (isThinking)
                StopCoroutine("BotThink");

            isThinking = false;
        }
    }

    /// <summary>
    /// Loops until stopped. It waits 0.5 to 0.7 s in the boss state and 0.25 to 0.55 s otherwise,
    /// then jumps. When energy is above zero it also dashes on about one pass in twenty, because
    /// Random.value must exceed 0.95.
    /// </summary>
    private IEnumerator BotThink()
    {
        while (true)
        {
            bool isBoss = Playground.Instance.GetLevelGenerator().CurState == DynamicLevelGenerator.State.Boss;

            yield return new WaitForSeconds(isBoss
                ? UnityEngine.Random.Range(0.5f, 0.7f)
                : UnityEngine.Random.Range(0.25f, 0.55f));

            PlayerController.Instance.TryToJump();

            if (PlayerController.Instance.Energy > 0 && UnityEngine.Random.value > 0.95f)
                PlayerController.Instance.TryToDash();
        }
    }

    private void OnGUI()
    {       
	    // Scales the GUI so a layout 400 units wide fills the screen; on a 1200-pixel-wide screen
	    // the scale is 3 and every control is drawn three times as large.
	    float scale = Screen.width / 400f;
	    GUI.matrix = Matrix4x4.Scale(Vector3.one * scale);

        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();

        if (GUILayout.Button("Cheats"))
        {
            // Cycles 0, 1, 2, 3, 4 and back to 0. Any press, even one that returns to page 0,
            // marks the saved game as cheated.
            cheats = (cheats + 1) % 5;
            gameState.IsPlayerUseCheats = true;
        }

        if (StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().IsPlayerUseCheats)
            GUILayout.Label("!cheated game");

        if (cheats == 1)
        {
            GUILayout.Label("Stats:");
            GUILayout.Label("Batteries " + gameState.Battery);
            if (GUILayout.Button("battery +10"))
            {
                gameState.Battery += 10;
            }

            GUILayout.Label("Coins= " + gameState.Coins);
            if (GUILayout.Button("coins +1000"))
            {
                gameState.Coins += 1000;
            }

            GUILayout.Label("Exp= " + gameState.Experience);
            GUILayout.Label("Level= " + expHelper.GetLevelByExp(gameState.Experience));
            if (GUILayout.Button("exp +100"))
            {
                gameState.Experience += 100;
            }

            if (GUILayout.Button("Reset exp"))
            {
                gameState.Experience = 0;
            }
            // Wipes the store pool, the current mission's session counters and all PlayerPrefs,
            // then quits the application.
            if (GUILayout.Button("reset progress"))
            {
                StoreDataSingleton.GetInstance().StoreDataPool.Clean();

                SessionStatsManager.Instance.Clear(MissionManager.Instance.GetCurrentMission().ID);
                PlayerPrefs.DeleteAll();
                Application.Quit();
            }  
            
            if (GUILayout.Button("Bot"))
            {
                IsBotEnabled = !IsBotEnabled;
            }     
            
            if (GUILayout.Button("Show Snapshots"))
            {
                Prime31.PlayGameServices.showSnapshotList (5, "Snapshots", false, true);
            }
            
            if (GUILayout.Button("Save snapshot"))
            {
                iCloud.Instance.PutIn();
            }     

            if (GUILayout.Button("Load snapshot"))
            {
                iCloud.Instance.Load();
            }     
        }

        if (cheats == 2)
        {
            GUILayout.Label("Missions:");
            if (GUILayout.Button("Complete current mission"))
            {
                // SendMessage looks the method up by name on the mission manager's GameObject, so
                // renaming that method breaks this button without a compile error.
                MissionManager.Instance.SendMessage("DbgCompleteCurrentMission");
            }

            if (GUILayout.Button("Complete all missions"))
            {
                foreach (var m in MissionManager.Instance.MissionsOrderedList)
                {
                    // Only the state field is set in this loop; no reward amounts are added here.
                    m.CurrentState = Mission.State.Rewarded;
                }
            }

            if (GUILayout.Button("Reset counters"))
            {
                SessionStatsManager.Instance.Clear(MissionManager.Instance.GetCurrentMission().ID);
            }

            // Shows the session stats as indented JSON; JsonUtility writes only the fields Unity
            // can serialize.
            string json = JsonUtility.ToJson(SessionStatsManager.Instance.SessionStats, true);
            GUILayout.Label(json);
        }

        if (cheats == 3)
        {
            GUILayout.Label("Upgrades:");
            if (GUILayout.Button("Upgrade HP"))
            {
                UpgradeManager.IncUpgradeLevel(Upgrade.UpgradeType.Lives);
            }
            if (GUILayout.Button("Upgrade Energy"))
            {
                UpgradeManager.IncUpgradeLevel(Upgrade.UpgradeType.Energy);
            }
            if (GUILayout.Button("Upgrade Rocket"))
            {
                UpgradeManager.IncUpgradeLevel(Upgrade.UpgradeType.Rocket);
            }
            if (GUILayout.Button("Upgrade Magnet"))
            {
                UpgradeManager.IncUpgradeLevel(Upgrade.UpgradeType.Magnet);
            }
            if (GUILayout.Button("Reset Upgrades"))
            {
                // A newly constructed GameState supplies the starting upgrade levels, which
                // replace the saved ones.
                var tmpGS = new StoreData.GameState();
                StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().UpgradeLevel = tmpGS.UpgradeLevel;
            }  
        }
        if (cheats == 4)
        {
            GUILayout.Label("Timers:");
            
            if (GUILayout.Button("Show FPS"))
            {
                if (_fpsGameObject != null)
                {
                    _fpsGameObject.SetActive(!_fpsGameObject.activeSelf);
                }
            }            
            
            if (GUILayout.Button("Show gift"))
            {
                MenuManager.Instance.GoToGiftMenu();
            }
            
            if (GUILayout.Button("Show rate"))
            {
                MenuManager.Instance.GoToRate();
            }

            if (GUILayout.Button("Reset rate parameters"))
            {
                RateMenu.ResetRateParameters();
            }
            
            if (GUILayout.Button("Reset gift timer"))
            {
                GiftMenu.ResetTimer();
            }
            
            if (GUILayout.Button("Reset roulette timer"))
            {
                Roulette.Roulette.ResetTimer();
            }
        }
    }
}
