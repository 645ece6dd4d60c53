/*
 * Runs a pooled boss enemy. On each spawn it reads the session's KillBoss count to set its life,
 * its start delay and the hardness of its two Shooter components. Each physics step it aims the
 * cannons and mesh at the player and gives the player to the shooters as target while within 15
 * units. Rocket triggers and hero collisions call Hurt, which lowers life and redraws the hearts
 * under LivesRoot. Once life drops below zero, Hurt starts the Death coroutine, which scores the
 * kill, finishes the stage and despawns the boss. As the shooters' listener, it makes them take
 * turns firing when KillBoss is even.
 */
using System;
using System.Collections;
using UnityEngine;
using PathologicalGames;

namespace GameFramework
{
    public class Boss : MonoBehaviour, Shooter.IShooterListener
    {
        /// <summary>
        /// Set in Awake to the most recently awakened Boss; the static IsActive reads it.
        /// </summary>
        public static Boss Instance;
        [Range(0, 20)]
        public float CannonRotationDamping;

        public Shooter LeftShooter;
        public Shooter RightShooter;

        /// <summary>
        /// Hardness step: KillBoss clamped to 0..MaxHardnessLevel, while life and start delay use
        /// the unclamped count.
        /// </summary>
        private int Level { get; set; }


        // Vars
        protected Vector3 heroPosition;

        // Weapon
        protected GameObject projectileLeft;
        protected GameObject projectileRight;
        protected Transform l_gun;
        protected Transform r_gun;
        // Cannon
        protected Transform l_cannon;
        protected Transform l_cannon_root;
        protected Transform r_cannon;
        protected Transform r_cannon_root;
        protected Transform l_cannon_fire_p;
        protected Transform r_cannon_fire_p;
        // Mesh
        protected Transform mesh;
        protected Transform root_mesh;
        private Vector3 save_position;
        private bool boss_smoke;
        protected Transform boss_smoke_r1;
        protected Transform boss_smoke_r2;
        // Laser
        protected Transform laser_mesh;
        public Transform LivesRoot;
        private bool is_death = false;
        /// <summary>
        /// Hits left; the boss dies when this goes below zero, so a boss starting at 2 takes three
        /// hits.
        /// </summary>
        public int boss_life;
        private int bossStartLife;
        /// <summary>
        /// Guards the one-time reveal in OnBossBecameVisible; reset in OnDespawned for the next
        /// spawn.
        /// </summary>
        private bool IsSeeFirstTime = true;
        private float shootForce;
        public int MaxHardnessLevel = 4;
        public float shootDelayDeltaTime;
        /// <summary>
        /// True when KillBoss is even; then the shooters take turns through OnChainFinish instead
        /// of firing together.
        /// </summary>
        private bool IsOdd;

        private bool is_active = false;

        private Rigidbody2D _rigidbody;
        /// <summary>
        /// Seconds left before the shooters are enabled; counted down in FixedUpdate and parked at
        /// -1 once they start.
        /// </summary>
        private float shootDelay;

        public void Awake()
        {
            Instance = this;
            _assignObjects();
        }

        private void UpdateLivesUI()
        {
            // Включаем/выключаем сердечки
            int i = 0;

            // Child k of LivesRoot is shown when k <= bossStartLife, so bossStartLife + 1 hearts
            // show, one per hit the boss can take.
            foreach (Transform enemy in this.LivesRoot)
            { 
                enemy.gameObject.SetActive(i <= bossStartLife);
                i++;
            }

            // Заполняем/сдуваем сердечки
            int j = 0;
            foreach (Transform enemy in this.LivesRoot)
            { 
                if(j <= bossStartLife)
                {
                    // Heart k is filled while k <= boss_life; with a start of 2 and boss_life 1,
                    // hearts 0 and 1 are filled and heart 2 is empty.
                    bool b = j <= boss_life;
                    enemy.FindChild("life_on").gameObject.SetActive(b);
                    enemy.FindChild("life_off").gameObject.SetActive(!b);
                }
                j++;
            }
        }

        private void OnSpawned(SpawnPool pool)
        {
            // Read before SetBossHardness; Death increments KillBoss, so the next boss gets the
            // other firing mode.
            IsOdd = SessionStatsManager.Instance.SessionStats.KillBoss % 2 == 0;
            ConfigureShooters();
            SetBossHardness(SessionStatsManager.Instance.SessionStats.KillBoss);

            // Set last so OnChainFinish ignores any callback raised by the Reload inside
            // SetHardness.
            is_active = true;
        }

        private void OnDespawned(SpawnPool pool)
        {
            // Cleared here so a boss reused from the pool is revealed, fights and dies again as a
            // new one.
            is_active = false;
            IsSeeFirstTime = true;
            is_death = false;

            // Only EnableShooters sets the listeners again, and only in alternating mode.
            LeftShooter.ShooterListener = null;
            RightShooter.ShooterListener = null;
        }

        void ConfigureShooters()
        {
            // Takes the first two Shooter components as left and right; both stay off until the
            // start delay in FixedUpdate runs out.
            Shooter[] shooters = this.GetComponents<Shooter>();

            LeftShooter = shooters[0];
            RightShooter = shooters[1];
            RightShooter.enabled = false;
            LeftShooter.enabled = false;
            RightShooter.Target = null;
            LeftShooter.Target = null;
        }

        void EnableShooters()
        {
            LeftShooter.enabled = true;
            // With IsOdd only the left fires at first, and each finished chain calls OnChainFinish
            // to pass the turn; otherwise both fire together with no listener.
            RightShooter.enabled = !IsOdd;

            if (IsOdd)
            {
                LeftShooter.ShooterListener = this;
                RightShooter.ShooterListener = this;
            }
        }

        private void Hurt()
        {
            boss_life--;

            UpdateLivesUI();

            // Death comes at -1, not 0; is_death is set as the coroutine starts, so hits during
            // the death animation do not start it again.
            if (boss_life < 0)
            { 
                if (!is_death)
                    StartCoroutine(Death());
                return;
            }

            // Alternates the two smoke emitters on successive hits.
            boss_smoke = !boss_smoke;

            if (boss_smoke)
                boss_smoke_r1.GetComponent<ParticleSystem>().Play();
            else
                boss_smoke_r2.GetComponent<ParticleSystem>().Play();
            

            this.transform.GetComponent<Animation>().Play("boss01_hurt");

            SoundManager.PlaySound("damage_boss");
        }

        private IEnumerator Death()
        { 
            is_death = true;

            LeftShooter.enabled = false;
            RightShooter.enabled = false;

            SoundManager.PlaySound("Destroy-Boss");

            // Incremented before OnStageFinish, so the value passed there already includes this
            // kill, plus one.
            SessionStatsManager.Instance.SessionStats.KillBoss++;

            // A boss killed before it was seen still counts as reached.
            if (IsSeeFirstTime)
                OnBossBecameVisible();

            this.transform.GetComponent<Animation>().Play("boss01_death");

            boss_smoke_r1.GetComponent<ParticleSystem>().Stop();
            boss_smoke_r2.GetComponent<ParticleSystem>().Stop();

            EffectsManager.PlayEffect("boss01_death_expl", new Vector3(root_mesh.position.x - 2.01f, root_mesh.position.y + 0.75f, root_mesh.position.z - 1.38f), root_mesh.rotation, 5f);

            EffectsManager.PlayEffect("boss01_laser_expl", new Vector3(laser_mesh.position.x - 4.774f, laser_mesh.position.y - 0.4f, laser_mesh.position.z - 1.046f), laser_mesh.rotation, 5f);

            float duration = this.GetComponent<Animation>().GetClip("boss01_death").length;
            // Waits out the death clip before finishing the stage and returning the boss to the
            // Enemies pool.
            yield return new WaitForSeconds(duration);

            Playground.Instance.GetLevelGenerator().CurState = DynamicLevelGenerator.State.CoinBonus;

            Playground.Instance.OnStageFinish(SessionStatsManager.Instance.SessionStats.KillBoss + 1);
            
            PoolManager.Pools["Enemies"].Despawn(this.transform);
        }

        public bool IsDead()
        {
            return is_death;
        }

        public static bool IsActive()
        {
            return Instance.is_active;
        }

        void _assignObjects()
        {
            _rigidbody = this.GetComponent<Rigidbody2D>();
            // Mesh
            root_mesh = transform.FindChild("mesh");
            mesh = transform.FindChild("mesh");
            mesh = mesh.FindChild("mesh_a");
            laser_mesh = transform.FindChild("laser_mesh");

            // Cannons
            l_cannon = mesh.FindChild("l_cannon");
            // The cannon root is what turns to aim; its _a child holds the fire point and the gun.
            l_cannon_root = l_cannon;
            l_cannon = l_cannon.FindChild("l_cannon_a");
            l_cannon_fire_p = l_cannon.FindChild("cannon_fire_p");

            r_cannon = mesh.FindChild("r_cannon");
            r_cannon_root = r_cannon;
            r_cannon = r_cannon.FindChild("r_cannon_a");
            r_cannon_fire_p = r_cannon.FindChild("cannon_fire_p");

            l_gun = l_cannon.FindChild("l_gun");
            r_gun = r_cannon.FindChild("r_gun");


            boss_smoke_r1 = transform.FindChild("mesh").FindChild("boss_smoke_01");
            boss_smoke_r2 = transform.FindChild("mesh").FindChild("boss_smoke_02");
        }

        public void OnBossBecameVisible()
        {
            if (IsSeeFirstTime)
            {
                SessionStatsManager.Instance.SessionStats.ReachBoss++;
                IsSeeFirstTime = false;
                SoundManager.PlaySound("Boss_Reveal");
                Laser.SetMovingMode(Laser.MovingMode.WaitBossFighting);
            }
        }

        void SetBossHardness(int level)
        {
            Level = Mathf.Clamp(level, 0, MaxHardnessLevel);

            // KillBoss 5 with MaxHardnessLevel 4 gives Level 4 and hardness 1.0, but life 7 and a
            // start delay of 3 / 6 = 0.5 s; KillBoss 0 gives life 2 and 3 s.
            boss_life = level + 2;
            bossStartLife = boss_life;
            UpdateLivesUI();

            // The 0..1 fraction that Shooter uses to blend its Easy and Hard balance.
            LeftShooter.SetHardness((float) Level / MaxHardnessLevel);
            RightShooter.SetHardness((float) Level / MaxHardnessLevel);

            shootDelay = 3f / (level + 1);
        }

        public void OnHitByRocket(Collider2D collision)
        {
            Missile missile = collision.gameObject.GetComponent<Missile>();
            // A rocket already dying is ignored, so one rocket hurts the boss once even if its
            // trigger fires again.
            if(missile.GetState() == Missile.State.Dying)
                return;
            missile.SetState(Missile.State.Dying);
            
            EffectsManager.PlayEffect("death_explosion", this.transform.position + new Vector3(0f, 0f, -1.8f), this.transform.rotation, 2f);
            Hurt();
        }

        public void OnHitByHero(Collision2D collision)
        {
            // The hero hurts the boss only during a dash wave or revival, and then only once until
            // CanDamageBoss is true again.
            if (PlayerController.Instance.z_dashwave || PlayerController.Instance.z_revival)
            {
                if (PlayerController.Instance.CanDamageBoss)
                {
                    Hurt();

                    PlayerController.Instance.CanDamageBoss = false;
                }
            }
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.transform.tag == "rocket")
            {
                OnHitByRocket(collider);
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.transform.tag == "Player")
            {
                OnHitByHero(collision);

            }
        }

        public void FixedUpdate()
        {
            // Once dead, the boss stops aiming, moving and setting targets.
            if (CoreSettings.GamePause || is_death)
                return;

            // Set target for shooters

            Transform player = PlayerController.Instance.transform;
            // Beyond 15 units (225 squared), the shooters lose their target and stop, and the
            // start delay pauses its countdown.
            if ((player.position - this.transform.position).sqrMagnitude > 225)
            {
                LeftShooter.Target = null;
                RightShooter.Target = null;
                return;
            }

            // Shooting
            if (shootDelay >= 0)
            {
                shootDelay -= Time.deltaTime;
                if (shootDelay < 0)
                {
                    // Parking at -1 keeps this block from running again, so EnableShooters runs
                    // once per spawn.
                    shootDelay = -1;
                    EnableShooters();
                }
            }

            Vector3 relativePos = player.position - l_cannon_root.transform.position;
            // Faces the player with Vector3.back as up, turned 90 degrees about Y; the Slerp
            // factor deltaTime * CannonRotationDamping eases the root toward it, faster for higher
            // damping.
            Quaternion rotation = Quaternion.LookRotation(relativePos, Vector3.back) * Quaternion.Euler(0, 90, 0);
            l_cannon_root.transform.rotation = Quaternion.Slerp(l_cannon_root.transform.rotation, rotation, Time.deltaTime * CannonRotationDamping);

            Vector3 relativePos1 = player.position - r_cannon_root.transform.position;
            Quaternion rotation1 = Quaternion.LookRotation(relativePos1, Vector3.back) * Quaternion.Euler(0, 90, 0);
            r_cannon_root.transform.rotation = Quaternion.Slerp(r_cannon_root.transform.rotation, rotation1, Time.deltaTime * CannonRotationDamping);

            // The goal is always 3 units above the current position, so the body keeps drifting
            // upward every step.
            _rigidbody.MovePosition(Vector3.Slerp(transform.position, new Vector3(transform.position.x, transform.position.y + 3f, transform.position.z), Time.deltaTime));

            // Set mesh to hero position

            heroPosition = player.position;

            // The mesh follows the hero sideways only while inside x 9.21..11.8; hero x is clamped
            // to that band, so a hero at x 14 pulls it toward 11.8.
            if (root_mesh.transform.position.x >= 9.21f && root_mesh.transform.position.x <= 11.8f)
            {
                if (heroPosition.x > 11.8f)
                    heroPosition.x = 11.8f;

                if (heroPosition.x < 9.21f)
                    heroPosition.x = 9.21f;

                save_position = new Vector3(heroPosition.x, root_mesh.transform.position.y, 0f);
                root_mesh.position = Vector3.Slerp(root_mesh.transform.position, save_position, Time.deltaTime);
            }

            // Set every step, which restores the target once the player is back in range.
            LeftShooter.Target = player;
            RightShooter.Target = player;
        }

        public void OnChainFinish(Shooter shooter)
        {
            if (is_death || !is_active)
                return;

            // Hands the turn to the other shooter; Reload(false) makes it wait one bullet delay,
            // not a chain delay, before its first shot.
            if(shooter == LeftShooter)
            {
                LeftShooter.enabled = false;
                RightShooter.enabled = true;
                RightShooter.Reload(false);
            }

            if(shooter == RightShooter)
            {
                LeftShooter.enabled = true;
                RightShooter.enabled = false;
                LeftShooter.Reload(false);
            }
        }
    }
}
