/*
 * Drives the player character in a vertical jumping game and is reached through a static Instance
 * set in Awake. Unity calls Update and FixedUpdate each frame; they read touch or key input into
 * side-to-side jumps and upward dashes, tick the homing-rocket cooldown, pull nearby coins in and
 * turn the model toward its next jump side. Trigger and collision callbacks spend lives and
 * energy, or skip the damage while a shield, dash or charge is active. A life count reaching zero
 * or a laser hit starts a death coroutine that pauses the game and opens a revive menu.
 * StartRevival then runs a revival coroutine that restores one life and relaunches the player with
 * a big jump. ApplyNewSkin must run before the first unpaused physics step, because the rotation
 * and animation code uses the skin's root and Animation.
 */
using System.Collections;
using System.Collections.Generic;
using Boosters;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using StoreData;

namespace GameFramework
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// Holds the most recently awakened controller; Instance returns it, and it stays null
        /// until some controller's Awake has run.
        /// </summary>
        private static PlayerController _instance;

        public static PlayerController Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// When set, hits still play the hurt feedback but LooseLife is skipped, so no life is
        /// lost.
        /// </summary>
        public bool IsGodMode;
        private GameState GameState;

        public int Life;

        public int Energy;

        [HideInInspector]
        public int SessionStartXp;

        [HideInInspector]
        public int SessionStartCoins;

        /// <summary>
        /// Set from Time.time on the first jump or dash of a session, not when the session is
        /// created.
        /// </summary>
        float SessionStartTime;


        [HideInInspector]
        public float CannonDelay;

        /// <summary>
        /// True from StartBigJump until BigJump's 3-second wait ends (revival also clears it
        /// later); while true, bullets and enemies do no damage.
        /// </summary>
        bool z_charging = false;

        [HideInInspector]
        public bool IsJumperJump = false;

        [HideInInspector]
        public bool IsRocketLauncherEnabled = true;

        /// <summary>
        /// Drives the root's slerp toward the laser-death pose in Update for the 2 seconds of a
        /// laser death animation.
        /// </summary>
        private bool protagonist_death_laser = false;
        /// <summary>
        /// Set by ProtagonistDeath and cleared by StartRevival; while set, Update keeps the death
        /// loop animations of the player and the assist object playing.
        /// </summary>
        private bool protagonist_death = false;
        /// <summary>
        /// Set by HitByLaser and cleared near the end of a revival; while set, Update returns
        /// before boosters, rockets, coins and input are handled.
        /// </summary>
        private bool laser_death = false;

        /// <summary>
        /// True while powerupsDash runs; like z_charging, it blocks damage and it stops
        /// PlayAnimationDash from firing the jetpack exhaust.
        /// </summary>
        [HideInInspector]
        public bool z_dashwave = false;

        [HideInInspector]
        public bool z_revival = false;

        Transform exhaust_right;
        Transform exhaust_left;
        Transform laser_death_arpt;
        ParticleSystem powerups_health;
        GameObject powerups_dash;
        GameObject powerups_charge;

        Transform go_root;
        Animation proto_animation;

        internal AnimatorStateInfo currentBaseState;

        Vector2 startPosition;

        [HideInInspector]
        public GameObject shake_assist;

        private readonly float firstRocketLaunchDelay = 3f;
        /// <summary>
        /// Seconds left until the next rocket may fire; Start sets it to 3, it counts down each
        /// frame and it goes below zero while waiting for a target.
        /// </summary>
        private float nextMissileDelay;

        /// <summary>
        /// Horizontal and vertical speeds that Jump writes straight into the Rigidbody2D velocity,
        /// so every jump launches at (±10, 12) whatever the current motion.
        /// </summary>
        float m_powerx = 10f;
        float m_powery = 12f;
        /// <summary>
        /// True means the next jump goes left (negative x); each jump flips it, and FixedUpdate
        /// turns the model by its value.
        /// </summary>
        bool z_direction = true; 

        /// <summary>
        /// Latched true on the first jump or dash through StartGameIfFirstJump; IsFlyStarted
        /// reports it, and rockets stay off and dashes stay free until it is set.
        /// </summary>
        bool IsPlayStart = false;

        [HideInInspector]
        public bool IsPlayerDead;

        [HideInInspector]
        public float DashYForce = 20f;
        [HideInInspector]
        public float DashDuration = 1f;

        ParticleSystem trail_effect;
        ParticleSystem trail_charge_effect;

        [HideInInspector]
        public bool CanDamageBoss = true;
        [HideInInspector]
        public bool CanJump = true;

        /// <summary>
        /// Recorded on mouse-down: the release only acts if the press began off any UI element and
        /// while the Game or Boosters screen was showing.
        /// </summary>
        bool _canJumpAndDash;
        /// <summary>
        /// Set by each jump so that only the first tube collision after it plays a slide animation.
        /// </summary>
        bool _canSlide;
        /// <summary>
        /// Stays false until the first rocket is fired, which keeps the rocket timer UI at zero
        /// before then.
        /// </summary>
        private bool _showRocketTimer;

        [HideInInspector]
        public Shield shield;

        /// <summary>
        /// Finds the trail, powerup and shield children by name, so any missing child makes Awake
        /// throw. It also claims the static instance.
        /// </summary>
        void Awake()
        {
            _instance = this;
            trail_effect = transform.FindChild("trail").GetComponent<ParticleSystem>();
            trail_charge_effect = transform.FindChild("trail_charged").GetComponent<ParticleSystem>();
            powerups_health = transform.Find("healthPowerup").GetComponent<ParticleSystem>();
            shield = transform.Find("shield").GetComponent<Shield>();
            powerups_dash = transform.Find("dashwavePowerup").gameObject;
            powerups_charge = transform.Find("dashwaveCharge").gameObject;
        }

        /// <summary>
        /// Caches the exhaust, laser-death particle and root transforms from the new skin's "root"
        /// child and hands its Animation to CharactersAnimations. Sample applies the current
        /// animation pose at once.
        /// </summary>
        public void ApplyNewSkin(GameObject skinGameObject)
        {
            go_root = skinGameObject.transform.Find("root");
            exhaust_right = go_root.FindChild("exhaust_right");
            exhaust_left = go_root.FindChild("exhaust_left");
            laser_death_arpt = go_root.FindChild("laserDeath_part");
            proto_animation = skinGameObject.GetComponent<Animation>();
            proto_animation.Sample();
            
            CharactersAnimations.Instance.player = proto_animation;
        }

        public Transform GetRoot()
        {
            return go_root;
        }

        /// <summary>
        /// Reads the shared GameState from the store pool; every coin, experience and best-distance
        /// access below goes through this object.
        /// </summary>
        void Start()
        {
            GameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>();
            z_direction = true;
            nextMissileDelay = firstRocketLaunchDelay;
        }

        /// <summary>
        /// Inverts the argument because z_direction true means a leftward jump: passing right =
        /// true sets it to false, so the next Jump uses +m_powerx.
        /// </summary>
        public void SetNextJumpDirection(bool right)
        {
            z_direction = !right;
        }

        /// <summary>
        /// Prepares a session before play begins: the rocket delay, lives and energy come from the
        /// current upgrade values (cast to int, which truncates), and the previous best distance is
        /// stored for the height marker.
        /// </summary>
        public void OnNewSession()
        {
            AnalyticsManager.Instance.LogEvent("boosters_panel_shown");

            const float tempCannonDelay = 3f;
            // Before the tutorial is finished, rockets use a fixed 3-second delay instead of the
            // Rocket upgrade value.
            CannonDelay = Tutorial.Instance.IsTutorialCompleted()
                ? UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Rocket).GetCurrentValue()
                : tempCannonDelay;

            var mission = MissionManager.Instance.GetCurrentMission();
            var missionId = mission.ID;

            SessionStatsManager.Instance.StartNewSession(missionId);
            Life = (int)UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Lives).GetCurrentValue();
            Energy = (int)UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Energy).GetCurrentValue();

            SessionStartXp = GameState.Experience;

            _prevBestDistance = GameState.BestDistance;
            // The best-height marker is only used if the earlier best is above 20 height units.
            _showBestDistance = _prevBestDistance > 20;
        }

        /// <summary>
        /// Runs once per session from StartGameIfFirstJump, so the start time, coin baseline and
        /// mission session count are taken at the first input, not at OnNewSession.
        /// </summary>
        void OnStartPlay()
        {
            bool tutorial = Tutorial.Instance.IsTutorialNow();

            SessionStartTime = Time.time;
            SessionStartCoins = GameState.Coins;

            MenuManager.Instance.GoToGame(tutorial);
            MainCamera.Instance.FollowPlayer();
            GameState.CurrentMissionSessionCount++;
            Laser.SetMovingMode(tutorial ? Laser.MovingMode.Tutorial : Laser.MovingMode.ChaseHero);
            GameManager.Instance.DestroyShowOffPlatform();
        }

        public void AddExp(int amount)
        {
            GameState.Experience += amount;
        }

        /// <summary>
        /// Life is compared against the Lives upgrade value as a float; with a maximum of 3, a Life
        /// of 3 is left unchanged and no health effect plays.
        /// </summary>
        public void AddLife()
        {
            var max_life = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Lives).GetCurrentValue();

            if (Life < max_life)
            {
                Life++;
                LifeIndicator.Instance.UpdateValue();
                powerups_health.Play();
            }
        }

        /// <summary>
        /// Never lets Energy go below zero; the indicator is refreshed only when a point is
        /// actually spent.
        /// </summary>
        void LooseEnergy()
        {
            if (Energy > 0)
            {
                Energy--;
                EnergyIndicator.Instance.UpdateValue();
            }
        }

        /// <summary>
        /// A life is taken only while Life is above zero, but the zero check runs on every call, so
        /// a call with Life already at 0 starts the death sequence again. A surviving hit grants a
        /// 3-second shield.
        /// </summary>
        void LooseLife()
        {
            if (Life > 0)
            {
                Life--;               
                SessionStatsManager.Instance.SessionStats.LostLife++;
                LifeIndicator.Instance.UpdateValue();
            }

            if (Life == 0)
            {   
                IsPlayerDead = true;
                StartCoroutine("ProtagonistDeath");
            }
            else
            {
                shield.SetShieldForTime(3f);
            }
        }

        /// <summary>
        /// Coins picked up in play are scaled and also counted in the session stats; other sources
        /// add the raw amount to GameState only.
        /// </summary>
        public void AddCoins(int amount, bool IsTakeFromField)
        {
            if (IsTakeFromField)
            {
                // For example, one coin with the multiplier on and a StageMultiplier of 3 adds 1 ×
                // 2 × 3 = 6 coins.
                var coinsToAdd = amount * (GameState.IsCoinMultiplierEnabled ? 2 : 1) * Playground.Instance.StageMultiplier;
                SessionStatsManager.Instance.SessionStats.Coins += coinsToAdd;
                GameState.Coins += coinsToAdd;
            }
            else
            {
                GameState.Coins += amount;
            }
        }

        /// <summary>
        /// The 0.05-second wait matters: Jump calls PlayAnimationDash before flipping z_direction,
        /// so by the time this resumes, z_direction already shows the new side. A jump to the left
        /// therefore fires the right exhaust.
        /// </summary>
        IEnumerator jetPackPower()
        {
            yield return new WaitForSeconds(0.05f);

            // Either exhaust being present enables the effect, but only the one chosen by
            // z_direction is used.
            if (exhaust_left || exhaust_right)
            {
                if (z_direction)
                {
                    exhaust_left.GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    exhaust_right.GetComponent<ParticleSystem>().Play();
                }
            }
        }

        /// <summary>
        /// Restarts the dash clip partway through at 0.175 seconds, adds the jetpack puff unless a
        /// dash wave is running, and updates the trail to match the current energy.
        /// </summary>
        void PlayAnimationDash()
        {
            if (proto_animation["dash"].time > 0.09f | proto_animation["dash"].time < 0.25f)
            {
                proto_animation["dash"].time = 0.175f;                
                proto_animation.Play("dash");
            }
            else if (proto_animation["dash"].time > 0.09f)
            {
                proto_animation["dash"].time = 0.0f;                
                proto_animation.Play("dash");
            }        

            if (!z_dashwave)
                StartCoroutine("jetPackPower");

            PlayTrailEffect();
        }

        /// <summary>
        /// Runs every unpaused frame. Coins closer than 1 unit are collected, and coins within the
        /// Magnet upgrade radius move toward the player's centre of mass. Coins nearer the player
        /// move faster.
        /// </summary>
        public void MagneticCoins()
        {
            var magnetRadius = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Magnet).GetCurrentValue();
            float speed = magnetRadius+1;

            float searchRadius = magnetRadius;
            float searchSqrRadius = searchRadius * searchRadius;

            var playerPos = (Vector3)GetComponent<Rigidbody2D>().worldCenterOfMass;
            List<Transform> destroyedCoins = new List<Transform>();

            // Despawning is left until after this loop so Coin.AllCoins is not changed while it is
            // being enumerated.
            foreach (var coin in Coin.AllCoins)
            {
                var coinPos = coin.position;
                var diff = playerPos - coinPos;
                var sqrDist = diff.sqrMagnitude;

                if (sqrDist < 1f)
                {
                    SoundManager.PlaySound("collect_coin");
                    destroyedCoins.Add(coin);
                    EffectsManager.PlayEffect("coin_collect", coin.position, coin.rotation, 2f);
                    AddCoins(1, true);
                }
                else if (sqrDist < searchSqrRadius)
                {
                    var dist = Vector3.Distance(playerPos, coinPos);
                    // The step is deltaTime × speed × (radius / distance); with a radius of 4
                    // (speed 5) and a coin 2 units away, it moves 5 × 2 = 10 units per second,
                    // twice its speed at the edge.
                    coin.position = Vector3.MoveTowards(coinPos, playerPos,
                        Time.deltaTime * speed * (searchRadius / dist));
                }
            }

            foreach (var coin in destroyedCoins)
            {
                PoolManager.Pools["Coins"].Despawn(coin);
            }
        }

        /// <summary>
        /// Started by StartBigJump: it gives a 3-second shield and nitro effects, then clears the
        /// charge and jumper flags after those 3 seconds.
        /// </summary>
        public IEnumerator BigJump()
        {
            SoundManager.PlaySound("High_Jump");
            powerups_charge.GetComponent<ParticleSystem>().Play();
            shield.SetShieldForTime(3f);
            proto_animation.Play("nitro");
            yield return new WaitForSeconds(3.0f);
            z_charging = false;
            IsJumperJump = false;
        }

        /// <summary>
        /// Makes the player immune to bullets and enemies for DashDuration seconds, lets it damage
        /// the boss, and stops the dash particles at the end.
        /// </summary>
        public IEnumerator powerupsDash()
        {
            z_dashwave = true;

            CanDamageBoss = true;

            PlayTrailEffect();
            powerups_dash.GetComponent<ParticleSystem>().Play();
            proto_animation.Play("nitro");
            yield return new WaitForSeconds(DashDuration);
            powerups_dash.GetComponent<ParticleSystem>().Stop();
            z_dashwave = false;
        }

        /// <summary>
        /// Energy pickups are refused once Energy reaches the Energy upgrade value.
        /// </summary>
        private bool IsMaxEnergy()
        {
            var maxEnergy = UpgradeManager.Instance.GetUpgrade(Upgrade.UpgradeType.Energy).GetCurrentValue();
            return Energy >= maxEnergy;
        }

        private bool HasEnergy()
        {
            return Energy >= 1;
        }

        /// <summary>
        /// Dead players ignore all triggers. An energy pickup is consumed only below maximum, and a
        /// bullet is destroyed whether it hurt the player or was blocked.
        /// </summary>
        void OnTriggerEnter2D(Collider2D other)
        {
            if (IsPlayerDead) return;

            if (other.CompareTag("energy"))
            {
                if (!IsMaxEnergy())
                {
                    SoundManager.PlaySound("energy");
                    Energy++;
                    SessionStatsManager.Instance.SessionStats.Energy++;
                    EnergyIndicator.Instance.UpdateValue();

                    other.GetComponent<Energy>().OnTakeEnergy();
                }
            }
            else if (other.CompareTag("bullet"))
            {
                // Damage applies only with no shield, no dash wave and no charge; any of the three
                // blocks the whole hurt reaction.
                if (!shield.IsShieldOn() && !z_dashwave && !z_charging)
                {
                    Background.Instance.PlayHurtLightAnimation();
                    proto_animation.Play("hurt");
                    SoundManager.PlaySound("hurt_bullet");

                    if (!IsGodMode)
                        LooseLife();
                }
                Destroy(other.transform.gameObject);
            }
            else if (other.CompareTag("enemy"))
            {
                OnTouchMonster();
            }
        }

        /// <summary>
        /// Rockets are ignored, tubes may trigger one slide per jump, platforms play nitro, and a
        /// boss hurts on contact unless it is active and already dead. When Boss is not active,
        /// hitBoss stays true.
        /// </summary>
        void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.transform.tag == "rocket")
            {
                // nop
                return;
            }
            else if (collision.transform.tag == "tube")
            {
                if (!_canSlide) return;
                _canSlide = false;

                if (z_direction)
                {
                    proto_animation.Play("slide_right");
                }
                else
                {
                    proto_animation.Play("slide_left");
                }
                return;
            }
            else if (collision.transform.tag == "platform")
            {
                proto_animation.Play("nitro");
                return;
            }
            else if (collision.transform.tag == "boss")
            {
                bool hitBoss = true;
                if (Boss.IsActive())
                    hitBoss = !Boss.Instance.IsDead();
                if (hitBoss)
                    OnTouchMonster();
            }
        }

        /// <summary>
        /// Shared damage path for enemies and the boss: nothing happens while paused or during an
        /// invulnerable tutorial step, and a protected player hears the destroy sound instead of
        /// being hurt.
        /// </summary>
        void OnTouchMonster()
        {
            if (CoreSettings.GamePause) return;

            if (Tutorial.Instance.IsTutorialNow())
            {
                if (Tutorial.Instance.IsInvulnerable()) { return; }
            }

            if (!z_dashwave && !z_charging && !shield.IsShieldOn())
            {
                Background.Instance.PlayHurtLightAnimation();
                proto_animation.Play("hurt");
                SoundManager.PlaySound("hurt_obstacle");

                if (!IsGodMode)
                    LooseLife();
            }
            else
            {
                SoundManager.PlaySound("destroy");
            }
        }

        /// <summary>
        /// Sets laser_death first so Update stops input and rockets at once. In the tutorial the
        /// player is not marked dead, and a shorter coroutine leads to the tutorial revive menu.
        /// </summary>
        public void HitByLaser()
        {
            if (IsPlayerDead) return;

            Background.Instance.PlayHurtLightAnimation();
            SoundManager.PlaySound("lazer");
            laser_death = true;

            if (!Tutorial.Instance.IsTutorialNow())
            {
                proto_animation.Play("laser_death");
                laser_death_arpt.GetComponent<ParticleSystem>().Play();
                IsPlayerDead = true;
                StartCoroutine("ProtagonistLaserDeath");
            }
            else
            {
                StartCoroutine("ProtagonistLaserTutorialDeath");
            }
        }

        /// <summary>
        /// Gives the seconds since the first jump of the current session; before that jump it
        /// counts from the previous session's start, or from zero if none.
        /// </summary>
        public float GetTimeSinceSessionStart()
        {
            return Time.time - SessionStartTime;
        }

        int _prevBestDistance;
        bool _showBestDistance;
        bool _shownBestDistance;
        GameObject _BestDistanceObject;

        /// <summary>
        /// Height units here are y / 3 rounded. With a previous best of 200, the marker appears
        /// once the value passes 150 and is removed, for the rest of the session, once it passes
        /// 250.
        /// </summary>
        void UpdateBestScoreLabel()
        {
            if (!_showBestDistance) return;

            var value = (int)Mathf.Round(transform.position.y / 3f);

            if (!_shownBestDistance && value > _prevBestDistance - 50)
            {
                _shownBestDistance = true;
                ShowBestScore(_prevBestDistance);
            }

            if (_shownBestDistance && value > _prevBestDistance + 50)
            {
                HideBestScore();
                _shownBestDistance = false;
                _showBestDistance = false;
            }
        }

        void HideBestScore()
        {
            // Returns the marker spawned by ShowBestScore to the Utils pool.
            PoolManager.Pools["Utils"].Despawn(_BestDistanceObject.transform);
        }

        /// <summary>
        /// Places the pooled marker at world height best × 3, which turns the height units back
        /// into world y, with its text set to the distance plus "m".
        /// </summary>
        void ShowBestScore(int _prevBestDistance)
        {
            var view = PoolManager.Pools["Utils"].Spawn("bestHeightMenu");
            view.position = new Vector3(10.5f, _prevBestDistance * 3, 0);
            view.localScale = Vector3.one;
            var bestScoreText = view.Find("Panel/bestDistValue").GetComponent<TextMeshProUGUI>();
            bestScoreText.text = string.Format("{0}m", _prevBestDistance);
            _BestDistanceObject = view.gameObject;
        }
        
        /// <summary>
        /// The death animations are handled before the pause check because the death coroutines
        /// pause the game. Pause, laser death and tvOS then cut the rest of the frame short in that
        /// order.
        /// </summary>
        void Update()
        {
            UpdateBestScoreLabel();

            if (protagonist_death)
            {
                if (shake_assist != null)                
                {                   
                    // Once the assist object's start clip ends, its loop clip and healing
                    // particles begin; the player's own loop follows the same way.
                    if (!shake_assist.GetComponent<Animation>().isPlaying)
                    {
                    	shake_assist.GetComponent<Animation>().Play("a_deathCycle_loop");
                        shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_l/healthy").GetComponent<ParticleSystem>().Play();
                        shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_r/healthy").GetComponent<ParticleSystem>().Play();
                    }
                }

                if (!proto_animation.isPlaying)
                {
                    proto_animation.Play("deathCycle_loop");
                }       
            }

            if (protagonist_death_laser)
            {
                var targetRotation = Quaternion.Euler(0f, 181f, 0f); 
                // A slerp factor of 10 × deltaTime turns the root most of the way to 181° within a
                // few frames.
                go_root.transform.rotation = Quaternion.Slerp(go_root.transform.rotation, targetRotation, 10 * Time.deltaTime);
            }

            if (CoreSettings.GamePause) return;

            if (laser_death) return;

            if (!Tutorial.Instance.IsTutorialNow())
            {
                // Boosters are ticked only outside the tutorial.
                Boosters.BoosterManagerSingleton.GetInstance().Update();
            }

            ProcessRocketLauncher();

            MagneticCoins();

            if (CoreSettings.tvOS) return;

            if (Input.GetMouseButtonDown(0))
            {
                startPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                _canJumpAndDash = !IsOverlapedByUI() && (MenuManager.Instance.GetCurrentScreen() == MenuManager.Screens.Game || MenuManager.Instance.GetCurrentScreen() == MenuManager.Screens.Boosters);
            }

            // Reads as (mouse release with _canJumpAndDash) or A pressed or S pressed.
            if (((Input.GetMouseButtonUp(0)) && _canJumpAndDash || (Input.GetKeyDown(KeyCode.A) || (Input.GetKeyDown(KeyCode.S)))))
            {
                Vector2 endPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                Vector2 swipe = endPosition - startPosition;

                // An upward swipe of more than 100 pixels that began above the bottom screen edge,
                // or the S key, dashes; a short or downward swipe, or the A key, jumps.
                if ((swipe.y > 100) && startPosition.y > 0 || Input.GetKeyDown(KeyCode.S))
                {
                    TryToDash();
                }
                else
                {
                    TryToJump();
                }
            }
        }

        /// <summary>
        /// Fires one homing rocket when the cooldown is below zero, CannonDelay is positive,
        /// enemies are on screen and a target is found; otherwise it counts the cooldown down.
        /// Before flight starts, or when disabled, the UI timer is held at zero.
        /// </summary>
        public void ProcessRocketLauncher()
        {
            if (!IsRocketLauncherEnabled || !IsFlyStarted())
            {
                BoostHelpers.Instance.SetRocketTimer(0);
                return;
            }

            if (nextMissileDelay < 0f && CannonDelay > 0f && EnemyCounter.EnemyCountOnScreen > 0)
            {
                Transform target = Missile.FindClosestTarget(go_root.transform.position);

                if (target != null)
                {
                    var rocket = Instantiate(PrefabHolder.Instance.GetPrefab("rocket"),
                            new Vector3(go_root.transform.position.x, go_root.transform.position.y + 2,
                                go_root.transform.position.z)
                            , transform.rotation);

                    rocket.GetComponent<Missile>().SetTarget(target);
                    // If no target was found, nextMissileDelay stays negative, so a rocket fires
                    // as soon as one appears.
                    nextMissileDelay = CannonDelay;

                    _showRocketTimer = true;
                }
            }
            else
            {
                // play rocket ready on timer end
                var lastDelay = nextMissileDelay;
                nextMissileDelay -= Time.deltaTime;
                // The ready sound plays only on the frame the countdown crosses zero; later frames
                // start from a negative value and skip it.
                if (nextMissileDelay <= 0f && lastDelay >= 0f)
                {
                    SoundManager.PlaySound("Rocket_Ready");
                }
            }

            // Fraction of the cooldown that has passed: with CannonDelay 4 and 1 second left, 1 −
            // 1/4 = 0.75.
            var progress = Mathf.Clamp01(1f - nextMissileDelay / CannonDelay);

            if (!_showRocketTimer)
            {
                progress = 0f;
            }

            BoostHelpers.Instance.SetRocketTimer(progress);
        }

        /// <summary>
        /// Counts any hit from every raycaster in the current EventSystem under the pointer, so any
        /// UI element that receives raycasts blocks a touch.
        /// </summary>
        public static bool IsOverlapedByUI()
        {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.position = Input.mousePosition;
            List<RaycastResult> pointer_pos = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, pointer_pos);
            return pointer_pos.Count > 0;
        }

        /// <summary>
        /// Before flight starts, a dash costs nothing. After that it spends one energy point, or
        /// with no energy shows the no-nitro effects and gives no impulse. Either way gravity is
        /// restored and the session start is checked.
        /// </summary>
        public void TryToDash()
        {
            if (!IsFlyStarted())
            {
                FreeDash();
                return;
            }

            if (CoreSettings.GamePause) return;

            if (Energy > 0)
            {
                LooseEnergy();
                SoundManager.PlaySound("dash");
                SessionStatsManager.Instance.SessionStats.Dash++;
                // Zeroing velocity first makes every dash the same DashYForce impulse, whatever
                // the current fall speed.
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, DashYForce), ForceMode2D.Impulse);
                // Stopping the named coroutine before restarting it resets the dash timer instead
                // of running two overlapping dash windows.
                StopCoroutine("powerupsDash");
                StartCoroutine("powerupsDash");
            }
            else
            {                
                SoundManager.PlaySound("Energy_Ends");
                transform.FindChild("no_nitro").GetComponent<ParticleSystem>().Play();

                MenuManager.Instance.ShowNoEnergy();
                EnergyIndicator.Instance.ShowNoEnergy();
            }

            GetComponent<Rigidbody2D>().gravityScale = 1.0f;

            StartGameIfFirstJump();
        }

        /// <summary>
        /// Same impulse and dash window as TryToDash but with no energy check, stats or cost; the
        /// pause check is its only guard.
        /// </summary>
        public void FreeDash()
        {
            if (CoreSettings.GamePause) return;

            SoundManager.PlaySound("dash");
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, DashYForce), ForceMode2D.Impulse);
            StopCoroutine("powerupsDash");
            StartCoroutine("powerupsDash");
            GetComponent<Rigidbody2D>().gravityScale = 1.0f;

            StartGameIfFirstJump();
        }

        /// <summary>
        /// On tvOS a jump cannot begin the flight, so the first move there must be a dash.
        /// </summary>
        public void TryToJump()
        {
            if (!CanJump) return;

            if (!IsFlyStarted() && CoreSettings.tvOS) return;            

            StartCoroutine(Jump());
        }

        /// <summary>
        /// Waits for the next physics step before writing the velocity, then checks pause again
        /// because the game may have paused during the wait.
        /// </summary>
        IEnumerator Jump()
        {            
            yield return new WaitForFixedUpdate();

            if (CoreSettings.GamePause) yield break;

            SessionStatsManager.Instance.SessionStats.SimpleJump++;
            SoundManager.PlaySound("jump");
            if (z_direction)
            {             
                PlayAnimationDash();
                GetComponent<Rigidbody2D>().velocity = new Vector2(-m_powerx, m_powery);
                z_direction = false;
            }
            else
            {
                PlayAnimationDash();
                GetComponent<Rigidbody2D>().velocity = new Vector2(m_powerx, m_powery);
                z_direction = true;
            }

            GetComponent<Rigidbody2D>().gravityScale = 1.0f;

            _canSlide = true;

            StartGameIfFirstJump();
        }

        /// <summary>
        /// Latches IsPlayStart so that OnStartPlay runs only for the first jump or dash.
        /// </summary>
        void StartGameIfFirstJump()
        {
            if (IsPlayStart) return;

            IsPlayStart = true;
            OnStartPlay();
        }

        public bool IsFlyStarted()
        {
            return IsPlayStart;
        }

        /// <summary>
        /// The charged trail shows while at least one energy point remains and the plain one
        /// otherwise; each branch stops the other trail.
        /// </summary>
        void PlayTrailEffect()
        {
            if (HasEnergy())
            {
                trail_effect.Stop();
                if (!trail_charge_effect.isPlaying)
                    trail_charge_effect.Play();
            }
            else
            {
                if (!trail_effect.isPlaying)
                    trail_effect.Play();

                trail_charge_effect.Stop();
            }
        }

        /// <summary>
        /// Freezes the body and plays the laser-death skeleton and particles for 2 seconds. It then
        /// resets the camera, reports the tutorial death and opens the tutorial revive menu. Unlike
        /// the normal version, it also ends the permanent shield.
        /// </summary>
        IEnumerator ProtagonistLaserTutorialDeath()
        {
            CoreSettings.GamePause = true;
            MainCamera.Instance.ShowDeath(transform.position);

            protagonist_death_laser = true;
            shield.EndPermanentShield();
            Laser.Instance.IsWaiting = true;
            Laser.Instance.IsDanger = false;
            trail_effect.Stop();
            trail_charge_effect.Stop();
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            Vector3 shake_position = go_root.position;
            
            // The skeleton copy is destroyed after 2 seconds, matching the wait below.
            GameObject shake = Instantiate(Resources.Load("Prefab/skelet"), shake_position, transform.rotation) as GameObject;
            shake.GetComponent<Animation>().Play("laser_death");
            
            Destroy(shake, 2f);

            GameObject laser_smoke = go_root.FindChild("char_rotator/spine_head/laser_smoke").gameObject;
            GameObject laser_death = go_root.FindChild("laserDeath_part").gameObject;
            
            laser_smoke.GetComponent<ParticleSystem>().Play();
            laser_death.GetComponent<ParticleSystem>().Play();

            proto_animation.Play("laser_death");

            yield return new WaitForSeconds(2.0f);

            MainCamera.Instance.ResetAndStopCamera();

            protagonist_death_laser = false;
            MenuManager.Instance.ShowReviveTutorialMenu();
            Tutorial.Instance.ReportTutorialDeath(true);

            // Emission is turned off so the particles stop instead of carrying on into the
            // revival.
            var smokeEmmision = laser_smoke.GetComponent<ParticleSystem>().emission;
            smokeEmmision.enabled = false;

            var deathEmmision = laser_death.GetComponent<ParticleSystem>().emission;
            deathEmmision.enabled = false;
            yield return null;
        }
        
        /// <summary>
        /// Same freeze and effects as the tutorial version, but after 2 seconds it opens the normal
        /// revive menu and leaves the camera state and shield alone.
        /// </summary>
        IEnumerator ProtagonistLaserDeath()
        {
            CoreSettings.GamePause = true;
            MainCamera.Instance.ShowDeath(transform.position);

            protagonist_death_laser = true;
            Laser.Instance.IsWaiting = true;
            Laser.Instance.IsDanger = false;
            trail_effect.Stop();
            trail_charge_effect.Stop();
            transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            transform.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            Vector3 shake_position = go_root.position;
            
            GameObject shake = Instantiate(Resources.Load("Prefab/skelet"), shake_position, transform.rotation) as GameObject;
            shake.GetComponent<Animation>().Play("laser_death");
            Destroy(shake, 2f);

            GameObject laser_smoke = go_root.FindChild("char_rotator/spine_head/laser_smoke").gameObject;
            GameObject laser_death = go_root.FindChild("laserDeath_part").gameObject;
            laser_smoke.GetComponent<ParticleSystem>().Play();
            laser_death.GetComponent<ParticleSystem>().Play();
            proto_animation.Play("laser_death");

            yield return new WaitForSeconds(2.0f);
            protagonist_death_laser = false;
            MenuManager.Instance.ShowReviveMenu();

            var smokeEmmision = laser_smoke.GetComponent<ParticleSystem>().emission;
            smokeEmmision.enabled = false;

            var deathEmmision = laser_death.GetComponent<ParticleSystem>().emission;
            deathEmmision.enabled = false;
            yield return null;
        }

        /// <summary>
        /// Pauses the game, turns off physics simulation on the body and spawns the assist object
        /// beside the player. Update then loops the death animations. After 1 second, the revive
        /// menu for the current mode opens.
        /// </summary>
        IEnumerator ProtagonistDeath()
        {
            Laser.Instance.IsWaiting = true;
            Laser.Instance.IsDanger = false;
            protagonist_death = true;
            CoreSettings.GamePause = true;
            MainCamera.Instance.ShowDeath(transform.position);
            trail_effect.Stop();
            trail_charge_effect.Stop();
            transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            transform.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            transform.GetComponent<Rigidbody2D>().simulated = false;
            Vector3 shake_position = go_root.position;
            
            shake_assist = Instantiate(Resources.Load("Items/assist"), shake_position, transform.rotation) as GameObject;
            shake_assist.GetComponent<Animation>().Play("a_deathCycle_start");            
            proto_animation.Play("deathCycle_start");

            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
         
            SoundManager.PlaySound("Mission_Assistant_Repair");

            // The player turns away from the nearer wall: near the left wall it faces 125° with
            // the assist placed 0.81 units to its right, otherwise 235° with the assist 0.82 units
            // to its left.
            if (IsPlayerNearLeftWall())
            {
                go_root.rotation = Quaternion.Euler(0f, 0f, 0f);
                transform.rotation = Quaternion.Euler(0f, 125f, 0f);
                shake_assist.transform.rotation = Quaternion.Euler(0f, 220f, 0f);
                shake_assist.transform.position = transform.position + new Vector3(0.81f, 0.09f, -0.05f);
            }
            else
            {
                go_root.rotation = Quaternion.Euler(0f, 0f, 0f);
                transform.rotation = Quaternion.Euler(0f, 235f, 0f);
                shake_assist.transform.rotation = Quaternion.Euler(0f, 155f, 0f);
                shake_assist.transform.position = transform.position + new Vector3(-0.82f, 0.09f, -0.05f);
            }

            yield return new WaitForSeconds(1.0f);

            if (!Tutorial.Instance.IsTutorialNow())
            {
                MenuManager.Instance.ShowReviveMenu();
            }
            else
            {
                Tutorial.Instance.ReportTutorialDeath(false);
                MenuManager.Instance.ShowReviveTutorialMenu();
            }

            yield return null;
        }

        /// <summary>
        /// Casts rays both ways on the Default layer; a side with no hit counts as infinitely far,
        /// so with no hits at all this returns false.
        /// </summary>
        bool IsPlayerNearLeftWall()
        {
            int layerMask = 1 << LayerMask.NameToLayer("Default");
            float leftRayDistance = Mathf.Infinity;
            float rightRayDistance = Mathf.Infinity;

            var hit = Physics2D.Raycast(transform.position, Vector2.left, Mathf.Infinity, layerMask);
            if (hit.collider != null)
            {
                leftRayDistance = hit.distance;
            }

            hit = Physics2D.Raycast(transform.position, Vector3.right, Mathf.Infinity, layerMask);

            if (hit.collider != null)
            {
                rightRayDistance = hit.distance;
            }

            return leftRayDistance < rightRayDistance;
        }

        /// <summary>
        /// Sets the charge flag, zeroes velocity and applies an upward impulse of speed; BigJump
        /// then keeps the charge and shield for 3 seconds.
        /// </summary>
        public void StartBigJump(bool byJumper, float speed)
        {
            PlayTrailEffect();
            IsJumperJump = byJumper;
            z_charging = true;
            if (byJumper)
            {
                SessionStatsManager.Instance.SessionStats.JumpOnJumper++;
            }
            proto_animation.Play("nitro");
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * speed, ForceMode2D.Impulse);
            StartCoroutine("BigJump");
        }

        /// <summary>
        /// Sets Life to 0 so the revival's AddLife leaves exactly one life (when the Lives maximum
        /// is at least 1), clears the death loop and counts the revive.
        /// </summary>
        public void StartRevival()
        {
            Life = 0;
            protagonist_death = false;

            if (Tutorial.Instance.IsTutorialNow())
            {
                StartCoroutine("ProtagonistTutorialRevival");
            }
            else
            {
                StartCoroutine("ProtagonistRevival");
            }
            // Runs after the coroutine's first step, before its first wait; the coroutine sets
            // z_revival true again once the player is restored.
            z_revival = false;

            SessionStatsManager.Instance.SessionStats.ReviveCount++;
            ReviveMenu.Instance.CurrentReviveNumber++;

            Boosters.BoosterManagerSingleton.GetInstance().OnRevive();
        }

        /// <summary>
        /// Tutorial revival: it pauses, replaces the laser, drops the player 15 units on a tween
        /// and fades the assist object. It then unpauses, restores one life and re-enables physics
        /// for a 55-strength big jump. The laser is rebuilt at the new height 1 second later.
        /// </summary>
        IEnumerator ProtagonistTutorialRevival()
        {
            CoreSettings.GamePause = true;
            Laser.DestroyLaser();
            MainCamera.Instance.ShowRevive();
            yield return new WaitForSeconds(0.5f);

            var bottomPosition = new Vector3(10.5f, transform.position.y - 15f);
            proto_animation.Stop();
            transform.DOMove(bottomPosition, 0.5f).SetEase(Ease.InCubic);
            transform.DORotate(new Vector3(0, 180, 0), 0.5f, RotateMode.Fast);
            if (shake_assist != null)
            {
                shake_assist.GetComponent<Animation>().Play("a_deathCycle_end");
                shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_l/healthy").GetComponent<ParticleSystem>().Stop();
                shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_r/healthy").GetComponent<ParticleSystem>().Stop();
                shake_assist.transform.DOScale(0, 0.5f).SetEase(Ease.InCubic);
                Destroy(shake_assist, 0.6f);
            }

            yield return new WaitForSeconds(0.5f);

            GetComponent<Rigidbody2D>().gravityScale = 1.0f;
			            
            IsPlayerDead = false;
            CoreSettings.GamePause = false;

            SoundManager.PlaySound("Hitpoint_Restore");
            z_revival = true;
            AddLife();
            transform.GetComponent<Rigidbody2D>().simulated = true;
            transform.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            StartBigJump(false, 55f);
            yield return new WaitForSeconds(0.5f);
            MainCamera.Instance.FollowPlayer();
            yield return new WaitForSeconds(0.5f);
            // Cleared before the laser is rebuilt, so input resumes one second after the relaunch.
            laser_death = false;
            Laser.CreateLaser(transform.position.y);
            yield return new WaitForSeconds(2.0f);
            
            // Clears the charge after the 4 seconds of waits in this coroutine, which outlasts
            // BigJump's own 3-second reset.
            z_charging = false;
        }

        /// <summary>
        /// Normal revival follows the same steps as the tutorial one, but it switches the menu back
        /// to the game. It also snaps to the bottom position once the tween ends and unpauses only
        /// after the relaunch.
        /// </summary>
        IEnumerator ProtagonistRevival()
        {
            Laser.DestroyLaser();
            MenuManager.Instance.GoToGame(false);
            MainCamera.Instance.ShowRevive();
            yield return new WaitForSeconds(0.5f);

			var bottomPosition = new Vector3(10.5f, transform.position.y - 15f);
			proto_animation.Stop();
			transform.DOMove(bottomPosition, 0.5f).SetEase(Ease.InCubic);
			transform.DORotate(new Vector3(0, 180, 0), 0.5f, RotateMode.Fast);
			if (shake_assist != null)
			{
				shake_assist.GetComponent<Animation>().Play("a_deathCycle_end");
				shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_l/healthy").GetComponent<ParticleSystem>().Stop();
                shake_assist.transform.FindChild("assistant_root/assistant_rotator/body_H/body_B/hand_Goal_r/healthy").GetComponent<ParticleSystem>().Stop();
				shake_assist.transform.DOScale(0, 0.5f).SetEase(Ease.InCubic);
				Destroy(shake_assist, 0.5f);
			}
			yield return new WaitForSeconds(0.5f);
            
            // Sets the tween's end point directly, so the relaunch starts from exactly 15 units
            // below the death height.
            transform.position = bottomPosition;

            GetComponent<Rigidbody2D>().gravityScale = 1.0f;
			IsPlayerDead = false;
			
            SoundManager.PlaySound("Hitpoint_Restore");
            z_revival = true;
            CanDamageBoss = true;
            AddLife();

            GetComponent<Rigidbody2D>().simulated = true;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            Instance.StartBigJump(false, 55f);
			CoreSettings.GamePause = false;

			yield return new WaitForSeconds(0.5f);
            MainCamera.Instance.FollowPlayer();
            yield return new WaitForSeconds(0.5f);
            
            Laser.CreateLaser(transform.position.y);
            laser_death = false;
            yield return new WaitForSeconds(2.0f);

            z_charging = false;
        }

        /// <summary>
        /// Any gravity scale above 0.5 becomes 0, and anything else becomes 1.
        /// </summary>
        public void gravitySwitch()
        {
            if (GetComponent<Rigidbody2D>().gravityScale > 0.5f)
                GetComponent<Rigidbody2D>().gravityScale = 0.0f;
            else
                GetComponent<Rigidbody2D>().gravityScale = 1.0f;
        }

        /// <summary>
        /// Resets the scale each step and turns the root toward 235° when the next jump goes left
        /// or 125° when it goes right, covering part of the gap each step.
        /// </summary>
        void FixedUpdate()
        {

            if (CoreSettings.GamePause) return;
             
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            if (z_direction)
            {                
                var targetRotation = Quaternion.Euler(0f, 235f, 0f);
                go_root.transform.rotation = Quaternion.Slerp(go_root.transform.rotation, targetRotation, 4 * Time.deltaTime);             
            }
            else
            {                
                var targetRotation = Quaternion.Euler(0f, 125f, 0f);
                go_root.transform.rotation = Quaternion.Slerp(go_root.transform.rotation, targetRotation, 4 * Time.deltaTime);            
            }
        }

        /// <summary>
        /// Buckets height for analytics: y = 1000 gives floor(333.3) = 333, rounded down to 330;
        /// results stay between 0 and 4500.
        /// </summary>
        public int GetHeightForFlurry()
        {
            int value = Mathf.FloorToInt(transform.position.y/3);
            value = value / 10 * 10;
            value = Mathf.Clamp(value, 0, 4500);
            return value;
        }

        /// <summary>
        /// Plays a named clip on the current skin's Animation, so a skin must have been applied
        /// first.
        /// </summary>
        public void PlayAnimation(string animation)
        {
            proto_animation.Play(animation);
        }
    }
}
