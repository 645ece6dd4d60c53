/*
 * Plays the end-of-run tally: SetInitialView reads the session's blocks and coins and zeroes both
 * texts, then SetActive chains DOTween counters that count distance and then coins up to those
 * totals, while a separate tween moves the shown wallet from the session-start coins to the stored
 * total. During each counter's updates, clones of a source coin are spawned on a throttled timer
 * and flown along a three-point path to a destination, which pulses on each landing.
 * SetInitialView must run before SetActive, since it fills the deltas and starting coin count.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using GameFramework;

namespace GameFramework
{
    public class Meters : MonoBehaviour
    {
        /// <summary>
        /// Divisors for counter duration: a tally of 150 blocks or 100 coins maps to exactly
        /// MaxFlyTime.
        /// </summary>
        private const int BaseLevelHeight = 150;
        private const int AverageCoinsCount = 100;

        public static Meters Instance;

        public TextMeshProUGUI TextDistance;
        public TextMeshProUGUI TextCoins;
        public Transform FlyCoinsStart;
        public Transform FlyCoinsStartForDistance;
        public Transform FlyCoinsDestinationPoint;

        public float MaxFlyTime = 5;
        public float MinFlyTime = 2;
        public float coinFlyDuration = 1;
        public float nextCoinDelay = 0.25f;
        public float destinationCoinBlinkScale = 2f;
        public PathMode CoinFlyMode = PathMode.TopDown2D;

        Transform wayPointForCoins;
        Transform wayPointForDistance;

        int deltaDistance;
        int deltaCoins;
        /// <summary>
        /// Countdown shared by both counter update callbacks; it starts at 0, so the first update
        /// spawns a coin at once.
        /// </summary>
        float coinDelay;
        int currentCoins;

        public void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Both start points need a child named Waypoint; the distance start may be left
            // unassigned, which turns off coins during the distance count.
            wayPointForCoins = FlyCoinsStart.transform.FindChild("Waypoint");
            if (FlyCoinsStartForDistance != null)
            {
                wayPointForDistance = FlyCoinsStartForDistance.transform.FindChild("Waypoint");
            }
        }

        public void SetInitialView()
        {
            this.deltaDistance = SessionStatsManager.Instance.SessionStats.Blocks;
            this.deltaCoins = SessionStatsManager.Instance.SessionStats.Coins;
            currentCoins = PlayerController.Instance.SessionStartCoins;
            TextSetter(TextDistance, 0);
            TextSetter(TextCoins, 0);
        }

        public void SetActive()
        {
            // The delta's share of the base, times MaxFlyTime, clamped to [MinFlyTime,
            // MaxFlyTime]; with defaults 75 blocks gives 0.5 * 5 = 2.5 s, 20 blocks gives 0.67 s
            // raised to 2 s, and 400 blocks caps at 5 s.
            float distanceFlyDuration = Math.Min(Math.Max((deltaDistance / (float)BaseLevelHeight) * MaxFlyTime, MinFlyTime), MaxFlyTime);
            // This local hides the coinFlyDuration field; the field, reached through this., stays
            // the per-coin flight time.
            float coinFlyDuration = Math.Min(Math.Max((deltaCoins / (float)AverageCoinsCount) * MaxFlyTime, MinFlyTime), MaxFlyTime);

            float distCoinsDelay = 1f;
            Sequence s = DOTween.Sequence();
            // One-second pause, then distance counts from 0 to deltaDistance, then coins from 0 to
            // deltaCoins, each with its coin-spawning update callback.
            s.AppendInterval(distCoinsDelay).Append(DOTween.To(() => 0, x => TextSetter(TextDistance, x), deltaDistance, distanceFlyDuration).OnUpdate(OnDistanceTweenerUpdate)).Append(DOTween.To(() => 0, x => TextSetter(TextCoins, x), deltaCoins, coinFlyDuration)
                .OnUpdate(OnCoinsTweenerUpdate));

            // With defaults the wallet tween waits 0.25 + 1 + 1 = 2.25 s and then runs for both
            // counter durations combined; it is tagged with the target CurrencyFly.
            DOTween.To(() => currentCoins, x => { currentCoins = x; CoinsTextSetter(x);}, StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins, distanceFlyDuration+coinFlyDuration)
                .SetDelay(nextCoinDelay + this.coinFlyDuration + distCoinsDelay).SetTarget("CurrencyFly");
        }

        void OnDistanceTweenerUpdate()
        {
            if (FlyCoinsStartForDistance != null && UpdateCoinDelay())
            {
                this.StartCoinFlyAnimation(this.FlyCoinsStartForDistance.gameObject, FlyCoinsDestinationPoint.gameObject, this.wayPointForDistance.gameObject);
            }
        }

        void OnCoinsTweenerUpdate()
        {
            if (UpdateCoinDelay())
            {
                this.StartCoinFlyAnimation(this.FlyCoinsStart.gameObject, FlyCoinsDestinationPoint.gameObject, this.wayPointForCoins.gameObject);
            }
        }

        private bool UpdateCoinDelay()
        {
            // Frame time drains the countdown, so with nextCoinDelay 0.25 a 2 s counter spawns
            // about eight coins regardless of frame rate.
            this.coinDelay -= Time.deltaTime;
            if (coinDelay < 0)
            {
                coinDelay = nextCoinDelay;
                return true;
            }
            return false;
        }

        void TextSetter(TextMeshProUGUI textControl, int val)
        {
            textControl.text = val.ToString();
        }

        void CoinsTextSetter(int val)
        {
            Currency.Instance.SetCoins(val);
        }

        public void StartCoinFlyAnimation(GameObject src, GameObject dst, GameObject wp)
        {
            // Clones the source at its position and reparents it to this object's parent; local
            // scale is then copied from the source.
            var coin = Instantiate(src, src.transform.position, Quaternion.identity);
            if (coin != null)
            {
                coin.SetActive(true);

                var hideSides = this.gameObject.transform.parent;
                coin.transform.SetParent(hideSides);
                coin.transform.localScale = src.transform.localScale;

                var cam = GameManager.Instance.uiCamera.GetComponent<Camera>();

                // Points go to screen space through the UI camera and back; the end takes the
                // start's depth so both endpoints share one plane, while the waypoint keeps its
                // own.
                Vector3 start = cam.WorldToScreenPoint(src.transform.position);
                Vector3 end = cam.WorldToScreenPoint(dst.transform.position);
                Vector3 wp1 = cam.WorldToScreenPoint(wp.transform.position);
                end.z = start.z;

                var path = new Vector3[]
                {
                   cam.ScreenToWorldPoint(start),
                   cam.ScreenToWorldPoint(wp1),
                   cam.ScreenToWorldPoint(end),
                };

                SoundManager.PlaySound( "Flying_coin" );

                // Catmull-Rom path through start, waypoint and destination with linear ease after
                // 0.2 s; on completion the clone is destroyed and the destination pulses.
                coin.transform.DOPath(path, coinFlyDuration, PathType.CatmullRom, CoinFlyMode)
                        .SetDelay(0.2f)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            OnCoinFlew(coin);
                        });

                 var transparenceSequence = DOTween.Sequence();
                // Alpha goes to 1 over the first half of the flight, after the same 0.2 s delay,
                // then to 0.25 over the second half; the clone needs an Image.
                transparenceSequence
                    .Append(DOTween
                            .ToAlpha(() => coin.GetComponent<Image>().color, x => coin.GetComponent<Image>().color = x, 1f, coinFlyDuration * 0.5f)
                            .SetDelay(0.2f))
                    .Append(DOTween
                            .ToAlpha(() => coin.GetComponent<Image>().color, x => coin.GetComponent<Image>().color = x, 0.25f, coinFlyDuration * 0.5f));
            }
        }

        private void OnCoinFlew(GameObject coin)
        {
            Destroy(coin);

            var seqScale = DOTween.Sequence();
            // Scales the destination up to destinationCoinBlinkScale over 1 s and back to 1 over 1
            // s with OutBounce; every landing starts its own sequence on the same transform.
            seqScale.Append(FlyCoinsDestinationPoint.DOScale(
                    new Vector3(destinationCoinBlinkScale,
                                destinationCoinBlinkScale,
                                destinationCoinBlinkScale), 1f))
                .Append(FlyCoinsDestinationPoint.DOScale(
                    new Vector3(1, 1, 1), 1f))
                .SetEase(Ease.OutBounce);
        }
    }
}
