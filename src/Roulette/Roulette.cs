/*
 * Runs a seven-slot prize wheel gated by a static cooldown timer built from the saved last-play
 * time. StartGame spins after a short delay through a three-step DOTween sequence on
 * rotationValue, which Update copies into the wheel's rotation each frame. OnStop then shows and
 * pays the prize, restarts the cooldown, logs analytics and saves. While no prize is showing,
 * Update writes the countdown, or once the wait is over calls ResetRoulette a single time.
 * workingMode records whether the wheel was available at the last reset.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Roulette
{
    public class Roulette : MonoBehaviour
    {
        public const int SlotCount = 7;

        private const float overtakeValueDegree = 10;//10 градусов
        private const float numberOfAccelerateTurnover = 3f;//3 оборота
        private const float timeOfAccelerateRotation = 4.5f;//4.5 секунды
        private const float numberOfTurnoverFinishing = 5f;//5 оборотов
        private const float timeOfRotationFinishing = 5.5f;//5.5 секунды

        /// <summary>
        /// Minutes between plays; the shared timer is also built with this period.
        /// </summary>
        private const int NextSessionDelayMinutes = 15;

        public GameObject Particles;

        public ParticleSystem coins,batteries,super;

        public TMPro.TextMeshProUGUI MainText;

        /// <summary>
        /// Static, so every wheel instance and the static IsAvailable and ResetTimer share one
        /// timer.
        /// </summary>
        private static Timer _timer;

        private RectTransform _rectTransform;
        private float rotationValue;
        private bool workingMode;
        private bool isWin;
        public bool IsInProcess = false;

        /// <summary>
        /// Built on first use from the saved LastRoulettePlayTime, so it reflects the saved value
        /// at that moment; later changes reach it only through SetFrom.
        /// </summary>
        private static Timer timer
        {
            get
            {
                if (_timer != null)
                {
                    return _timer;
                }
                _timer = new Timer(StoreDataSingleton.GetInstance()
                        .StoreDataPool.Get<StoreData.GameState>()
                        .LastRoulettePlayTime,
                    Timer.MinutesToTicks(NextSessionDelayMinutes));
                return _timer;
            }
        }

        private void Update()
        {
            // Applied before the early return so the tween's angle still shows while a prize is
            // displayed.
            _rectTransform.rotation = Quaternion.Euler(0, 0, rotationValue);
            if(isWin) return;

            if (!IsAvailable())
            {
                string template = ScriptLocalization.Get("roulette_waiting");
                MainText.text = string.Format(template,
                    timer.RemainingAsString(System.DateTime.Now.Ticks));
            }
            else if (!workingMode)
            {
                // ResetRoulette sets workingMode from IsAvailable, which is true here, so this
                // branch runs once per cooldown rather than every frame.
                ResetRoulette();
            }
            
        }

        public static bool IsAvailable()
        {
            // When Elapsed reports a negative span for now, the saved time and the timer are
            // restarted from the current moment, so the full wait begins again.
            if (timer.Elapsed(DateTime.Now.Ticks) < 0)
            {
                long currentTicks = DateTime.Now.Ticks;
                StoreDataSingleton.GetInstance()
                        .StoreDataPool.Get<StoreData.GameState>()
                        .LastRoulettePlayTime = currentTicks;
                timer.SetFrom(currentTicks);
            }
            // Strictly greater, so a wait of exactly NextSessionDelayMinutes is not yet enough.
            return timer
                       .Elapsed(DateTime.Now.Ticks) > Timer.MinutesToTicks(NextSessionDelayMinutes);
        }

        /// <summary>
        /// Makes the wheel ready now, in the save and in the shared timer.
        /// </summary>
        public static void ResetTimer()
        {
            StoreDataSingleton.GetInstance()
                    .StoreDataPool.Get<StoreData.GameState>()
                    .LastRoulettePlayTime = 0;
            // Starting from tick 0 means the next IsAvailable check finds the delay long passed.
            timer.SetFrom(0);
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
        }

        /// <summary>
        /// Editor context-menu helper that logs the timer's state.
        /// </summary>
        [ContextMenu("DbgShowTime")]
        void DbgShowTime()
        {
            Debug.Log("elapsed: " + timer.ElapsedAsString(System.DateTime.Now.Ticks));
            Debug.Log("remaining: " + timer.RemainingAsString(System.DateTime.Now.Ticks));

            Debug.Log("from: " + new System.DateTime(timer._from));

            Debug.Log("IsAvailable: " + IsAvailable());
        }


        public int SecondsLeft()
        {
            // Truncated to whole seconds by the int cast.
            return (int)timer.Remaining(System.DateTime.Now.Ticks).TotalSeconds;
        }

        private void Start()
        {
            // Seeds Unity's random generator from the clock; the cast keeps only the low 32 bits
            // of the tick count.
            Random.seed = (int)System.DateTime.Now.Ticks;
            _rectTransform = GetComponent<RectTransform>();

            // Needs children named slot0 to slot6, each with a Slot component, and design rows for
            // indexes 0 to 6.
            for (int i = 0; i < SlotCount; i++)
                transform.FindChild("slot" + i).GetComponent<Slot>().Set(DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Roulette>().Get(i));
        }

        private System.Collections.IEnumerator GameSession()
        {
            // StartCoroutine runs this step during the StartGame call, so IsInProcess is already
            // true through the 0.3 s wait; OnStop clears it.
            IsInProcess = true;
            yield return new WaitForSeconds(0.3f);
            RotateWheel();
        }

        [ContextMenu("RotateWheel")]
        private void RotateWheel()
        {
            int winSlot = GetRandomSlot();
            // winSlot * 360 / SlotCount is evaluated in int arithmetic before becoming a float, so
            // slot 3 gives 1080 / 7 = 154, not 154.29.
            float winOffset = winSlot * 360 / SlotCount;
			StartEngine();
            // Three tweens run in order. First, three turns in 4.5 s with a cubic ease-in, ending
            // at 1080 and reset to the equal angle 0. Second, five turns plus the offset plus 10
            // in 5.5 s, then reset 1800 lower. Third, a 0.8 s bounce back to the offset. For slot
            // 3 the angle goes 0 to 1080, 0 to 1964, then 164 to 154.
            DOTween.Sequence().Append(
                DOTween.To(()=> rotationValue, x=> rotationValue = x, ((numberOfAccelerateTurnover * 360)), timeOfAccelerateRotation).SetEase(Ease.InCubic).OnComplete(()=>
                {
                    rotationValue = 0;
                }))
                .Append(DOTween.To(()=> rotationValue, x=> rotationValue = x, ((numberOfTurnoverFinishing * 360) + winOffset + overtakeValueDegree), timeOfRotationFinishing).OnComplete(()=>
                {
                    rotationValue = winOffset + overtakeValueDegree;
                }))
                .Append(DOTween.To(()=> rotationValue, x=> rotationValue = x, winOffset, 0.8f).SetEase(Ease.OutBounce))
                .OnComplete(() =>
                {
                    OnStop(winSlot);
                });
        }

        private int GetRandomSlot()
        {
            // Integer Random.Range excludes the upper bound, so results are 0 to 6.
            return Random.Range(0, SlotCount);
        }

        private void StartEngine()
        {
            SoundManager.PlaySound("roulette_spin");
            Particles.GetComponent<ParticleSystem>().Play();
        }

        private void OnStop(int winSlot)
        {
            var prize = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.Roulette>().Get(winSlot);
            // Jackpot is checked before the single-prize cases. A row with neither prize leaves
            // the text unchanged and plays no effect, but the cooldown and save below still
            // happen.
            bool isJackpot = prize.BatteryPrize > 0 && prize.CoinPrize > 0;
            bool isCoinsAPrize = prize.CoinPrize > 0;
            bool isBatteriesAPrize = prize.BatteryPrize > 0;

            if (isJackpot)
            {
                MainText.text = string.Format(ScriptLocalization.Get("roulette_jackpot_win"), prize.CoinPrize, prize.BatteryPrize);
            }
            else if (isBatteriesAPrize)
            {
                MainText.text = string.Format(ScriptLocalization.Get("roulette_batteries_win"), prize.BatteryPrize);
            }
            else if (isCoinsAPrize)
            {
                MainText.text = string.Format(ScriptLocalization.Get("roulette_coins_win"), prize.CoinPrize);
            }

            if (isJackpot)
            {
                SoundManager.PlaySound("roulette_jackpot");
                super.Play();
            }else if (isBatteriesAPrize)
            {
                SoundManager.PlaySound("Get_Reward");
                batteries.Play();
            }else if (isCoinsAPrize)
            {
                SoundManager.PlaySound("Get_Reward");
                coins.Play();
            }
            
            // The play time is saved and the shared timer restarted here, so the next cooldown
            // counts from the moment the wheel stops, not from the spin.
            StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>()
                .LastRoulettePlayTime = DateTime.Now.Ticks;

            timer.SetFrom(DateTime.Now.Ticks);

            // Both amounts are added even for single-prize rows, where the other value is zero.
            StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>()
                .Battery += prize.BatteryPrize;
            StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>()
                .Coins += prize.CoinPrize;

            var parameters = new System.Collections.Generic.Dictionary<string, string> {
			{"what_was_won",string.Format("coins:{0},bats:{1}",prize.CoinPrize,prize.BatteryPrize)}
                };

            AnalyticsManager.Instance.LogEventWithParameters("roulette_use", parameters);

            // Dump follows every change made to the game state above.
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            
            // isWin makes Update skip its text handling, so the win message stays until
            // ResetRoulette clears it.
            isWin = true;

            IsInProcess = false;
        }

        public void StartGame()
        {
            StartCoroutine(GameSession());
        }

        public void ResetRoulette()
        {
            IsInProcess = false;
            isWin = false;
            MainText.text = ScriptLocalization.Get("roulette_start");
            workingMode = IsAvailable();
            rotationValue = 0;
            // Calling Update directly applies the zero rotation at once. If the wheel is still
            // cooling down, it also replaces the start text with the countdown. It cannot recurse,
            // because workingMode now matches IsAvailable.
            Update();
        }
    }
}
