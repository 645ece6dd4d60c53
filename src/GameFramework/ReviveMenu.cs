/*
 * Runs the revive offer with a six-second countdown that closes the offer by itself, a
 * battery-priced revive whose price grows with each battery revive, and an optional rewarded-video
 * revive. OnActivated calls LoadRevive, which restarts the countdown, recomputes the price and
 * decides whether the video button shows. A close click, a revive click or an accepted video click
 * sets _blocked and stops the countdown, so only one outcome starts per showing. LoadRevive clears
 * _blocked on the next activation. Battery revives charge the stored GameState at once, while a
 * video revive waits for the reward and then revives through a countdown-panel callback.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
    public class ReviveMenu : Menu
    {
        /// <summary>
        /// Seconds the offer stays open; BeginCountDown copies this into _timerToClose each time
        /// the menu is shown.
        /// </summary>
        private const int TimeForRevive = 6;
        public static ReviveMenu Instance;
        public GameObject DefaultSelection;
        private bool _countDown;
        private TextMeshProUGUI _textTimer;
        private float _timerToClose;
        private TextMeshProUGUI _reviveCost;
        /// <summary>
        /// Assigned only when not on tvOS, and every use below is behind the same CoreSettings.tvOS
        /// check.
        /// </summary>
        private GameObject _videoButton;
        /// <summary>
        /// True from the first accepted click until LoadRevive runs again; while set, clicks are
        /// ignored and back presses are left unhandled.
        /// </summary>
        private bool _blocked;
        /// <summary>
        /// Once a video revive sets this, LoadRevive keeps the video button hidden.
        /// </summary>
        private bool _revivedByVideo;
        private int _windowShownNumber;
        private int _currentRevivePrice = 1;

        [HideInInspector]
        public int CurrentReviveNumber;
        [HideInInspector]
        public int CurrentReviveNumberByBatteries;
        
        public void Awake()
        {
            Instance = this;
            _textTimer = transform.FindChild("Panel/textTimer").GetComponent<TextMeshProUGUI>();
            _reviveCost = transform.FindChild("Panel/buttons/btnBuyRevive/Text").GetComponent<TextMeshProUGUI>();
            if (!CoreSettings.tvOS)
                _videoButton = transform.FindChild("Panel/buttons/btnVideo").gameObject;
        }

        protected override void OnActivated()
        {
            // Counted before the base activation, so the logged proposal_to_revive_count includes
            // this showing (1 on the first open).
            _windowShownNumber++;
            base.OnActivated();
            LoadRevive();
            MenuManager.Instance.ChangeSelection(DefaultSelection);

            Dictionary<string, string> fields;
            {
                fields = new Dictionary<string, string>{
                {"proposal_to_revive_count", _windowShownNumber.ToString()}
            };
            }

            AnalyticsManager.Instance.LogEventWithParameters("revive_window_shown", fields);
        }

        protected override bool OnBackPressed()
        {
            // Returning false while blocked leaves the back press unhandled here, so it cannot
            // close the offer after a choice has been made.
            if (!_blocked)
            {
                ClickOnClose();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Triangular growth plus one: 0 earlier battery revives cost 1, 1 costs 2, 2 costs 4, 3
        /// costs 7.
        /// </summary>
        private int CalculatePriceForRevive(int revive)
        {
            return revive*(revive + 1)/2 + 1;
        }

        public void BeginCountDown()
        {
            _countDown = true;
            _timerToClose = TimeForRevive;
            // The price is fixed when the countdown starts. PayRevive charges this cached value,
            // and LoadRevive uses it to decide whether to show the video button.
            _currentRevivePrice = CalculatePriceForRevive(CurrentReviveNumberByBatteries);
            _reviveCost.text = _currentRevivePrice.ToString();
        }

        public void StopCountDown()
        {
            _countDown = false;
            _timerToClose = 0;
        }

        public void ClickOnClose()
        {
            if (_blocked) return;
            SoundManager.PlaySoundUI("Window_Close");
            _blocked = true;
            StopCountDown();
            GameManager.Instance.closeReviveMenu();
        }

        public void ClickOnVideo()
        {
            if (_blocked) return;

            // With no video service the click does nothing and _blocked stays false, so the
            // countdown keeps running.
            if (!SuperSonicManager.IsSupersonicAvailable()) return;
            _blocked = true;
            StopCountDown();
            // Started by name, so renaming WatchVideo breaks this call.
            StartCoroutine("WatchVideo");
        }

        public void ClickOnRevive()
        {
            if (_blocked) return;

            SoundManager.PlaySoundUI("Button_Press");
            _blocked = true;
            StopCountDown();
            PayRevive();
        }

        private void Update()
        {
            if (_countDown)
            {
                _timerToClose -= Time.deltaTime;
                if (_timerToClose <= 0)
                {
                    _timerToClose = 0;
                    _countDown = false;
                    GameManager.Instance.closeReviveMenu();
                }
                // Casting truncates, so 5.98 shows as 5. The tick sound plays only when the shown
                // number changes, about once a second.
                int secs = (int)_timerToClose;
                if (_textTimer.text != secs.ToString())
                {
                    _textTimer.text = secs.ToString();
                    SoundManager.PlaySound("revive_timer");
                }
            }
        }

        private void PayRevive()
        {
            StoreData.GameState gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
            // With too few batteries nothing is charged and the player is sent to the battery shop
            // instead.
            if (gameState.Battery >= _currentRevivePrice)
            {
                PlayerController.Instance.StartRevival();
                gameState.Battery -= _currentRevivePrice;
                CurrentReviveNumberByBatteries++;
                // CurrentReviveNumberByBatteries has just been raised, so the next BeginCountDown
                // quotes the next price in the series.
                MenuManager.Instance.GoToGame(false);
                
                Dictionary<string, string> fields = new Dictionary<string, string>{
                {"count_revives_this_flight", CurrentReviveNumber.ToString()}
            };

                AnalyticsManager.Instance.LogEventWithParameters("revive_coins", fields);
            }
            else
            {
                MenuManager.Instance.GoToBuyBatteries();
            }
        }

        private void VideoRevive()
        {
            _revivedByVideo = true;
            PlayerController.Instance.StartRevival();

            Dictionary<string, string> fields = new Dictionary<string, string>{
                {"count_revives_this_flight", CurrentReviveNumber.ToString()}
            };
            AnalyticsManager.Instance.LogEventWithParameters("revive_video", fields);
        }

        private IEnumerator WatchVideo()
        {
            yield return null;
            SuperSonicManager.Instance.ShowRewardedVideo();
            // Polls once per frame until the video ends. The countdown was already stopped, so the
            // offer cannot time out while the video plays.
            while (SuperSonicManager.Instance.IsVideoInProgress())
            {
                yield return null;
            }

            if (SuperSonicManager.Instance.HasReward())
            {
                SuperSonicManager.Instance.ConsumeReward();
                MainCamera.Instance.ShowRevive();
                MenuManager.Instance.GoToGame(false);
                // The revive itself happens later, in VideoRevive, when the countdown panel calls
                // it back.
                MenuManager.Instance.ShowCountDownPanel(VideoRevive);
            }
            else
            {
                // A skipped or failed video closes the offer instead of returning to it.
                GameManager.Instance.closeReviveMenu();
            }
        }

        public void LoadRevive()
        {
            BeginCountDown();

            if (!CoreSettings.tvOS)
            {
                // Video is offered only when the service and a video are available, no video
                // revive has been used, and the price is still 1, meaning no battery revive has
                // been bought yet.
                var isVideoAvailable = SuperSonicManager.IsSupersonicAvailable() && !_revivedByVideo && _currentRevivePrice == 1 && SuperSonicManager.Instance.IsVideoAvailable();
                _videoButton.SetActive(isVideoAvailable);
            }

            // Cleared last, so clicks are accepted only once the countdown, price and button state
            // are ready.
            _blocked = false;
        }
    }
}
