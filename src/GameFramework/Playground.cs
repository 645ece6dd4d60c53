/*
 * Steers DynamicLevelGenerator through a run and scales its difficulty. StartGeneration must come
 * after Start, which fetches the generator; it sets the first state and asks for the first
 * segment. Each frame, Update moves the generator out of the start states, into Boss and out of
 * CoinBonus, and raises Hardness during GenericLevel. Whenever the generator needs more, Update
 * passes it GetBalance(Hardness), a blend of the Easy and Hard balances. Levels holds block
 * counts, and Start turns its running sums into each level's starting hardness. ProcessBlocks
 * converts the player's height into block counts for the session stats.
 */
using System.Linq;
using UnityEngine;

namespace GameFramework
{
    public class Playground : MonoBehaviour
    {
        public static Playground Instance;

        public int BlocksAfterStart = 6;
        public int BlocksAfterStartTutorial = 15;
        private DynamicLevelGenerator _levelGenerator;
        public int BlocksBonusStage = 8;
        /// <summary>
        /// Player height in blocks; ProcessBlocks writes the stats before updating it, so the stats
        /// lag it by one frame.
        /// </summary>
        private int Blocks;

        /// <summary>
        /// One shared instance: GetBalance overwrites and returns it on every call, so an earlier
        /// result changes with the next call.
        /// </summary>
        private LevelBalance CurrentLevelBalance = new LevelBalance();
        [HideInInspector]
        public int StageMultiplier = 1;

        [Range(0, 1)]
        public float Hardness = 0f;

        public bool DbgDisableAutoUpdateHardness;

        [Header("Hardnesses")]
        public LevelBalance Easy;
        public LevelBalance Hard;

        [Header("Boss")]
        public int[] Levels;

        [Header("Curves")]
        public AnimationCurve sBlocksMinCurve;
        public AnimationCurve sBlocksMaxCurve;
        public AnimationCurve wBlocksMinCurve;
        public AnimationCurve wBlocksMaxCurve;
        public AnimationCurve MonsterDensityCurve;
        public AnimationCurve pCannonCurve;
        public AnimationCurve pBigCannonCurve;
        public AnimationCurve pMovingMonsterCurve;
        public AnimationCurve pRectMonsterCurve;
        public AnimationCurve pSpikyMonsterCurve;
        public AnimationCurve pSpikyBigMonsterCurve;
        public AnimationCurve coin1linesProbCurve;
        public AnimationCurve energyProbCurve;

        /// <summary>
        /// startHardnesses[i] is the share of all Levels blocks up to and including entry i, so the
        /// last entry is 1.
        /// </summary>
        private float[] startHardnesses;
        private int _level;
        private int _levelsSum;

        /// <summary>
        /// Makes StartGeneration act only on its first call; nothing in this class clears it.
        /// </summary>
        private bool _generationStarted;

        public void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // An all-zero Levels gives a sum of 0, and the divisions in GetStartHardness then
            // yield NaN.
            _levelsSum = Levels.Sum();
            startHardnesses = new float[Levels.Length];
            for (int i = 0; i < Levels.Length; ++i)
            {
                startHardnesses[i] = GetStartHardness(i);
            }
            _levelGenerator = GetComponent<DynamicLevelGenerator>();
        }

        public void StartGeneration(bool tutorial)
        {
            if (_generationStarted)
            {
                return;
            }

            _generationStarted = true;
            Jumper.ResetCounters();

            // The tutorial start has its own state, and its length comes from
            // BlocksAfterStartTutorial instead of BlocksAfterStart.
            _levelGenerator.CurState = tutorial
                ? DynamicLevelGenerator.State.TutorialStart
                : DynamicLevelGenerator.State.StartGame;
            _levelGenerator.GenNext(GetBalance(Hardness));
        }

        /// <summary>
        /// Fills the shared CurrentLevelBalance. MonsterDensity blends straight by hardness, and
        /// every other value first maps hardness through its own curve. Mathf.Lerp clamps its
        /// factor to 0..1, so curve values outside that range act as 0 or 1. Block counts are
        /// rounded: Easy sBlocksMin 2, Hard 6 and a curve value of 0.5 give 4, and Mathf.Round
        /// sends an exact .5 to the even integer.
        /// </summary>
        private LevelBalance GetBalance(float hardness)
        {
            CurrentLevelBalance.Hardness = hardness;
            CurrentLevelBalance.MonsterDensity = Mathf.Lerp(Easy.MonsterDensity, Hard.MonsterDensity, hardness);
            CurrentLevelBalance.sBlocksMin =
                (int) Mathf.Round(Mathf.Lerp(Easy.sBlocksMin, Hard.sBlocksMin, sBlocksMinCurve.Evaluate(hardness)));
            CurrentLevelBalance.sBlocksMax =
                (int) Mathf.Round(Mathf.Lerp(Easy.sBlocksMax, Hard.sBlocksMax, sBlocksMaxCurve.Evaluate(hardness)));
            CurrentLevelBalance.wBlocksMin =
                (int) Mathf.Round(Mathf.Lerp(Easy.wBlocksMin, Hard.wBlocksMin, wBlocksMinCurve.Evaluate(hardness)));
            CurrentLevelBalance.wBlocksMax =
                (int) Mathf.Round(Mathf.Lerp(Easy.wBlocksMax, Hard.wBlocksMax, wBlocksMaxCurve.Evaluate(hardness)));
            CurrentLevelBalance.pCannon = Mathf.Lerp(Easy.pCannon, Hard.pCannon, pCannonCurve.Evaluate(hardness));
            CurrentLevelBalance.pBigCannon =
                Mathf.Lerp(Easy.pBigCannon, Hard.pBigCannon, pBigCannonCurve.Evaluate(hardness));
            CurrentLevelBalance.pMovingMonster = Mathf.Lerp(Easy.pMovingMonster, Hard.pMovingMonster,
                pMovingMonsterCurve.Evaluate(hardness));
            CurrentLevelBalance.pRectMonster =
                Mathf.Lerp(Easy.pRectMonster, Hard.pRectMonster, pRectMonsterCurve.Evaluate(hardness));
            CurrentLevelBalance.pSpikyMonster = Mathf.Lerp(Easy.pSpikyMonster, Hard.pSpikyMonster,
                pSpikyMonsterCurve.Evaluate(hardness));
            CurrentLevelBalance.pSpikyBigMonster = Mathf.Lerp(Easy.pSpikyBigMonster, Hard.pSpikyBigMonster,
                pSpikyBigMonsterCurve.Evaluate(hardness));
            CurrentLevelBalance.coin1linesProb = Mathf.Lerp(Easy.coin1linesProb, Hard.coin1linesProb,
                coin1linesProbCurve.Evaluate(hardness));
            CurrentLevelBalance.energyProb = Mathf.Lerp(Easy.energyProb, Hard.energyProb, energyProbCurve.Evaluate(hardness));
            return CurrentLevelBalance;
        }

        private void Update()
        {
            if (!_generationStarted)
            {
                return;
            }

            // Generation stops only when paused while IsFlyStarted is true; when paused before
            // that, it carries on.
            if (CoreSettings.GamePause && GameManager.Instance.IsFlyStarted())
            {
                return;
            }
            
            // States change before the need check, so a new state already applies to a segment
            // generated in the same frame.
            ProcessLevelGeneratorState();

            if (_levelGenerator.IsNeedGenNext())
            {
                if (_levelGenerator.CurState == DynamicLevelGenerator.State.GenericLevel &&
                    !DbgDisableAutoUpdateHardness)
                {
                    // Hardness climbs linearly from this level's start value to the next level's
                    // over Levels[nextLevel] blocks. With Levels {2, 4, 4} the start values are
                    // 0.2, 0.6 and 1.0, so 2 blocks into level 0 give 0.4. On the last level,
                    // nextLevel equals _level and Hardness stays at 1.
                    int nextLevel = Mathf.Min(_level + 1, Levels.Length - 1);
                    // The clamp keeps Hardness from passing the next level's value while the boss
                    // waits for a Common wall pattern.
                    int generatedBlocks = Mathf.Clamp(_levelGenerator.GetGeneratedBlocksCountThisState(), 0, Levels[nextLevel]);
                    float startHardness = startHardnesses[_level];
                    float endHardness = startHardnesses[nextLevel];
                    Hardness = Mathf.Lerp(startHardness, endHardness, generatedBlocks / (float) Levels[nextLevel]);
                }

                _levelGenerator.GenNext(GetBalance(Hardness));
            }

            ProcessBlocks();
            // Passes this frame's height in blocks, which ProcessBlocks has just updated.
            _levelGenerator.SetHeroSeen(Blocks);
        }

        private float GetStartHardness(int level)
        {
            // Take(level + 1) includes the level itself; with Levels {2, 4, 4}, level 1 sums 6 out
            // of 10, giving 0.6.
            int levelsBefore = Levels.Take(level + 1).Sum();
            return levelsBefore / (float)_levelsSum;
        }

        private void ProcessLevelGeneratorState()
        {
            // A boss starts only once the level has enough blocks and the current wall pattern is
            // Common, so the boss always follows a walled section.
            if (_levelGenerator.CurState == DynamicLevelGenerator.State.GenericLevel)
            {
                // On the last level, nextLevel equals _level, so each further boss needs
                // Levels[last] blocks.
                int nextLevel = Mathf.Min(_level + 1, Levels.Length - 1);
                if (_levelGenerator.GetGeneratedBlocksCountThisState() >= Levels[nextLevel] &&
                    _levelGenerator.GetWallPattern() == WallSet.WallConfig.Сommon)
                {
                    _levelGenerator.CurState = DynamicLevelGenerator.State.Boss;
                    // Each transition returns at once, so at most one state change happens per
                    // frame.
                    return;
                }
            }

            // The CoinBonus stage after a boss moves on to the next level, capped at the last
            // entry of Levels.
            if (_levelGenerator.CurState == DynamicLevelGenerator.State.CoinBonus &&
                _levelGenerator.GetGeneratedBlocksCountThisState() >= BlocksBonusStage)
            {
                _levelGenerator.CurState = DynamicLevelGenerator.State.GenericLevel;
                // ++_level increments _level first, and Min then caps it, so the last level
                // repeats.
                _level = Mathf.Min(++_level, Levels.Length - 1);
                return;
            }

            if (_levelGenerator.CurState == DynamicLevelGenerator.State.TutorialStart &&
                _levelGenerator.GetGeneratedBlocksCountThisState() >= BlocksAfterStartTutorial)
            {
                // The tutorial start leads to TutorialEmpty; this method has no transition out of
                // that state.
                _levelGenerator.CurState = DynamicLevelGenerator.State.TutorialEmpty;
                return;
            }

            if (_levelGenerator.CurState == DynamicLevelGenerator.State.StartGame &&
                _levelGenerator.GetGeneratedBlocksCountThisState() >= BlocksAfterStart)
            {
                _levelGenerator.CurState = DynamicLevelGenerator.State.GenericLevel;
                return;
            }
        }

        private void ProcessBlocks()
        {
            // Equals Blocks - 1 but never drops below 0: Blocks 5 gives 4 and Blocks 0 gives 0,
            // because a value below the minimum is set to 0 before the maximum is checked.
            int firstStepBonus = Mathf.Clamp(Blocks - 1, 0, (Blocks - 1));
            SessionStatsManager.Instance.SessionStats.Blocks = firstStepBonus;

            // Each "without" counter follows the block count only while its event count is 0, so
            // it keeps the last value written before the first kill, jumper use or lost life.
            if (SessionStatsManager.Instance.SessionStats.KillEnemy == 0)
            {
                SessionStatsManager.Instance.SessionStats.BlocksWithoutKill = firstStepBonus;
            }

            if (SessionStatsManager.Instance.SessionStats.JumpOnJumper == 0)
            {
                SessionStatsManager.Instance.SessionStats.BlocksWithoutUseJumper = firstStepBonus;
            }

            if (SessionStatsManager.Instance.SessionStats.LostLife == 0)
            {
                SessionStatsManager.Instance.SessionStats.BlocksWithoutDie = firstStepBonus;
            }

            // One block per 3 units of height, rounded: y = 7.4 gives 2.
            Blocks = (int) Mathf.Round(PlayerController.Instance.transform.position.y/3f);
        }

        public DynamicLevelGenerator GetLevelGenerator()
        {
            return _levelGenerator;
        }

        public void NextBackground()
        {
            Background.Instance.SetNextBackground();
        }

        public void OnStageFinish(int level)
        {
            // The stage number also becomes StageMultiplier, and both values fill the localized
            // popup texts.
            StageMultiplier = level;
            SoundManager.PlaySound("stage_title");

            string stageText = I2.Loc.ScriptLocalization.Get("stage_text");
            string multiplierText = I2.Loc.ScriptLocalization.Get("coins_stage_multiplier");
            PopupsManager.Instance.ShowStagePopup(string.Format(stageText, level),
                string.Format(multiplierText, StageMultiplier));
        }

        public void OnLevelEvent(DynamicLevelGenerator.LevgenEvent levev)
        {
            if (levev.eventName == DynamicLevelGenerator.LevgenEvent.EventName.EnterState)
            {
                // The data of an EnterState event holds the new State.
                var newState = (DynamicLevelGenerator.State) levev.data;
                if (newState == DynamicLevelGenerator.State.CoinBonus)
                {
                    Laser.SetMovingMode(Laser.MovingMode.ChaseHero);
                    Background.Instance.UpdateCurrentLight(false);
                }
                else if (newState == DynamicLevelGenerator.State.Boss)
                {
                    Background.Instance.UpdateCurrentLight(true);
                }
            }
            else if (levev.eventName == DynamicLevelGenerator.LevgenEvent.EventName.EnterTunnel)
            {
                // Each tunnel entered advances the background once.
                NextBackground();
            }
        }
    }
}
