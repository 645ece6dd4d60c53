/*
 * Pause screen that shows the current mission's description and progress and lets the player
 * toggle music and sound mute. Awake caches the child widgets by hierarchy path. Each activation
 * refills the mission text and progress bar, refreshes both mute icons and moves focus to
 * DefaultSelection. The toggles flip the stored mute flag through SoundManager and then redraw
 * their icons. Back and Resume both play the close sound and resume the game.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using I2.Loc;

namespace GameFramework {
    public class gmPauseMenu : Menu {
        TextMeshProUGUI description_text;
        SimpleProgressBar progress;
        GameObject btn_sound_on;
        GameObject btn_sound_off;
        GameObject btn_music_on;
        GameObject btn_music_off;

        public GameObject DefaultSelection;

        public void Awake() {
            // Each path must exist under this object; if it does not, FindChild returns null and
            // the chained call throws a NullReferenceException before the menu can be used.
            description_text = transform.FindChild("Panel/missionDisclamerText").GetComponent<TextMeshProUGUI>();
            progress  = transform.FindChild("Panel/progressBar").GetComponent<SimpleProgressBar>();
            btn_sound_on = transform.FindChild("Panel/toggleSound_on").gameObject;
            btn_sound_off = transform.FindChild("Panel/toggleSound_off").gameObject;
            btn_music_on = transform.FindChild("Panel/toggleMusic_on").gameObject;
            btn_music_off = transform.FindChild("Panel/toggleMusic_off").gameObject;
        }

        protected override void OnActivated ( ) {
            base.OnActivated ( );
            LoadPause ( );
            MenuManager.Instance.ChangeSelection(DefaultSelection);
        }

        protected override bool OnBackPressed ( ) {
            SoundManager.PlaySoundUI ("Window_Close");
            GameManager.Instance.ResumeGame();
            return true;
        }

        public void LoadPause() {
            Mission curMission = MissionManager.Instance.GetCurrentMission();
            string desc = curMission.GetDescription();
            description_text.text = desc;
            MissionManager.SetProgressbar(curMission, progress);
            UpdateMusicButton();
            UpdateSoundButton();
        }

        /// <summary>
        /// Draws the icons once before any activation; LoadPause redraws them on every activation,
        /// so mute changes made elsewhere still show.
        /// </summary>
        void Start () {
            UpdateMusicButton();
            UpdateSoundButton();
        }

        void UpdateMusicButton() {
            bool isMusicMuted = SoundManager.GetMusicMuted();
            // Exactly one image of the pair is visible: the "on" image while music plays and the
            // "off" image while it is muted.
            btn_music_on.GetComponent<Image>().enabled = !isMusicMuted;
            btn_music_off.GetComponent<Image>().enabled = isMusicMuted;
        }

        void UpdateSoundButton() {
            bool isSoundMuted = SoundManager.GetSoundMuted();
            btn_sound_on.GetComponent<Image>().enabled = !isSoundMuted;
            btn_sound_off.GetComponent<Image>().enabled = isSoundMuted;
        }

        public void MusicSetting() {
            SoundManager.PlaySoundUI("Button_Press");
            bool isMusicMuted = SoundManager.GetMusicMuted();
            // The new state is the inverse of the value just read, so every press flips between
            // muted and unmuted.
            SoundManager.SetMusicMuted(!isMusicMuted);
            UpdateMusicButton();
        }

        public void SoundSetting() {
            SoundManager.PlaySoundUI("Button_Press");
            bool isSoundMuted = SoundManager.GetSoundMuted();
            SoundManager.SetSoundMuted(!isSoundMuted);
            UpdateSoundButton();
        }

        public void ClickOnResume() {
            SoundManager.PlaySoundUI("Window_Close");
            GameManager.Instance.ResumeGame();
        }
    }
}
