/*
 * MenuManager is a singleton that keeps a dictionary from the private Menus enum to the Menu
 * components on its named children, and switches screens by setting each menu's isOpen flag. Every
 * navigation method builds the list of menus to open, calls ChangeScreen to record the current and
 * previous screen and trigger character animations, then UpdateMenuOpenStates closes every menu
 * not in the list. On start, the Loading coroutine preloads all menus behind an opaque fade
 * canvas, fades in and opens the screen held in the static screenOnReload. The RestartAndGoTo
 * methods set that static, fade to black and reload scene 0, so the next instance opens there. The
 * class also drives the tutorial overlays, the countdown panel and the no-energy text with DOTween
 * tweens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;
using System;

namespace GameFramework
{
    /// <summary>
    /// Awake looks up each child by name and dereferences the result, so a missing child object
    /// stops Awake with a null reference.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so after a scene reload it points to the new scene's instance.
        /// </summary>
        public static MenuManager Instance;

        /// <summary>
        /// Public screen identifiers held in currentScreen, previousScreen and screenOnReload; one
        /// screen can show several Menus at once.
        /// </summary>
        public enum Screens
        {
            Loading,
            Main,
            Missions,
            Upgrades,
            Scores,
            Revive,
            ReviveTutorial,
            Credits,
            Settings,
            Pause,
            Shop,
            Language,
            Help,
            Boosters,
            BoosterPopup,
            BatteriesPopup,
            Game,
            Roulette,
            Gift,
            Rate,
            PGS,
            Skin
        }

        /// <summary>
        /// Keys of _menus; a screen is displayed by passing a list of these to
        /// UpdateMenuOpenStates.
        /// </summary>
        private enum Menus
        {
            Main,
            Achievements,
            Upgrades,
            GameEnd,
            GameMenu,
            CurrencyMenu,
            ReviveMenu,
            ReviveTutorialMenu,
            CreditsMenu,
            Mission,
            Settings,
            Pause,
            Shop,
            Language,
            BoostersPopup,
            Boosters,
            BatteriesPopup,
            Help,
            Roulette,
            Gift,
            Rate,
            PGS,
            Skin
        }
        [HideInInspector]
        public static bool canQuit = true;
        /// <summary>
        /// Full-screen black overlay whose CanvasGroup alpha is tweened by FadeIn and FadeOut; it
        /// is active only while fading or fully black.
        /// </summary>
        private GameObject _fadeCanvas;
        private GameObject _countDownPanel;
        /// <summary>
        /// Tutorial, countdown and no-energy overlays live outside _menus, so UpdateMenuOpenStates
        /// never hides them; only their own Show/Hide methods switch them.
        /// </summary>
        private GameObject _textTutorial;
        private GameObject _textTutorial2;
        private GameObject _swipeUpToDashTutorial;
        private GameObject _jumpTutorial;
        private GameObject _noEnergy;

        /// <summary>
        /// Both fields are written together only in ChangeScreen; previousScreen is read by
        /// GoToPrevScreen and ResumeGame.
        /// </summary>
        private Screens currentScreen;
        private Screens previousScreen;

        /// <summary>
        /// Filled once in Awake; menus with no entry here are skipped by UpdateMenuOpenStates and
        /// BackPressed.
        /// </summary>
        private Dictionary<Menus, Menu> _menus;

        // When reloading the game, this will be used to move to the right screen after load
        private static Screens screenOnReload = Screens.Main;

        /// <summary>
        /// Sets Instance first so other objects can reach the manager from their Start, then
        /// registers the menus for the current platform and caches the overlay objects.
        /// </summary>
        public void Awake()
        {
            Instance = this;

            // Collect references to all the menus
            _menus = new Dictionary<Menus, Menu>();
            // On tvOS the children with the _tv suffix are used; this branch registers no Roulette
            // entry, so GoToRoulette there closes all menus and opens none.
            if (CoreSettings.tvOS)
            {
                AddMenuFromChild(Menus.Main, "MainMenu_tv");
                AddMenuFromChild(Menus.Mission, "MissionMenu_tv");
                AddMenuFromChild(Menus.Upgrades, "UpgradesMenu_tv");
                AddMenuFromChild(Menus.GameEnd, "GameEnd_tv");
                AddMenuFromChild(Menus.GameMenu, "GameMenu_tv");
                AddMenuFromChild(Menus.CurrencyMenu, "CurrencyMenu_tv");
                AddMenuFromChild(Menus.ReviveMenu, "ReviveMenu_tv");
                AddMenuFromChild(Menus.ReviveTutorialMenu, "ReviveMenuTutorial_tv");
                AddMenuFromChild(Menus.CreditsMenu, "CreditsMenu_tv");
                AddMenuFromChild(Menus.Settings, "SettingsMenu_tv");
                AddMenuFromChild(Menus.Pause, "GamePauseMenu_tv");
                AddMenuFromChild(Menus.Shop, "ShopMenu_tv");
                AddMenuFromChild(Menus.Language, "LanguageMenu_tv");
                AddMenuFromChild(Menus.Help, "HelpMenu_tv");
                AddMenuFromChild(Menus.BoostersPopup, "BoostPopup_tv");
                AddMenuFromChild(Menus.Boosters, "BoostMenu_tv");
                AddMenuFromChild(Menus.BatteriesPopup, "BuyBatteriesPopup_tv");
                AddMenuFromChild(Menus.Gift, "GiftPopup_tv");
                AddMenuFromChild(Menus.Rate, "RatePopup_tv");
                AddMenuFromChild(Menus.Skin, "CustomMenu_tv");
                AddMenuFromChild(Menus.PGS, "PGSPopup_tv");
            }
            else
            {
                AddMenuFromChild(Menus.Main, "MainMenu");
                AddMenuFromChild(Menus.Mission, "MissionMenu");
                AddMenuFromChild(Menus.Upgrades, "UpgradesMenu");
                AddMenuFromChild(Menus.GameEnd, "GameEnd");
                AddMenuFromChild(Menus.GameMenu, "GameMenu");
                AddMenuFromChild(Menus.CurrencyMenu, "CurrencyMenu");
                AddMenuFromChild(Menus.ReviveMenu, "ReviveMenu");
                AddMenuFromChild(Menus.ReviveTutorialMenu, "ReviveMenuTutorial");
                AddMenuFromChild(Menus.CreditsMenu, "CreditsMenu");
                AddMenuFromChild(Menus.Settings, "SettingsMenu");
                AddMenuFromChild(Menus.Pause, "GamePauseMenu");
                AddMenuFromChild(Menus.Shop, "ShopMenu");
                AddMenuFromChild(Menus.Language, "LanguageMenu");
                AddMenuFromChild(Menus.Help, "HelpMenu");
                AddMenuFromChild(Menus.BoostersPopup, "BoostPopup");
                AddMenuFromChild(Menus.Boosters, "BoostMenu");
                AddMenuFromChild(Menus.BatteriesPopup, "BuyBatteriesPopup");
                AddMenuFromChild(Menus.Roulette, "RouletteMenu");
                AddMenuFromChild(Menus.Gift, "GiftPopup");
                AddMenuFromChild(Menus.Rate, "RatePopup");
                AddMenuFromChild(Menus.Skin, "CustomMenu");
                AddMenuFromChild(Menus.PGS, "PGSPopup");
            }
            // Overlays are found by exact child name; Transform.FindChild returns null for a
            // missing child, and .gameObject then throws.
            _textTutorial = transform.FindChild("TextTutorial").gameObject;
            _textTutorial2 = transform.FindChild("TextTutorial2").gameObject;
            _swipeUpToDashTutorial = transform.FindChild("SwipeUpToDashTutorialAnimation").gameObject;
            _jumpTutorial = transform.FindChild("JumpTutorialAnimation").gameObject;
            _fadeCanvas = transform.FindChild("blackCanvas").gameObject;
            _countDownPanel = transform.FindChild("CountDownCanvas").gameObject;
            _noEnergy = transform.FindChild("NoEnergyText").gameObject;
        }

        /// <summary>
        /// Dictionary.Add throws if the same key is registered twice, and a child without a Menu
        /// component stores a null value.
        /// </summary>
        private void AddMenuFromChild(Menus type, string childName)
        {
            var menu = transform.FindChild(childName).GetComponent<Menu>();
            _menus.Add(type, menu);
        }

        /// <summary>
        /// Activates every menu so its Unity initialisation runs before Preload, forces one canvas
        /// layout pass, waits a frame, then deactivates them all. The caller keeps the fade canvas
        /// opaque so none of this is visible.
        /// </summary>
        private IEnumerator PreloadMenus()
        {
            foreach(var menu in _menus)
            {
                menu.Value.gameObject.SetActive(true);
                menu.Value.Preload();
            }

            Canvas.ForceUpdateCanvases();

            // One frame passes with all menus active before they are switched off again.
            yield return null;

            foreach (var menu in _menus)
            {
                menu.Value.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Start runs after every Awake, so _menus and the overlays are already filled when Loading
        /// begins.
        /// </summary>
        private void Start()
        {
            StartCoroutine("Loading");
        }

        /// <summary>
        /// Boot sequence: black screen, menu preload, fade in, then navigation to screenOnReload.
        /// </summary>
        private IEnumerator Loading()
        {
            //Show Fade
            _fadeCanvas.SetActive(true);
            // Alpha is set to 1 right away so the first frames, while menus preload, show black.
            _fadeCanvas.GetComponent<CanvasGroup>().alpha = 1f;

            //Wait for the menus to preload
            yield return StartCoroutine(PreloadMenus());

            //Fade out
            StartCoroutine("FadeInScreenFromBlack");

            //Go to main
            currentScreen = Screens.Main;

            // FadeInScreenFromBlack was started without waiting, so navigation below overlaps the
            // 0.5 s fade; currentScreen was set to Main without ChangeScreen, so the next
            // ChangeScreen records Main as previousScreen.
            yield return null;

            //Start on different place if required
            switch (screenOnReload)
            {
                // The Upgrades, Missions and Game cases wait 0.2 s before navigating, while the
                // default opens the main menu in the same frame.
                case Screens.Upgrades:
                    yield return new WaitForSeconds(0.2f);
                    GoToUpgrades();
                    break;
                case Screens.Missions:
                    yield return new WaitForSeconds(0.2f);
                    GoToMission();
                    break;
                case Screens.Game:
                    yield return new WaitForSeconds(0.2f);
                    GameManager.Instance.PlayGame(false);
                    break;
                default:
                    // Any value not listed, including Main, lands here, and GoToMainMenu may show
                    // the Rate popup instead.
                    GoToMainMenu();
                    break;
            }

            yield return null;
        }

        /// <summary>
        /// Escape is also what Unity reports for the Android back button; the call goes through
        /// Instance rather than this.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Instance.BackPressed();
            }
        }

        /// <summary>
        /// When RateMenu.ShouldShowRate() is true the Rate screen is shown instead, and Main is
        /// neither opened nor recorded as the current screen.
        /// </summary>
        public void GoToMainMenu()
        {
            // Generic call to leave menus
            // Change the openState of the appropriate menus
            if (RateMenu.ShouldShowRate())
            {
                GoToRate();
                return;
            }

            // Main is shown with the currency bar open alongside it.
            var list = new List<Menus>();
            list.Add(Menus.Main);
            list.Add(Menus.CurrencyMenu);
            ChangeScreen(Screens.Main);
		 
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// Same pattern as every navigation method: list the menus to open, call ChangeScreen
        /// before UpdateMenuOpenStates, and any menu not in the list is closed.
        /// </summary>
        public void GoToSettings()
        {
            // Generic call to leave menus
            // Change the openState of the appropriate menus
            var list = new List<Menus>();
            list.Add(Menus.Settings);
            ChangeScreen(Screens.Settings);

            UpdateMenuOpenStates(list);
        }

        public void GoToHelp()
        {
            // Generic call to leave menus
            // Change the openState of the appropriate menus
            var list = new List<Menus>();
            list.Add(Menus.Help);
            ChangeScreen(Screens.Help);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// The score screen shows the GameEnd menu with the currency bar.
        /// </summary>
        public void GoToScore()
        {
            // Generic call to leave menus
            // Change the openState of the appropriate menus
            var list = new List<Menus>();
            list.Add(Menus.CurrencyMenu);
            list.Add(Menus.GameEnd);
            ChangeScreen(Screens.Scores);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// GetFocus runs after the menus are opened, so it acts on an already open boosters menu.
        /// </summary>
        public void GoToBoosters()
        {
            var list = new List<Menus>();
            list.Add(Menus.Boosters);
            list.Add(Menus.CurrencyMenu);
            ChangeScreen(Screens.Boosters);
            UpdateMenuOpenStates(list);

            BoostersMenu.Instance.GetFocus();
        }

        /// <summary>
        /// The boosters menu and currency bar stay open under the popup, so closing the popup only
        /// needs to drop BoostersPopup from the list.
        /// </summary>
        public void ShowBoosterPopup()
        {
            var list = new List<Menus>();
            list.Add(Menus.Boosters);
            list.Add(Menus.BoostersPopup);
            list.Add(Menus.CurrencyMenu);
            ChangeScreen(Screens.BoosterPopup);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// Going through GoToBoosters also calls GetFocus again and records BoosterPopup as
        /// previousScreen.
        /// </summary>
        public void HideBoosterPopup()
        {
            // Hides boosters menu, doesn't hide all
            GoToBoosters();
        }

        public void ShowReviveMenu()
        {
            var list = new List<Menus>();
            list.Add(Menus.ReviveMenu);
            ChangeScreen(Screens.Revive);
            UpdateMenuOpenStates(list);
        }

        public void GoToGiftMenu()
        {
            var list = new List<Menus>();
            list.Add(Menus.Gift);
            ChangeScreen(Screens.Gift);
            UpdateMenuOpenStates(list);
        }

        public void GoToRate()
        {
            var list = new List<Menus>();
            list.Add(Menus.Rate);
            ChangeScreen(Screens.Rate);
            UpdateMenuOpenStates(list);
        }

        public void GoToPGS()
        {
            var list = new List<Menus>();
            list.Add(Menus.PGS);
            ChangeScreen(Screens.PGS);
            UpdateMenuOpenStates(list);
        }

        public void ShowReviveTutorialMenu()
        {
            var list = new List<Menus>();
            list.Add(Menus.ReviveTutorialMenu);
            ChangeScreen(Screens.ReviveTutorial);
            UpdateMenuOpenStates(list);
        }

        public void GoToUpgrades()
        {
            var list = new List<Menus>();
            list.Add(Menus.Upgrades);
            list.Add(Menus.CurrencyMenu);
            ChangeScreen(Screens.Upgrades);
            UpdateMenuOpenStates(list);
        }

        public void GoToMission()
        {
            var list = new List<Menus>();
            list.Add(Menus.Mission);
            list.Add(Menus.Achievements);
            ChangeScreen(Screens.Missions);
            UpdateMenuOpenStates(list);
        }

        public void GoToLanguage()
        {
            // Show the language screen
            var list = new List<Menus>();
            list.Add(Menus.Language);
            ChangeScreen(Screens.Language);
            UpdateMenuOpenStates(list);
        }

        public void GoToCredits()
        {
            // Show the credits screen
            var list = new List<Menus>();
            list.Add(Menus.CreditsMenu);
            ChangeScreen(Screens.Credits);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// LoadMarket is requested only after the shop menu is opened.
        /// </summary>
        public void GoToShop()
        {
            var list = new List<Menus>();
            list.Add(Menus.Shop);
            ChangeScreen(Screens.Shop);
            UpdateMenuOpenStates(list);
			
            MarketManager.Instance.LoadMarket();
        }

        public void GoToBuyBatteries()
        {
            var list = new List<Menus>();
            list.Add(Menus.BatteriesPopup);
            ChangeScreen(Screens.BatteriesPopup);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// The Animator flag is set after the game menu is opened; with the default argument the
        /// menu runs in its non-tutorial state.
        /// </summary>
        public void GoToGame(bool tutorial = false)
        {
            var list = new List<Menus>();
            list.Add(Menus.GameMenu);
            ChangeScreen(Screens.Game);
            UpdateMenuOpenStates(list);
            _menus[Menus.GameMenu].GetComponent<Animator>().SetBool("isTutorial", tutorial);
            
        }

        public void GoToRoulette()
        {
            // Show the roullete
            var list = new List<Menus>();
            list.Add(Menus.Roulette);
            ChangeScreen(Screens.Roulette);
            UpdateMenuOpenStates(list);
        }
        
        public void GoToSkin()
        {
            var list = new List<Menus>();
            list.Add(Menus.Skin);
            list.Add(Menus.CurrencyMenu);
            ChangeScreen(Screens.Skin);
            UpdateMenuOpenStates(list);
        }

        public void GoToPause()
        {
            var list = new List<Menus>();
            list.Add(Menus.Pause);
            ChangeScreen(Screens.Pause);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// If the screen before the current one was Boosters, that screen is restored instead of
        /// the game. For example, Boosters then Pause then ResumeGame returns to Boosters; from any
        /// other previous screen it reopens GameMenu as Screens.Game.
        /// </summary>
        public void ResumeGame()
        {
            if (previousScreen == Screens.Boosters)
            {
                GoToBoosters();
                return;
            }

            var list = new List<Menus>();
            list.Add(Menus.GameMenu);
            ChangeScreen(Screens.Game);
            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// An empty list closes every registered menu. ChangeScreen is not called, so currentScreen
        /// and previousScreen keep their values, and the UI selection is cleared so no hidden
        /// button stays selected.
        /// </summary>
        public void HideAll()
        {
            var list = new List<Menus>();

            EventSystem.current.SetSelectedGameObject(null);

            UpdateMenuOpenStates(list);
        }

        /// <summary>
        /// Each RestartAndGoTo method stores its target screen before starting exitGameWorld,
        /// because the reload destroys this instance and only the static survives.
        /// </summary>
        public void RestartAndGoToMainMenu()
        {
            screenOnReload = Screens.Main;
            StartCoroutine("exitGameWorld");
        }

        public void RestartAndGoToMissions()
        {
            screenOnReload = Screens.Missions;
            StartCoroutine("exitGameWorld");
        }

        public void RestartAndGoToUpgrades()
        {
            screenOnReload = Screens.Upgrades;
            StartCoroutine("exitGameWorld");
        }

        /// <summary>
        /// The analytics event is logged before the reload begins.
        /// </summary>
        public void RestartAndGoToGame()
        {
            AnalyticsManager.Instance.LogEvent("start_flight_restart");
            screenOnReload = Screens.Game;
            StartCoroutine("exitGameWorld");
		
        }
		
        /// <summary>
        /// Only the listed screens can be restored; any other previous screen, such as Shop,
        /// Credits or Pause, falls back to the main menu. The called method records the current
        /// screen as previous, so Settings then Help then GoToPrevScreen gives Settings with Help
        /// as previous, and a second call goes to main.
        /// </summary>
        public void GoToPrevScreen()
        {
            switch (previousScreen)
            {
                case Screens.Settings:
                    GoToSettings();
                    break;
                case Screens.Scores:
                    GoToScore();
                    break;
                case Screens.Revive:
                    ShowReviveMenu();
                    break;
                case Screens.Upgrades:
                    GoToUpgrades();
                    break;
                case Screens.Missions:
                    GoToMission();
                    break;
                case Screens.Boosters:
                    GoToBoosters();
                    break;
                case Screens.Skin:
                    GoToSkin();
                    break;
                case Screens.BoosterPopup:
                    ShowBoosterPopup();
                    break;
                default:
                    GoToMainMenu();
                    break;
            }
        }

        /// <summary>
        /// Gives each menu, in the dictionary's enumeration order, a chance to handle back, and
        /// stops at the first one that returns true. If none returns true, nothing else happens.
        /// </summary>
        public void BackPressed()
        {
            foreach (var menu in _menus)
            {
                var exitScreen = menu.Value.BackPressed();
                if (exitScreen == true)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Every registered menu gets an explicit true or false, so the list fully defines what is
        /// visible. Keys in the list with no dictionary entry have no effect.
        /// </summary>
        private void UpdateMenuOpenStates(List<Menus> menusToOpen)
        {
            // Set the appropriate "is open" booleans
            foreach (var menu in _menus)
            {
                if (menusToOpen.Contains(menu.Key))
                {
                    menu.Value.isOpen = true;
                }
                else
                {
                    menu.Value.isOpen = false;
                }
            }
        }

        /// <summary>
        /// The session is finished first, then the coroutine waits until the screen is fully black,
        /// so the scene switch happens behind the opaque canvas.
        /// </summary>
        private IEnumerator exitGameWorld()
        {
            SessionStatsManager.Instance.FinishSession();
            yield return StartCoroutine("FadeOutScreenToBlack");

            //Free memory
            System.GC.Collect();
			
            // Build index 0 is loaded, and its MenuManager then runs Awake and Loading again,
            // reading screenOnReload.
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Character animations fire only when the screen actually changes, and the first matching
        /// branch wins, so at most one animation call is made. For example, Main to Missions calls
        /// ShowSlideAnimations, and Upgrades to Skin matches the Upgrades-leaving branch first, so
        /// only HideUpgradesAnimations runs.
        /// </summary>
        private void ChangeScreen(Screens newScreen)
        {
            if (newScreen != currentScreen)
            {
                if(newScreen == Screens.Upgrades)
                {
                    CharactersAnimations.Instance.ShowUpgradesAnimations();
                }
                else if(currentScreen == Screens.Upgrades)
                {
                    CharactersAnimations.Instance.HideUpgradesAnimations();
                }
                else if (newScreen == Screens.Skin)
                {
                    CharactersAnimations.Instance.ShowSkinAnimations();
                }
                else if (currentScreen == Screens.Skin)
                {
                    CharactersAnimations.Instance.HideSkinAnimations();
                }
                else if (currentScreen == Screens.Main && (newScreen == Screens.Missions || newScreen == Screens.Settings || newScreen == Screens.Shop))
                {
                    CharactersAnimations.Instance.ShowSlideAnimations();
                }
                else if (newScreen == Screens.Main && (currentScreen == Screens.Missions || currentScreen == Screens.Settings || currentScreen == Screens.Shop))
                {
                    CharactersAnimations.Instance.HideSlideAnimations();
                }
            }

            // This runs even when newScreen equals currentScreen, so re-entering the same screen
            // makes previousScreen equal to it.
            previousScreen = currentScreen;
            currentScreen = newScreen;
        }

        public Screens GetPreviousScreen()
        {
            return previousScreen;
        }

        public Screens GetCurrentScreen()
        {
            return currentScreen;
        }

        /// <summary>
        /// The pause argument is not read, so PauseGame runs on both the pause and the resume
        /// callback unless a tutorial is in progress.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (Tutorial.Instance.IsTutorialNow() == false)
            {
                GameManager.Instance.PauseGame();
            }
        }

        /// <summary>
        /// DOKill on the background stops a running hide tween without completing it, so that
        /// tween's OnComplete cannot deactivate the panel right after it is shown again. The
        /// background then grows from 0.5 to full scale over 0.5 s while the text fades in.
        /// </summary>
        public void ShowTextTutorial2(string text)
        {
            _textTutorial2.SetActive(true);
            Transform background = _textTutorial2.transform.GetChild(0);
            TextMeshProUGUI textComponent = _textTutorial2.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            textComponent.text = text;
            background.DOKill();
            background.localScale = Vector3.one * 0.5f;
            background.DOScale(Vector3.one, 0.5f);
            textComponent.DOFade(1, 0.5f);
        }

        /// <summary>
        /// The text fades out while the background shrinks to zero, and the panel is deactivated
        /// only when the shrink completes.
        /// </summary>
        public void HideTextTutorial2()
        {
            Transform background = _textTutorial2.transform.GetChild(0);
            TextMeshProUGUI textComponent = _textTutorial2.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            background.DOKill();

            textComponent.DOFade(0, 0.5f);
            background.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
            {
                _textTutorial2.SetActive(false);
            });
        }

        /// <summary>
        /// Like ShowTextTutorial2, but the text alpha is left untouched, so only the background
        /// scales in.
        /// </summary>
        public void ShowTextTutorial(string text)
        {
            _textTutorial.SetActive(true);
            Transform background = _textTutorial.transform.GetChild(0);
            TextMeshProUGUI textComponent = _textTutorial.transform.Find("Text").GetComponent<TextMeshProUGUI>();
            textComponent.text = text;
            background.DOKill();
            background.transform.localScale = Vector3.one * 0.5f;
            background.DOScale(Vector3.one, 0.5f);
        }

        /// <summary>
        /// The background shrinks to half scale rather than zero, matching the 0.5 start scale used
        /// by ShowTextTutorial.
        /// </summary>
        public void HideTextTutorial()
        {
            Transform background = _textTutorial.transform.GetChild(0);
            background.DOKill();
            background.DOScale(Vector3.one * 0.5f, 0.5f).OnComplete(() =>
            {
                _textTutorial.SetActive(false);
            });
        }

        /// <summary>
        /// Alpha is reset to 0 before the fade so the animation always appears from transparent.
        /// </summary>
        public void ShowSwipeToDashTutorial()
        {
            _swipeUpToDashTutorial.SetActive(true);
            _swipeUpToDashTutorial.GetComponent<CanvasGroup>().alpha = 0f;
            _swipeUpToDashTutorial.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        }

        /// <summary>
        /// The object stays active during the 0.5 s fade and is switched off in OnComplete.
        /// </summary>
        public void HideSwipeToDashTutorial()
        {
            _swipeUpToDashTutorial.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(() =>
            {
                _swipeUpToDashTutorial.SetActive(false);
            });
        }

        /// <summary>
        /// Same show sequence as the swipe tutorial: activate, set alpha to 0, fade to 1 over 0.5
        /// s.
        /// </summary>
        public void ShowTapToJumpTutorial()
        {
            _jumpTutorial.SetActive(true);
            _jumpTutorial.GetComponent<CanvasGroup>().alpha = 0f;
            _jumpTutorial.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
        }

        public void HideTapToJumpTutorial()
        {
            _jumpTutorial.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(() =>
            {
                _jumpTutorial.SetActive(false);
            });
        }

        /// <summary>
        /// A public wrapper that callers can yield on; FadeOut is started by name so FadeIn can
        /// stop it with StopCoroutine("FadeOut").
        /// </summary>
        public IEnumerator FadeOutScreenToBlack()
        {
            yield return StartCoroutine("FadeOut");
        }

        public IEnumerator FadeInScreenFromBlack()
        {
            yield return StartCoroutine("FadeIn");
        }

        /// <summary>
        /// Kills any alpha tween, snaps to black and stops a running FadeOut, then after one frame
        /// fades to transparent over 0.5 s and deactivates the canvas.
        /// </summary>
        private IEnumerator FadeIn()
        {
            _fadeCanvas.SetActive(true);
            _fadeCanvas.GetComponent<CanvasGroup>().DOKill();

            _fadeCanvas.GetComponent<CanvasGroup>().alpha = 1f;
            StopCoroutine("FadeOut");
            yield return null;

            yield return _fadeCanvas.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).SetEase(Ease.InQuad).WaitForCompletion();
            _fadeCanvas.SetActive(false);
        }

        /// <summary>
        /// Mirrors FadeIn but leaves the canvas active and opaque, because exitGameWorld loads the
        /// next scene while it is black.
        /// </summary>
        private IEnumerator FadeOut()
        {
            _fadeCanvas.SetActive(true);
            _fadeCanvas.GetComponent<CanvasGroup>().DOKill();

            _fadeCanvas.GetComponent<CanvasGroup>().alpha = 0f;
            StopCoroutine("FadeIn");
            yield return null;

            yield return _fadeCanvas.GetComponent<CanvasGroup>().DOFade(1f, 0.5f).SetEase(Ease.OutQuad).WaitForCompletion();
        }

        /// <summary>
        /// The callback runs only after the whole countdown sequence, about 3.4 s; passing null is
        /// allowed.
        /// </summary>
        public void ShowCountDownPanel(Action onFinishedAction)
        {
            StartCoroutine(CountDown(onFinishedAction));
        }

        /// <summary>
        /// Dims the screen to 75% black over 0.2 s, shows 3, 2 and 1 for one second each, then
        /// clears the dim in 0.2 s, giving 0.2 + 3 + 0.2 = 3.4 s before the callback.
        /// </summary>
        private IEnumerator CountDown(Action onFinishedAction)
        {
            int timer = 3;
            _countDownPanel.SetActive(true);
            Image fadePanel = _countDownPanel.transform.FindChild("FadePanel").GetComponent<Image>();
            TextMeshProUGUI textComponent = _countDownPanel.transform.FindChild("Text").GetComponent<TextMeshProUGUI>();
            textComponent.text = string.Empty;

            fadePanel.color = new Color(0f, 0f, 0f, 0f);

            yield return fadePanel.DOFade(0.75f, 0.2f).WaitForCompletion();
            while (timer > 0)
            {
                textComponent.text = timer.ToString();
                // From() makes each digit start at scale 1.5 and shrink linearly to its current
                // scale over 1 s; waiting for completion paces the loop.
                yield return textComponent.rectTransform.DOScale(1.5f, 1f).From().SetEase(Ease.Linear).WaitForCompletion();
                timer -= 1;
            }

            textComponent.text = string.Empty;

            yield return fadePanel.DOFade(0f, 0.2f).WaitForCompletion();

            _countDownPanel.SetActive(false);
            // The callback runs after the panel is hidden, so it never fires while the overlay is
            // visible.
            if (onFinishedAction != null)
                onFinishedAction.Invoke();
        }

        /// <summary>
        /// Only tvOS forwards the selection to InterfaceAppleTV; on other platforms the call does
        /// nothing.
        /// </summary>
        public void ChangeSelection(GameObject objectToSelect)
        {
            if (CoreSettings.tvOS)
            {
                InterfaceAppleTV.Instance.SetSelection(objectToSelect);
            }
        }

        /// <summary>
        /// The text appears fully opaque, holds for 1 s, fades out over 1 s and is then
        /// deactivated. DOKill makes a repeated call restart this sequence, and the killed tween's
        /// OnComplete does not run, so a previous fade cannot hide the new message.
        /// </summary>
        public void ShowNoEnergy()
        {
            _noEnergy.SetActive(true);
            var canvasGroup = _noEnergy.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 1f;
            canvasGroup.DOKill();
            canvasGroup.DOFade(0f, 1f).SetDelay(1f).OnComplete(() =>
            {
                _noEnergy.SetActive(false);
            });
        }
    }
}
