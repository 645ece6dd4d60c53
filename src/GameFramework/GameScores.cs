/*
 * Drives the end-of-flight results screen. Preload caches the child UI objects once. Show is the
 * entry point: it logs analytics, closes the session, fills in mission and experience progress and
 * picks which exit button to show. The Menu callbacks then select that button, start the meter
 * view and stop pending coroutines. Show stores the chosen button in _defaultSelect and the
 * session coin total in _coinsForSession, and OnActivated and WatchVideo read them later. The
 * rewarded-video button moves between Loading, Active and Inactive looks, and a rewarded video
 * adds the session coin total to the saved balance and animates the counter.
 */
using UnityEngine;
using System.Collections;
using StoreData;
using System.Collections.Generic;
using Boosters;
using DesignData;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace GameFramework
{
    /// <summary>
    /// Шторка статистики и подсчетов монет
    /// </summary>
    public class GameScores : Menu
    {
        /// <summary>
        /// Visual states of the x2 coins video button; SetVideoButtonActive defines what each one
        /// sets.
        /// </summary>
        private enum VideoButtonState
        {
            Loading,
            Active,
            Inactive
        }

        /// <summary>
        /// Set in Preload to the last instance preloaded, giving other code static access to this
        /// screen.
        /// </summary>
        public static GameScores Instance;

        /// <summary>
        /// Used as the button's override sprite in both the Loading and Inactive states.
        /// </summary>
        [SerializeField]
        private Sprite _disabledVideoSprite;

        //Ссылки на графические элементы
        private GameObject _defaultSelect;
        private Transform _missionText;

        private GameObject _btnClaimReward;
        private GameObject _btnMainMenu;
        private GameObject _btnNewUpgrades;
        private GameObject _btnVideo;

        private SimpleProgressBar _progressBarMission;
        private SimpleProgressBar _progressBarXp;

        private GameObject _lowerPart;
        private TextMeshProUGUI _levelText;

        /// <summary>
        /// True while WatchVideo runs; VideoClicked returns early while it is set, so a second
        /// video cannot start during the first.
        /// </summary>
        private bool _blocked;
        /// <summary>
        /// Session coins plus distance reward, captured in ShowVideoButtonIfNessesery; WatchVideo
        /// adds exactly this amount on a reward.
        /// </summary>
        private int _coinsForSession;

        /// <summary>
        /// Прелоад
        /// </summary>
        public override void Preload()
        {
            Instance = this;

            // All lookups use hard-coded child names under GameEnd, so renaming a child in the
            // hierarchy makes these lines throw a null reference.
            Transform gameEnd = transform.FindChild("GameEnd");

            Transform topPart = transform.FindChild("GameEnd").FindChild("top_part");
            _missionText = topPart.FindChild("missionDisclamerText");
            _progressBarMission = topPart.FindChild("progressBar").GetComponent<SimpleProgressBar>();

            _btnClaimReward = gameEnd.FindChild("bottom_part").FindChild("btnBack2Missions").gameObject;
            _btnMainMenu = gameEnd.FindChild("bottom_part").FindChild("btnBack2Menu").gameObject;
            _btnNewUpgrades = gameEnd.FindChild("bottom_part").FindChild("btnBack2Upgrades").gameObject;
            // All three exit buttons start hidden; Show turns on exactly one of them.
            _btnMainMenu.SetActive(false);
            _btnClaimReward.SetActive(false);
            _btnNewUpgrades.SetActive(false);

            GameObject middlePart = gameEnd.FindChild("middle_part").gameObject;

            _progressBarXp = middlePart.transform.FindChild("progressBar").gameObject.GetComponent<SimpleProgressBar>();
            _levelText = middlePart.transform.FindChild("lvlText").GetComponent<TextMeshProUGUI>();

            _lowerPart = gameEnd.FindChild("lower_part").gameObject;

            // On tvOS the video button is never looked up, so _btnVideo stays null; Show only
            // touches it behind a tvOS check.
            if (!CoreSettings.tvOS)
            {
                _btnVideo = _lowerPart.transform.FindChild("btnCoinsx2").gameObject;
            }
        }

        /// <summary>
        /// Активация шторки
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // _defaultSelect holds whatever Show last assigned, and is null if Show has not yet
            // chosen a button.
            MenuManager.Instance.ChangeSelection(_defaultSelect);
        }

        /// <summary>
        /// Конец анимации открытия
        /// </summary>
        protected override void OnFinishOpening()
        {
            base.OnFinishOpening();

            // Show first puts Meters in its initial view, and it is switched to active only here,
            // after the opening animation ends.
            _lowerPart.GetComponent<Meters>().SetActive();
        }

        /// <summary>
        /// Реаакция на закрытие
        /// </summary>
        protected override void OnStartClosing()
        {
            base.OnStartClosing();

            // Stopping by name works only because ShowVideoButtonIfNessesery starts the coroutine
            // with the string overload; the IEnumerator overload would leave it running after
            // close.
            StopCoroutine("ActivateVideoButtonWhenReady");
        }

        /// <summary>
        /// Обработка кнопки назад андроида
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackPressed()
        {
            SoundManager.PlaySoundUI("Window_Close");

            // Returning true reports the back press as handled.
            MenuManager.Instance.RestartAndGoToMainMenu();

            return true;
        }

        /// <summary>
        /// Показать или скрыть кнопку реванша
        /// </summary>
        /// <param name="show"></param>
        public void ShowTryAgainButton(bool show)
        {
            // Looked up by path on every call rather than cached in Preload.
            transform.FindChild("GameEnd/bottom_part/btnTryAgain").gameObject.SetActive(show);
        }

        /// <summary>
        /// Анимации изменения прогрессбара опыта
        /// </summary>
        /// <param name="startExperience">Исходный опыт</param>
        /// <param name="targetExperience">Целевой опыт</param>
        private IEnumerator ShowExperienceAnimations(int startExperience, int targetExperience)
        {
            // Walks the gain one level at a time and animates the bar across each level's span.
            // GetExpOnLevel values are treated as cumulative thresholds, since the current level's
            // value is subtracted. Example: thresholds 100 for level 2 and 250 for level 3, start
            // 160, target 300. The segment end is min(250, 300) = 250, the bar moves from 60/150 =
            // 0.4 to 150/150 = 1.0 over 0.6 s, the level becomes 3, and the loop continues from
            // 250.
            ExperienceHelper experienceHelper = new ExperienceHelper();
            int maxLevel = experienceHelper.GetLevelsCount();
            int currentExperience = startExperience;
            int currentLevel = experienceHelper.GetLevelByExp(currentExperience);

            float currentK;
            while (currentExperience < targetExperience)
            {
                // At max level there is no next threshold, so the bar is shown full with empty
                // custom text and the loop ends.
                if (currentLevel < maxLevel)
                {
                    int experienceToNextLevel = experienceHelper.GetExpOnLevel(currentLevel + 1);
                    // Clamping to the target makes a gain that ends mid-level stop partway through
                    // the bar.
                    int currentTargetExperience = Mathf.Min(experienceToNextLevel, targetExperience);

                    int relativeCurrentExperience = currentExperience -
                                                    experienceHelper.GetExpOnLevel(currentLevel);
                    int relativeTargetExperience = currentTargetExperience -
                                                   experienceHelper.GetExpOnLevel(currentLevel);

                    int relativeLevelCost = experienceToNextLevel -
                                            experienceHelper.GetExpOnLevel(currentLevel);

                    _progressBarXp.UseCustomText = false;
                    currentK = Mathf.Clamp01((float) relativeCurrentExperience/relativeLevelCost);
                    float targetK = Mathf.Clamp01((float) relativeTargetExperience/relativeLevelCost);
                    // A full bar takes one second, and partial segments scale linearly with the
                    // fraction covered.
                    float progressBarTime = 1f*(targetK - currentK);

                    _progressBarXp.Percent = currentK;
                    _progressBarXp.MaxValue = relativeLevelCost;
                    // The starting fill is shown for a second before it animates.
                    yield return new WaitForSeconds(1f);

                    // Tweens the captured local currentK and pushes it into the bar on every
                    // update.
                    Tweener tweener = DOTween.To(() => currentK, (x) => currentK = x, targetK, progressBarTime)
                        .SetEase(Ease.Linear);
                    tweener.OnUpdate(() => { _progressBarXp.Percent = currentK; });

                    SoundManager.PlaySound("Mission_Completed");

                    yield return tweener.WaitForCompletion();
                    // The absolute value is set after the tween so the bar's number matches the
                    // segment end.
                    _progressBarXp.Value = relativeTargetExperience;

                    currentExperience = currentTargetExperience;

                    // True only when the segment ended exactly on the threshold, that is, when the
                    // target was not below it.
                    if (currentExperience == experienceToNextLevel)
                    {
                        currentLevel++;
                        GetComponent<Animator>().SetTrigger("levelUp");
                        SoundManager.PlaySound("New_Level_Achieved");

                        yield return new WaitForSeconds(1f);
                        _levelText.text = currentLevel.ToString();

                        if (currentLevel < maxLevel)
                        {
                            // The bar is emptied for the next level's segment; at max level it
                            // stays full, and the else branch ends the loop on the next pass.
                            _progressBarXp.Percent = 0f;
                        }
                    }
                }
                else
                {
                    _progressBarXp.UseCustomText = true;
                    _progressBarXp.CustomText = string.Empty;
                    _progressBarXp.Percent = 1f;
                    break;
                }
            }
            yield return null;
        }

        /// <summary>
        /// Показать шторку из цитадели
        /// </summary>
        public void Show()
        {
            // Analytics events are built from session stats before
            // SessionStatsManager.FinishSession runs further down, and the coin counter is set to
            // the session start value before any video reward animates it.
            ShareScript.ToShare = SessionStatsManager.Instance.SessionStats.Blocks;
            MenuManager.Instance.GoToScore();

            if (!CoreSettings.tvOS)
            {
                ShowVideoButtonIfNessesery();
            }

            // Clears any block left from a previous showing so the video button responds again.
            _blocked = false;

            //Аналитика - лог по реванам

            Dictionary<string, string> parameters2 = new Dictionary<string, string>();
            parameters2.Add("count_revives_this_flight", ReviveMenu.Instance.CurrentReviveNumber.ToString());
            AnalyticsManager.Instance.LogEventWithParameters("revives_used", parameters2);

            Dictionary<string, string> parametersH = new Dictionary<string, string>();
            parametersH.Add("height", GetHeightForFlurry(SessionStatsManager.Instance.SessionStats.Blocks).ToString());
            parametersH.Add("coins_earned",
                            AnalyticsManager.CointToGroup(SessionStatsManager.Instance.SessionStats.Coins +
                                                          SessionStatsManager.Instance.GetRewardForDistance()));
            // The share flow receives the same height and coin group as the records event.
            ShareScript.ToShareEvent = parametersH;

            int level = new ExperienceHelper().GetLevelByExp(StoreDataSingleton.GetInstance().
                StoreDataPool.Get<GameState>().Experience);
            // The event name embeds the player level; for example, level 5 logs lvl_5_records.
            AnalyticsManager.Instance.LogEventWithParameters(string.Format("lvl_{0}_records", level), parametersH);


            bool success = MissionManager.Instance.IsMissionCompleteThisSession;
            int order = MissionManager.Instance.GetCurrentMission().Order;

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // Mission order is positive on success and negative on failure; a failed mission with
            // order 7 logs -7.
            parameters.Add("mission_complete", (success ? order : -order).ToString());
            parameters.Add("height", GetHeightForFlurry(SessionStatsManager.Instance.SessionStats.Blocks).ToString());
            //лог события "показать результаты"
            AnalyticsManager.Instance.LogEventWithParameters("result_screen_show", parameters);

            //Аналитика - лог по полету с усилителями

            int player_lvl = new ExperienceHelper().GetLevelByExp(StoreDataSingleton.GetInstance().
                StoreDataPool.Get<GameState>().Experience);

            int active_mission_ID = MissionManager.Instance.GetCurrentMission().Order;

            Dictionary<string, string> parameters3 = new Dictionary<string, string>();
            {
                parameters3.Add("height", GetHeightForFlurry(SessionStatsManager.Instance.SessionStats.Blocks).ToString());
                parameters3.Add("coins_earned", AnalyticsManager.CointToGroup(SessionStatsManager.Instance.SessionStats.Coins + SessionStatsManager.Instance.GetRewardForDistance()));
                parameters3.Add("player_lvl", player_lvl.ToString());
                parameters3.Add("active_mission_ID", active_mission_ID.ToString());
            }

            // One digit per booster, 1 when active; with only shield and regeneration active the
            // name is booster_use_1_0_1_0_records.
            string eventName = string.Format("booster_use_{0}_{1}_{2}_{3}_records",
                BoosterManagerSingleton.GetInstance().IsBoosterActive(BoosterManager.BoosterName.StrongShield) ? 1 : 0,
                BoosterManagerSingleton.GetInstance().IsBoosterActive(BoosterManager.BoosterName.DeadlyDash) ? 1 : 0,
                BoosterManagerSingleton.GetInstance().IsBoosterActive(BoosterManager.BoosterName.Regeneration) ? 1 : 0,
                BoosterManagerSingleton.GetInstance().IsBoosterActive(BoosterManager.BoosterName.RapidReload) ? 1 : 0);

            AnalyticsManager.Instance.LogEventWithParameters(eventName, parameters3);

            _lowerPart.GetComponent<Meters>().SetInitialView();
            //Получение отчета по сессии
            SessionStatsManager.Instance.FinishSession();

            //Задаем стартовую монетку
            Currency.Instance.IsAuto = false;
            Currency.Instance.SetBatteries(StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Battery);
            // The counter starts from the coins held at session start; a rewarded video later
            // tweens it from the saved balance.
            Currency.Instance.SetCoins(PlayerController.Instance.SessionStartCoins);

            Mission mission = MissionManager.Instance.GetCurrentMission();
            int experience = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Experience;
            int sessionStartExperience = PlayerController.Instance.SessionStartXp;
            bool anyUpgradeAvailable = UpgradeManager.Instance.IsAnyUpgradeAvailable();

            //Описание и прогресс миссии
            string missionDescription = mission.GetDescription();
            _missionText.GetComponent<TextMeshProUGUI>().text = missionDescription;
            MissionManager.SetProgressbar(mission, _progressBarMission);

            //Анимация опыта, если он вырос за сессию
            if (experience > sessionStartExperience)
            {
                // The start level is written before the coroutine starts, and the coroutine
                // updates it as each level is passed.
                ExperienceHelper experienceHelper = new ExperienceHelper();
                int startLevel = experienceHelper.GetLevelByExp(sessionStartExperience);
                _levelText.text = startLevel.ToString();
                StartCoroutine(ShowExperienceAnimations(sessionStartExperience, experience));
                GetComponent<Animator>().SetTrigger("missionComplete");
            }

            //Выбор кнопки перехода
            if (MissionManager.HasReward())
            {
                // Priority is reward, then upgrades, then main menu; only the reward case also
                // hides Try Again.
                _btnClaimReward.SetActive(true);
                ShowTryAgainButton(false);
                _defaultSelect = _btnClaimReward;
            }
            else if (anyUpgradeAvailable)
            {
                _btnNewUpgrades.SetActive(true);
                _defaultSelect = _btnNewUpgrades;
            }
            else
            {
                _btnMainMenu.SetActive(true);
                _defaultSelect = _btnMainMenu;
            }
        }

        /// <summary>
        /// Session coins plus distance reward decide the state. Nothing earned gives Inactive.
        /// Otherwise the state is Active if a video is ready now, or Loading with a polling
        /// coroutine if it is not.
        /// </summary>
        private void ShowVideoButtonIfNessesery()
        {
            //Активация кнопки в зависимости от монет и метриксов
            _coinsForSession = SessionStatsManager.Instance.SessionStats.Coins;
            _coinsForSession += SessionStatsManager.Instance.GetRewardForDistance();
            bool show = _coinsForSession > 0;
            if (show)
            {
                if (SuperSonicManager.CanShowVideo())
                {
                    SetVideoButtonActive(VideoButtonState.Active);
                }
                else
                {
                    SetVideoButtonActive(VideoButtonState.Loading);
                    StartCoroutine("ActivateVideoButtonWhenReady");
                }

            }
            else
            {
                SetVideoButtonActive(VideoButtonState.Inactive);
            }
        }

        /// <summary>
        /// Checks once per frame until a video can be shown; OnStartClosing stops it by name.
        /// </summary>
        private IEnumerator ActivateVideoButtonWhenReady()
        {
            while (!SuperSonicManager.CanShowVideo())
            {
                yield return null;
            }
            SetVideoButtonActive(VideoButtonState.Active);
        }

        /// <summary>
        /// Loading and Inactive look the same, with the disabled sprite and a tinted icon. They
        /// differ only in interactable, so a tap during Loading reaches VideoClicked, which shows
        /// the video_failed popup.
        /// </summary>
        private void SetVideoButtonActive(VideoButtonState newState)
        {
            switch (newState)
            {
                case VideoButtonState.Loading:
                    _btnVideo.GetComponent<Button>().interactable = true;
                    _btnVideo.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                    _btnVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color =
                        new Color32(200, 200, 255, 160);
                    break;
                case VideoButtonState.Active:
                    _btnVideo.GetComponent<Button>().interactable = true;
                    _btnVideo.GetComponent<Image>().overrideSprite = null;
                    _btnVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color = Color.white;
                    break;
                case VideoButtonState.Inactive:
                    _btnVideo.GetComponent<Button>().interactable = false;
                    _btnVideo.GetComponent<Image>().overrideSprite = _disabledVideoSprite;
                    _btnVideo.transform.FindChild("coinsx2Icon").GetComponent<Image>().color =
                        new Color32(200, 200, 255, 160);
                    break;
            }
        }

        /// <summary>
        /// Нажатие на кнопку видео
        /// </summary>
        public void VideoClicked()
        {
            // Ignored while a video flow is running.
            if (_blocked) return;

            //Показ видео
            if (SuperSonicManager.CanShowVideo())
            {
                StartCoroutine("WatchVideo");
            }
            else
            {
                string message = I2.Loc.ScriptLocalization.Get("video_failed");
                PopupsManager.Instance.ShowTextPopupWithAutoHide(message);
            }
        }

        /// <summary>
        /// Корутина для просмотра видео
        /// </summary>
        private IEnumerator WatchVideo()
        {
            // Blocks further clicks until the flow ends; the block is cleared at the end whether
            // or not a reward came.
            _blocked = true;

            // Waits one frame before launching the video.
            yield return null;
            // Запуск видео
            SuperSonicManager.Instance.ShowRewardedVideo();
            // Checks each frame until SuperSonicManager reports that the video is no longer in
            // progress.
            while (SuperSonicManager.Instance.IsVideoInProgress()) { yield return null; }

            // The button is disabled after any attempt, rewarded or not, so the x2 offer is used
            // at most once per showing.
            SetVideoButtonActive(VideoButtonState.Inactive);

            // Получение приза
            if (SuperSonicManager.Instance.HasReward())
            {
                // The reward is consumed first so the same reward is not applied twice.
                SuperSonicManager.Instance.ConsumeReward();
                //добавление монет, заработанных за сессию
                int coinsBefore = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Coins;
                // Example: 40 session coins and a saved balance of 500 give 540 saved and a
                // count-up from 500 to 540.
                int toAdd = _coinsForSession;
                int coinsAfter = coinsBefore + toAdd;

                StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>().Coins = coinsAfter;

                //лог события "воспользоваться x2 монет"
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                {
                    parameters.Add("coins_initially_earned", AnalyticsManager.CointToGroup(toAdd));
                }
                AnalyticsManager.Instance.LogEventWithParameters("result_screen_x2_coins_use", parameters);

                //Анимация системой частиц
                ParticleSystem effect = _btnVideo.transform.FindChild("effect").GetComponent<ParticleSystem>();
                effect.Play();
                SoundManager.PlaySound("Get_Reward");
                while (DOTween.IsTweening("CurrencyFly")) yield return null;
                // Runs after any CurrencyFly tweens finish; the displayed coins count from the old
                // balance to the new one over one second, then the flow waits for the particles to
                // stop.
                yield return DOTween.To(() => coinsBefore, x => Currency.Instance.SetCoins(x), coinsAfter, 1f).WaitForCompletion();

                while (effect.isPlaying) yield return null;
            }
            _blocked = false;
        }

        /// <summary>
        /// Оглушает высоту полета для передачи через флюри
        /// </summary>
        /// <param name="blocks"></param>
        /// <returns></returns>
        public int GetHeightForFlurry(int blocks)
        {
            // Rounds down to a multiple of ten and caps at 4500, so 1237 gives 1230 and 5012 gives
            // 4500. Integer division truncates toward zero, so -15 gives -10, which the clamp
            // raises to 0.
            int ret = blocks;
            ret = ret / 10 * 10;
            ret = Mathf.Clamp(ret, 0, 4500);//Ибо можно.
            return ret;
        }
    }
}
