/*
 * Runs the first-play tutorial as one coroutine, TutorialFlow, moving through fly, avoid, dash and
 * rocket steps. Between steps it pauses the game through CoreSettings.GamePause, shows speech
 * bubbles and waits for taps, and each step waits for a SessionStats counter to reach its goal.
 * TutorialEnemy reaches back through the static Instance into HitEnemyWhenInvulnerable, which acts
 * on the current step. A second coroutine plays the assistant's in, loop and out animations
 * whenever _showAssistant changes. Completion is read from the tutorial mission on Awake, set
 * again after the last tap, and each step start is logged to analytics.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameFramework;
using I2.Loc;
using PathologicalGames;
using UnityEngine;

public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// Step names are formatted into analytics event names, so renaming a member changes the
        /// logged events.
        /// </summary>
        private enum TutorialSteps
        {
            NotStarted,
            Fly,
            Avoid,
            Dash,
            Rocket
        }

        /// <summary>
        /// Assigned in Awake; TutorialEnemy calls through it when the player touches an enemy.
        /// </summary>
        public static Tutorial Instance;

        public TouchWaiter TouchWaiter;

        //бегающий помощник
        public GameObject tutorial_shake;

        public GameObject TutorialAnimation3;

        public GameObject StartCoinsPrefab;
        public GameObject AvoidableEnemiesPrefab;
        public GameObject EnemyForDashPrefab;

        /// <summary>
        /// Read from the mission state in Init and set to true after the flow's last tap.
        /// </summary>
        private bool _tutorialCompleted;
        private bool _tutorialStarted;
        private bool _waitForClick;

        private int _blockBeforeLastTutMission;
        private bool _invulnerable;


        private bool _assistantAnimations;
        /// <summary>
        /// Polled every frame by AssistantAnimations to show or hide the assistant.
        /// </summary>
        public bool _showAssistant;

        /// <summary>
        /// These three flags are true only while their hint is on screen during the flow.
        /// </summary>
        public bool ShownTapToJump;
        public bool ShownSwipeToDash;
        public bool ShownBoosters;
        
        /// <summary>
        /// Packs for the avoid step; a touched enemy fails and removes the oldest one.
        /// </summary>
        private List<TutorialAvoidablePack> _avoidablePacks;
        /// <summary>
        /// Starts at 45 and becomes the player's height after each failed avoid.
        /// </summary>
        private float _currentAvoidableHeight;

        /// <summary>
        /// Enemies of the dash step, refilled and pruned by CheckDashEnemies.
        /// </summary>
        private List<TutorialEnemy> _dashEnemies;
        private float _currentDashHeight;

        private TutorialSteps _tutorialStep;

        /// <summary>
        /// Localization keys; texts 2, 4 and 6 are used as format strings that take the remaining
        /// count.
        /// </summary>
        private const string newTrainingText1 = "new_tutorial_01";
        private const string newTrainingText2 = "new_tutorial_02";
        private const string newTrainingText3 = "new_tutorial_03";
        private const string newTrainingText4 = "new_tutorial_04";
        private const string newTrainingText5 = "new_tutorial_05";
        private const string newTrainingText6 = "new_tutorial_06";
        private const string newTrainingText7 = "new_tutorial_07";

        public void Awake()
        {
            Instance = this;
            Init();

            tutorial_shake.SetActive(false);
        }

        private void Init()
        {
            // Read once here, so later mission state changes are not seen by this instance.
            _tutorialCompleted = IsTutorialMissionCompleted();
        }

        public bool IsTutorialCompleted()
        {
            return _tutorialCompleted;
        }

        public bool IsTutorialNow()
        {
            // Stays true for the rest of the flow once started, even after _tutorialCompleted is
            // set.
            return !_tutorialCompleted || _tutorialStarted;
        }

        public bool IsInvulnerable()
        {
            return _invulnerable;
        }

        private bool IsTutorialMissionCompleted()
        {
            var tutorialMission = MissionManager.Instance.GetMission("MissionCompleteTutorial");
            if (tutorialMission == null) return true;//добее бы вернуть false но падает UIPlayerBlocks на миссии
            return tutorialMission.CurrentState == Mission.State.CompleteAndHasReward ||
                tutorialMission.CurrentState == Mission.State.Rewarded;
        }

        public void StartTutorial()
        {
            // _tutorialStarted is never reset, so the flow runs at most once per component.
            if (_tutorialStarted) return;
            _tutorialStarted = true;
            StartCoroutine("TutorialFlow");
        }

        public void ReportTutorialDeath(bool laser)
        {
            // Example: step Dash with a laser death logs "tutorial_new_step_Dash_laser_died",
            // without one "tutorial_new_step_Dash_died".
            string result = string.Format("tutorial_new_step_{0}_{1}died", _tutorialStep, laser ? "laser_" : string.Empty);
            AnalyticsManager.Instance.LogEvent(result);
        }

        public void ReportStepStarted()
        {
            string result = string.Format("tutorial_new_step_{0}_started", _tutorialStep);
            AnalyticsManager.Instance.LogEvent(result);
        }

        public void ReportTutorialCompleted()
        {
            AnalyticsManager.Instance.LogEvent("tutorial_new_step_4_completed");
        }

        public void StartAssistantCycle()
        {
            // Same one-time guard for the assistant loop, which never ends.
            if (_assistantAnimations)return;
            _assistantAnimations = true;
            StartCoroutine("AssistantAnimations");
        }

        private IEnumerator TutorialFlow()
        {
            _showAssistant = false;
            // The rocket launcher stays off until the rocket step turns it on.
            PlayerController.Instance.IsRocketLauncherEnabled = false;
            StartAssistantCycle();
            
            _tutorialStep = TutorialSteps.NotStarted;
            ReportStepStarted();
            
		// The first avoidable pack is placed at this height.
		_currentAvoidableHeight = 45;

        yield return null;
        SpawnTutorialAvoidableEnemies();

        yield return null;
                
        //ждем тап
        _invulnerable = true;
        MenuManager.Instance.ShowTextTutorial(ScriptLocalization.Get("tutorial_tap_start"));
        yield return new WaitForSeconds(0.5f);

        // Unpaused so the player can start flying; the loop below polls once per frame.
        CoreSettings.GamePause = false;

        //стартуем
        while (!GameManager.Instance.IsFlyStarted())
        {
            yield return null;
        }

        _tutorialStep = TutorialSteps.Fly;
        ReportStepStarted();

        //запускается протагонист

        //примечание: тап, чтобы взлететь
        MenuManager.Instance.HideTextTutorial();
        MenuManager.Instance.ShowTapToJumpTutorial();
        MenuManager.Instance.ShowTextTutorial2(ScriptLocalization.Get("tap_tutorial"));
        ShownTapToJump = true;

        //ждем 15 блоков
        while (SessionStatsManager.Instance.SessionStats.Blocks < 15)
        {
            yield return null;
        }

        MenuManager.Instance.HideTextTutorial2();

        // Switches gravity, stops the body and tweens it to (8.4, 50) over half a second before
        // the pause.
        PlayerController.Instance.gravitySwitch();
        PlayerController.Instance.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        PlayerController.Instance.GetComponent<Rigidbody2D>().DOMove(new Vector2(8.4f, 50), 0.5f);
        PlayerController.Instance.SetNextJumpDirection(true);

        // Zeroed so only avoids made from the avoid step onward count.
        SessionStatsManager.Instance.SessionStats.AvoidMonster = 0;        
        CoreSettings.GamePause = true;

        yield return new WaitForSeconds(0.5f);
        
        PopupsManager.Instance.HideCheckBox();
        _showAssistant = true;
        PopupsManager.Instance.ShowSpeechBuble(ScriptLocalization.Get(newTrainingText1));
        yield return new WaitForSeconds(0.5f);
        // Blocks this flow until TouchWaiter reports a touch.
        yield return StartCoroutine(WaitForClick());

        PopupsManager.Instance.HideSpeechBuble();
        _showAssistant = false;
        PopupsManager.Instance.SetCheckBoxActive(false);
        yield return new WaitForSeconds(0.5f);

        _tutorialStep = TutorialSteps.Avoid;
        ReportStepStarted();

        CoreSettings.GamePause = false;

        //уходит на второй уровень
        //примечание избежать ловушек
        //ждем пока не обойдёт 3 ловушки
        while (SessionStatsManager.Instance.SessionStats.AvoidMonster < 3)
        {
            yield return null;
						string tr = ScriptLocalization.Get(newTrainingText2);
						int enemiesToComplete = 3 - SessionStatsManager.Instance.SessionStats.AvoidMonster;
						enemiesToComplete = Mathf.Clamp(enemiesToComplete, 0, 3);
						tr = string.Format(tr, enemiesToComplete.ToString());
						PopupsManager.Instance.ShowCheckBox(tr);
						
						
        }

        // Remaining packs are completed, then the list is cleared so the dash step starts empty.
        foreach(var pack in _avoidablePacks)
			{
				pack.Complete();
			}

        _avoidablePacks.Clear();

        ShownTapToJump = false;
        MenuManager.Instance.HideTapToJumpTutorial();

        PopupsManager.Instance.SetCheckBoxActive(true);

        SessionStatsManager.Instance.SessionStats.KillEnemyByDash = 0;        

        //переходит на третий уровень
        CoreSettings.GamePause = true;

        PlayerController.Instance.gravitySwitch();
        PlayerController.Instance.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        //используйте свайпы, чтобы идти
        SpawnFirstEnemyForDash();
        
        yield return new WaitForSeconds(0.5f);
        
        PopupsManager.Instance.HideCheckBox();
        _showAssistant = true;
        PopupsManager.Instance.ShowSpeechBuble(ScriptLocalization.Get(newTrainingText3));
        MenuManager.Instance.ShowSwipeToDashTutorial();
        ShownSwipeToDash = true;
        
        CoreSettings.GamePause = false;
        
        // Zeroed after the unpause so only dashes and kills from this point count.
        SessionStatsManager.Instance.SessionStats.KillEnemyByDash = 0;
        SessionStatsManager.Instance.SessionStats.Dash = 0;

        // Jumping is off until the first dash, leaving the swipe as the only move.
        PlayerController.Instance.CanJump = false;

        _tutorialStep = TutorialSteps.Dash;
        ReportStepStarted();

        

        //ждем как он сделает свайп
        while (SessionStatsManager.Instance.SessionStats.Dash == 0)
        { 
            // Energy is topped up to 1 whenever it hits 0, so a dash is always possible.
            if (PlayerController.Instance.Energy == 0)
                {
                    PlayerController.Instance.Energy += 1;
                    EnergyIndicator.Instance.UpdateValue();
                }
				yield return null;
        }

        PopupsManager.Instance.HideSpeechBuble();
        _showAssistant = false;
        PopupsManager.Instance.SetCheckBoxActive(false);

        PlayerController.Instance.CanJump = true;

        //ждем пока он не убьёт рывком 3 врагов
        while (SessionStatsManager.Instance.SessionStats.KillEnemyByDash < 3)
        {
			
            yield return null;
            if (PlayerController.Instance.Energy == 0)
                {
                    PlayerController.Instance.Energy += 1;
                    EnergyIndicator.Instance.UpdateValue();
                }
			string tr = ScriptLocalization.Get(newTrainingText4);
						int enemiesToComplete = 3 - SessionStatsManager.Instance.SessionStats.KillEnemyByDash;
						enemiesToComplete = Mathf.Clamp(enemiesToComplete, 0, 3);
						tr = string.Format(tr, enemiesToComplete.ToString());
						PopupsManager.Instance.ShowCheckBox(tr);
						CheckDashEnemies();
        }

        // Leftover dash enemies are killed and the list cleared.
        foreach(var enemy in _dashEnemies)
			{
				enemy.Die();
			}

			_dashEnemies.Clear();

			

        //дальше переходит на 4 уровень
        MenuManager.Instance.HideSwipeToDashTutorial();
        ShownSwipeToDash = false;

        PopupsManager.Instance.SetCheckBoxActive(true);

        // Waits for the dash wave to end before switching gravity and pausing.
        while (PlayerController.Instance.z_dashwave)
        {
            yield return null;
        }

        PlayerController.Instance.gravitySwitch();
        PlayerController.Instance.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        CoreSettings.GamePause = true;
        yield return new WaitForSeconds(0.5f);

        PopupsManager.Instance.HideCheckBox();
        _showAssistant = true;
        PopupsManager.Instance.ShowSpeechBuble(ScriptLocalization.Get("energy_tutorial"));

        //примечание бонус w/ большой иконкой
        EnergyIndicator.Instance.ShowBigEnergy();

        GameObject energyPrefab = PrefabHolder.Instance.GetPrefab("energy");
        // An energy pickup appears at x 10.5, 5 units above the player, growing from zero to full
        // size over one second.
        var energyPos = new Vector3(10.5f, PlayerController.Instance.transform.position.y + 5);
        var energy = Instantiate(energyPrefab, energyPos, Quaternion.identity);
        energy.transform.localScale = Vector3.zero;
        energy.transform.DOScale(Vector3.one, 1);

        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(WaitForClick());
        
        EnergyIndicator.Instance.HideBigEnergy();

        // The second bubble plays TutorialAnimation3 alongside its text.
        PopupsManager.Instance.ShowSpeechBubleWithAnimation(ScriptLocalization.Get(newTrainingText5), TutorialAnimation3);
        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(WaitForClick());

        PopupsManager.Instance.HideSpeechBuble();
        _showAssistant = false;

        yield return new WaitForSeconds(0.5f);

        _tutorialStep = TutorialSteps.Rocket;
        ReportStepStarted();

        _invulnerable = false;

        CoreSettings.GamePause = false;

        PopupsManager.Instance.SetCheckBoxActive(false);

        //включается ракетная установка
        PlayerController.Instance.IsRocketLauncherEnabled = true;
        // The generator switches to its tutorial-with-enemies state with a tile offset of 12 for
        // the rocket step.
        Playground.Instance.GetLevelGenerator().CurState = DynamicLevelGenerator.State.TutorialWithEnemies;
        Playground.Instance.GetLevelGenerator().BlockTileGenOffset = 12;

        //выходит ракетная подсказка
        // подсказка про бустер
        BoostHelpers.Instance.ShowBoosterHelp();
        ShownBoosters = true;

        //пока не убил 3 монстра
        while (SessionStatsManager.Instance.SessionStats.KillEnemyByRocket < 3)
        {
				string tr = ScriptLocalization.Get(newTrainingText6);
						int enemiesToComplete = 3 - SessionStatsManager.Instance.SessionStats.KillEnemyByRocket;
						enemiesToComplete = Mathf.Clamp(enemiesToComplete, 0, 3);
						tr = string.Format(tr, enemiesToComplete);
						PopupsManager.Instance.ShowCheckBox(tr);
            yield return null;
        }

        //заканчиваем уровень
        PlayerController.Instance.IsRocketLauncherEnabled = false;
        
        ShownBoosters = false;
        
        BoostHelpers.Instance.HideBoosterHelp();

        PopupsManager.Instance.SetCheckBoxActive(true);

        PlayerController.Instance.gravitySwitch();
        PlayerController.Instance.transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        CoreSettings.GamePause = true;
        yield return new WaitForSeconds(0.5f);

        PopupsManager.Instance.HideCheckBox();
        _showAssistant = true;
        //тренировка закончена
        PopupsManager.Instance.ShowSpeechBuble(ScriptLocalization.Get(newTrainingText7));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(WaitForClick());

        // Set after the final tap, before the completion event and GameScores.Show.
        _tutorialCompleted = true;


        PopupsManager.Instance.HideSpeechBuble();
        _showAssistant = false;

        yield return new WaitForSeconds(0.5f);
        ReportTutorialCompleted();

        GameScores.Instance.Show();

        yield return null;
    }

    private IEnumerator WaitForClick()
    {
        // Starts the waiter, then polls it each frame until a touch is reported.
        TouchWaiter.StartWait();

        while (!TouchWaiter.IsTouched())
        {
            yield return null;
        }
    }

        private IEnumerator AssistantAnimations()
    {
        tutorial_shake.SetActive(true);
        // Each cycle waits for _showAssistant, plays the in clip with a sound until it ends,
        // loops, and plays the out clip once _showAssistant is false; if it turns false during the
        // in clip, out follows right after.
        while (true)
        {
            while (!_showAssistant)
            {
                yield return null;
            }
            tutorial_shake.GetComponent<Animation>().Play("a_tutor_in");

            SoundManager.PlaySound("Tutorial_Assistant_Appear");
            while (tutorial_shake.GetComponent<Animation>().isPlaying)
            {
                yield return null;
            }
            tutorial_shake.GetComponent<Animation>().Play("a_tutor_loop");

            while (_showAssistant)
            {
                yield return null;
            }
            tutorial_shake.GetComponent<Animation>().Play("a_tutor_out");
        }
    }

    public void SpawnTutorialCoins()
    {
        SpawnPool coinPool = PathologicalGames.PoolManager.Pools["Coins"];
        // Spawns one pooled coin at each child's local position under StartCoinsPrefab.
        foreach (Transform t in StartCoinsPrefab.transform)
        {
            coinPool.Spawn("coin1", t.localPosition, Quaternion.identity);
        }
    }

    public void SpawnTutorialAvoidableEnemies()
    {
        var height = _currentAvoidableHeight;
        var enemies = GameObject.Instantiate<GameObject>(AvoidableEnemiesPrefab);

        enemies.transform.localScale = Vector3.one;
        enemies.transform.rotation = Quaternion.identity;
        // Placed at x 0 and the current avoidable height; the list is created on first use.
        enemies.transform.position = new Vector3(0, height);

        if(_avoidablePacks == null)
			{
				_avoidablePacks = new List<TutorialAvoidablePack>();
			}

        _avoidablePacks.Add(enemies.GetComponent<TutorialAvoidablePack>());
    }

    public void SpawnFirstEnemyForDash()
    {
        var enemy = GameObject.Instantiate<GameObject>(EnemyForDashPrefab);
        enemy.transform.localScale = Vector3.zero;
        enemy.transform.rotation = Quaternion.identity;
        enemy.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);

        var initialPosition = PlayerController.Instance.transform.position;

        float offset = 5.0f;
        enemy.transform.position = initialPosition + new Vector3(0, offset);

        // Later dash enemies are stacked upward from this height.
        _currentDashHeight = initialPosition.y + offset;
        _dashEnemies = new List<TutorialEnemy>();
        _dashEnemies.Add(enemy.GetComponent<TutorialEnemy>());
    }

    public void SpawnEnemyForDash()
    {
        // Integer Random.Range excludes its max, so each enemy is 10 to 14 units above the last,
        // at x 7 to 13: from 55, a roll of 12 gives 67.
        _currentDashHeight += UnityEngine.Random.Range(10, 15);

        var enemy = GameObject.Instantiate<GameObject>(EnemyForDashPrefab);
        enemy.transform.localScale = Vector3.zero;
        enemy.transform.rotation = Quaternion.identity;
        enemy.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        var position = new Vector3(UnityEngine.Random.Range(7, 14), _currentDashHeight, 0);
        enemy.transform.position = position;

        _dashEnemies.Add(enemy.GetComponent<TutorialEnemy>());
    }

    public void HitEnemyWhenInvulnerable(TutorialEnemy enemy)
    {
        // In the avoid step a hit fails the oldest pack, spawns a new one at the player's height,
        // lifts the player and zeroes the avoid counter, so three avoids must follow in a row.
        if(_tutorialStep == TutorialSteps.Avoid)
        {
            if(_avoidablePacks.Count > 0)
			{
				_avoidablePacks[0].Fail();
				_avoidablePacks.RemoveAt(0);
			}

			_currentAvoidableHeight = PlayerController.Instance.transform.position.y;
			SpawnTutorialAvoidableEnemies();
			StartCoroutine("AvoidEnemyMovePlayer");
            SessionStatsManager.Instance.SessionStats.AvoidMonster = 0;
        }

		// In the dash step a touched enemy always dies and leaves the list, but counts as a kill
		// only while the dash wave is active.
		if (_tutorialStep == TutorialSteps.Dash)
        {
            enemy.Die();   
            _dashEnemies.Remove(enemy);

            if(PlayerController.Instance.z_dashwave)
            {
                SessionStatsManager.Instance.SessionStats.KillEnemyByDash += 1;     
            }
        }
    }

    private IEnumerator AvoidEnemyMovePlayer()
    {
        // The game stays paused while the body tweens 5 units up, and unpauses when the tween
        // completes.
        CoreSettings.GamePause = true;

        PlayerController.Instance.gravitySwitch();
        PlayerController.Instance.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        var targetHeight = PlayerController.Instance.transform.position.y + 5;

        PlayerController.Instance.SetNextJumpDirection(true);
        yield return PlayerController.Instance.GetComponent<Rigidbody2D>().DOMove(new Vector2(8.4f, targetHeight), 0.5f).WaitForCompletion();

        CoreSettings.GamePause = false;
    }

    private void CheckDashEnemies()
    {
    	// Below 5 enemies one is added per call, so the list fills within a few frames; otherwise
    	// the first enemy more than 10 units below the player is removed.
    	if(_dashEnemies.Count < 5)
    	{
    		SpawnEnemyForDash();
    	}
    	else
    	{
    		var playerPosition = PlayerController.Instance.transform.position;
    		foreach(var enemy in _dashEnemies)
    		{
    			if(enemy.transform.position.y + 10 < playerPosition.y)
    			{
    				enemy.Die();
    				_dashEnemies.Remove(enemy);
    				// Returning right after Remove ends the foreach before it can continue over
    				// the changed list.
    				return;
    			}
    		}
    	}
    }
}
