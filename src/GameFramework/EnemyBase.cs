/*
 * Shared enemy behaviour: speed scaled by a difficulty value, horizontal bounds picked from the
 * wall layout, and death handling driven by 2D trigger contacts. Speed and both edges stay 0 until
 * SetHardness and SetWallEnv are called, and subclasses read them in their own update loops. A
 * contact tagged "rocket" or "Player" runs the matching hit handler. That handler marks the enemy
 * dead, updates the session kill counters, plays the death and coin effects, destroys the object
 * and awards coins through the combo checker. The dead flag lets only the first hit count.
 */
using UnityEngine;

namespace GameFramework
{
    public class EnemyBase : MonoBehaviour
    {
        public enum EnemyName
        {
            Boss,
            Cannon,
            CannonBig,
            MovingMonster,
            RectMonster,
            Spiky,
            SpikyBig
        }

        [Tooltip("Monster name")]
        public EnemyName EnemyType;

        public float SpeedMin = 2f;
        public float SpeedMax = 2f;

        public float MonsterRadius = 2f;

        [Tooltip("How much coins player recieved for kill monster")]
        public int CoinReward;
        /// <summary>
        /// These are world x limits. A thick or constricted wall moves an edge inward, so the left
        /// edge rises from 6 to 9 and the right edge drops from 15 to 12.
        /// </summary>
        protected readonly float LeftEdgeSmallWall = 6f;
        protected readonly float LeftEdgeBigWall = 9f;

        protected readonly float RightEdgeSmallWall = 15f;
        protected readonly float RightEdgeBigWall = 12f;

        /// <summary>
        /// SetWallEnv picks these effective bounds, and both stay 0 until it runs. Subclasses
        /// bounce or clamp against them.
        /// </summary>
        protected float _myLeftEdge;
        protected float _myRightEdge;

        protected float Speed;

        protected WallSet.WallConfig _wallConfig;

        /// <summary>
        /// Guards the hit handlers so counters and rewards apply once, even if more trigger
        /// contacts arrive before the deferred Destroy takes effect at the end of the frame.
        /// </summary>
        protected bool _isDead;

        public virtual void SetHardness(float hardness)
        {
            // Mathf.Lerp clamps hardness to 0..1. For example, SpeedMin 2, SpeedMax 4 and hardness
            // 0.5 give 3, while the default 2 and 2 give 2 at any hardness.
            Speed = Mathf.Lerp(SpeedMin, SpeedMax, hardness);
        }

        public virtual void OnHitByRocket(Collider2D collision)
        {
            // рокета поникожила врага

            if (_isDead)
                return;

            // Set before anything else so that a later hit in the same frame returns early.
            _isDead = true;
            UpdateKillCountersByRocket();
            // Counters are updated first. Destroy inside PlayDieAnimation is deferred, so
            // OnRewardPlayer still runs on this instance.
            PlayDieAnimation(transform.position);
            OnRewardPlayer();
        }

        public virtual void OnHitByHero(Collider2D collision)
        {
            if (_isDead)
                return;

            _isDead = true;
            UpdateKillCountersByHero();
            PlayDieAnimation(transform.position);
            OnRewardPlayer();
        }

        public virtual void OnRewardPlayer()
        {
            // The combo checker turns the base CoinReward into the amount actually added to the
            // player.
            PlayerController.Instance.AddCoins(GameManager.Instance.ComboChecker.OnKillMob(CoinReward), true);          
        }

        protected virtual void PlayDieAnimation(Vector3 touchPoint)
        {
            // Both effects start before Destroy so they outlive the enemy object. The coin effect
            // uses touchPoint, which both hit handlers pass as the enemy's own position.
            EffectsManager.PlayEffect(
                "death_explosion",
                transform.position,
                transform.rotation,
                2f);

            EffectsManager.PlayEffect(
                "obstacle_coins",
                touchPoint,
                transform.rotation,
                2f);

            Destroy(gameObject);
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            // Contacts with any other tag are ignored.
            if (collider.CompareTag("rocket"))
            {
                // рокета поникожила врага
                OnHitByRocket(collider);
            }
            else if (collider.CompareTag("Player"))
            {
                OnHitByHero(collider);
                // игрок касается врага
            }
        }

        private void UpdateKillCountersByHero()
        {
            SessionStatsManager.Instance.SessionStats.KillEnemy++;

            // This counter only counts kills made while the session has lost no life so far.
            if (SessionStatsManager.Instance.SessionStats.LostLife == 0)
            {
                SessionStatsManager.Instance.SessionStats.KillEnemyNoLoseLife++;
            }

            if (PlayerController.Instance.IsJumperJump)
            {
                SessionStatsManager.Instance.SessionStats.KillEnemyByJumper++;
            }

            // A kill during a jumper jump is credited to the jumper only, never to the dash as
            // well.
            if (PlayerController.Instance.z_dashwave && !PlayerController.Instance.IsJumperJump)
            {
                SessionStatsManager.Instance.SessionStats.KillEnemyByDash++;
            }
        }

        private void UpdateKillCountersByRocket()
        {
            SessionStatsManager.Instance.SessionStats.KillEnemy++;
            SessionStatsManager.Instance.SessionStats.KillEnemyByRocket++;

            if (SessionStatsManager.Instance.SessionStats.LostLife == 0)
            {
                SessionStatsManager.Instance.SessionStats.KillEnemyNoLoseLife++;
            }
        }

        public void SetWallEnv(WallSet.WallConfig wallConfig)
        {
            _wallConfig = wallConfig;

            // A config not listed here leaves the previous edges unchanged.
            switch (wallConfig)
            {
                case WallSet.WallConfig.Сommon:
                    _myLeftEdge = LeftEdgeSmallWall;
                    _myRightEdge = RightEdgeSmallWall;
                    break;

                case WallSet.WallConfig.LeftConstriction:
                case WallSet.WallConfig.LeftThickWall:
                    _myLeftEdge = LeftEdgeBigWall;
                    _myRightEdge = RightEdgeSmallWall;
                    break;

                case WallSet.WallConfig.RightConstriction:
                case WallSet.WallConfig.RightThickWall:
                    _myLeftEdge = LeftEdgeSmallWall;
                    _myRightEdge = RightEdgeBigWall;
                    break;
            }

            // Pulls back an enemy that was placed too close to a wall.
            FixPosition();
        }

        private void FixPosition()
        {
            // Keeps the whole radius inside the bounds. With radius 2 and the common config
            // (6..15), x 14 becomes 13 and x 7 becomes 8. The left check runs last, so if the span
            // is narrower than twice the radius, the left edge wins.
            if (transform.position.x + MonsterRadius >= _myRightEdge)
            {
                transform.position = new Vector3(_myRightEdge - MonsterRadius, transform.position.y, transform.position.z);
            }

            if (transform.position.x - MonsterRadius <= _myLeftEdge)
            {
                transform.position = new Vector3(_myLeftEdge + MonsterRadius, transform.position.y, transform.position.z);
            }
        }
    }
}
