/*
 * Drives the settings screen, with mute toggles for music and sound plus buttons for language,
 * help, credits, restoring purchases, social sign-in and external store pages. Each toggle flips
 * the stored SoundManager setting and then redraws its on/off image pair from the stored value.
 * Buttons that open another menu store themselves in lastSelected, so that OnActivated can return
 * focus to them. A back press clears it, so the next fresh open starts on the language button.
 * While an interstitial or more-apps ad is on screen, the ad callbacks clear MenuManager.canQuit
 * and back presses are swallowed until the ad is dismissed.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
    public class SettingsMenu : Menu
    {
        public static SettingsMenu Instance;

        /// <summary>
        /// Each setting has two stacked images, and UpdateMusicButton and UpdateSoundButton keep
        /// exactly one of each pair enabled.
        /// </summary>
        GameObject btn_sound_on, btn_sound_off;
        GameObject btn_music_on, btn_music_off;
        [SerializeField]
        private GameObject LanguageButton,HelpButton,CreditsButton,RestoreButton,MoreGamesButton;

        /// <summary>
        /// Button to focus when the menu opens; null means the LanguageButton default.
        /// </summary>
        [HideInInspector]
        public GameObject lastSelected;

        public void Awake()
        {
            Instance = this;

            // Paths are relative to this menu. A missing child makes FindChild return null, and
            // the gameObject access then throws here.
            btn_sound_on = transform.FindChild("Panel/toggleSound_on").gameObject;
            btn_sound_off = transform.FindChild("Panel/toggleSound_off").gameObject;

            btn_music_on = transform.FindChild("Panel/toggleMusic_on").gameObject;
            btn_music_off = transform.FindChild("Panel/toggleMusic_off").gameObject;
        }

        /// <summary>
        /// Navigation is a struct, so it is copied, edited and written back. An unknown direction
        /// string writes the copy back unchanged.
        /// </summary>
        void ChangeNavigation(GameObject from, GameObject to, string direction)
        {
            Navigation nav = from.GetComponent<Selectable>().navigation;
            switch (direction)
            {
                case "up":
                    nav.selectOnUp = to.GetComponent<Selectable>();
                    break;
                case "down":
                    nav.selectOnDown = to.GetComponent<Selectable>();
                    break;
                case "left":
                    nav.selectOnLeft = to.GetComponent<Selectable>();
                    break;
                case "right":
                    nav.selectOnRight = to.GetComponent<Selectable>();
                    break;
            }
            from.GetComponent<Selectable>().navigation = nav;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            LoadSettings();
            // This is null on first open and after a back press, so focus falls back to the
            // language button.
            if (lastSelected == null)
            {
                lastSelected = LanguageButton;
            }
            MenuManager.Instance.ChangeSelection(lastSelected);
            AnalyticsManager.Instance.LogEvent("menu_settings_open");
        }

        public void OnEnable()
        {
            // These ad events are static, so handlers are added here and removed in OnDisable.
            // That keeps one subscription per enable and none while the menu is disabled.
            ChartboostSDK.Chartboost.didDismissInterstitial += ChartboostDismissed;
            ChartboostSDK.Chartboost.didDismissMoreApps += ChartboostDismissed;
            ChartboostSDK.Chartboost.didDisplayInterstitial += ChartboostDisplay;
            ChartboostSDK.Chartboost.didDisplayMoreApps += ChartboostDisplay;
        }

        public void OnDisable()
        {
            ChartboostSDK.Chartboost.didDismissInterstitial -= ChartboostDismissed;
            ChartboostSDK.Chartboost.didDismissMoreApps -= ChartboostDismissed;
            ChartboostSDK.Chartboost.didDisplayInterstitial -= ChartboostDisplay;
            ChartboostSDK.Chartboost.didDisplayMoreApps -= ChartboostDisplay;
        }

        /// <summary>
        /// Blocks back presses while an ad covers the screen; ChartboostDismissed allows them
        /// again.
        /// </summary>
        private void ChartboostDisplay(ChartboostSDK.CBLocation obj)
        {
            MenuManager.canQuit = false;
        }

        private void ChartboostDismissed(ChartboostSDK.CBLocation obj)
        {
            MenuManager.canQuit = true;
        }



        protected override bool OnBackPressed()
        {
            // Returning true marks the press as handled, so it is consumed while the ad is up
            // without leaving this menu.
            if (!MenuManager.canQuit)
            {
                return true;
            }
            SoundManager.PlaySoundUI("Window_Close");
            // Cleared so the next open from elsewhere starts on the default button rather than the
            // last submenu button.
            lastSelected = null;
            MenuManager.Instance.GoToMainMenu();
            return true;
        }

        public void LoadSettings()
        {
            UpdateMusicButton();
            UpdateSoundButton();
        }

        private void UpdateMusicButton()
        {
            // Reads the stored state each time instead of caching it, so the images match
            // SoundManager even if the setting changed elsewhere.
            bool music_muted = SoundManager.GetMusicMuted();
            btn_music_on.GetComponent<Image>().enabled = !music_muted;
            btn_music_off.GetComponent<Image>().enabled = music_muted;
        }

        private void UpdateSoundButton()
        {
            bool sound_muted = SoundManager.GetSoundMuted();
            btn_sound_on.GetComponent<Image>().enabled = !sound_muted;
            btn_sound_off.GetComponent<Image>().enabled = sound_muted;
        }

        public void MusicSetting()
        {
            SoundManager.PlaySoundUI("Button_Press");
            bool music_muted = SoundManager.GetMusicMuted();
            // Flips the stored flag first, then UpdateMusicButton redraws from the new value.
            SoundManager.SetMusicMuted(!music_muted);
            AnalyticsManager.Instance.LogEvent("menu_settings_music_changestate");
            UpdateMusicButton();
        }

        public void SoundSetting()
        {
            SoundManager.PlaySoundUI("Button_Press");
            bool sound_muted = SoundManager.GetSoundMuted();
            SoundManager.SetSoundMuted(!sound_muted);
            AnalyticsManager.Instance.LogEvent("menu_settings_sounds_changestate");
            UpdateSoundButton();
        }

        public void LanguageClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            // Remembered before leaving, so returning from the language menu refocuses this
            // button.
            lastSelected = LanguageButton;
            MenuManager.Instance.GoToLanguage();
        }

        public void HelpClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            lastSelected = HelpButton;
            MenuManager.Instance.GoToHelp();
        }

        public void CreditsClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            lastSelected = CreditsButton;
            MenuManager.Instance.GoToCredits();
        }

        public void RestoreClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            lastSelected = RestoreButton;
            // Stays on this menu and only updates the remembered focus.
            InAppManager.Instance.RestorePurchases();
        }

        public void FacebookClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            AnalyticsManager.Instance.LogEvent("menu_fb_like_us_pressed");
            Application.OpenURL("https://www.facebook.com/dashmastersgame/");
        }
        
        public void GpsAchievementsClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            GameCenterManager.ShowAchievements();
            AnalyticsManager.Instance.LogEvent("menu_pgs_go_to_achievements");
        }

        public void GpsLeaderboardClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            GameCenterManager.ShowLeaderboards();
            AnalyticsManager.Instance.LogEvent("menu_pgs_go_to_leaderboards");
        }

        public void GpsConnectClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            GameCenterManager.Login();
            AnalyticsManager.Instance.LogEvent("menu_pgs_connect");
        }
        
        public void MoreGamesClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            AnalyticsManager.Instance.LogEvent("moregames_open");
            // In the editor the web store search page opens; device builds use the market: scheme.
            if (Application.isEditor)
                Application.OpenURL("https://play.google.com/store/search?q=pub:Elnodor");
            else
            Application.OpenURL("market://search?q=pub:Elnodor");
        }

        public void GpsDisconnectClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            GameCenterManager.Logout();
            GameCenterManager.SetLoginOnStart(false);
            AnalyticsManager.Instance.LogEvent("menu_pgs_disconnect");
            // Runs UpdateSocialButtons by name one second later rather than immediately, so
            // renaming that method silently stops the refresh.
            Invoke("UpdateSocialButtons", 1);
        }

        /// <summary>
        /// Shows the connect button while signed out and the disconnect button while signed in.
        /// </summary>
        private void UpdateSocialButtons()
        {
            bool loggedIn = GameCenterManager.IsLoggedIn();
            transform.FindChild("Panel/btnGpsConnect").gameObject.SetActive(!loggedIn);
            transform.FindChild("Panel/btnGpsDisconnect").gameObject.SetActive(loggedIn);
        }

        public void GameCenterClicked()
        {
            SoundManager.PlaySoundUI("Button_Press");
            // Opens the same achievements screen as GpsAchievementsClicked but logs a different
            // event name.
            GameCenterManager.ShowAchievements();
            AnalyticsManager.Instance.LogEvent("menu_gamecenter_open");
        }
    }
}
