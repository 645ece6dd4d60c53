/*
 * Builds the assets that the game loads at run time, before any scene object exists. These are
 * Resources entries registered by path, the named prefabs that Scene.Debugging gives to the
 * PrefabHolder, the item lists that Scene.Pools turns into SpawnPools, and the tutorial prefabs
 * that Scene.Tutorial and the skin menu take. Each object is put together with the Build helpers
 * and then passed through Asset, which runs its Reset hooks, hands it to Engine.MakeAsset and
 * records it in _anyAsset. EnsureBuilt uses that record to tell a live build from one whose
 * objects are gone. The public lists and fields are the scene's only way to these objects, so
 * EnsureBuilt must run before Scene builds anything.
 */
using System.Collections.Generic;
using GameFramework;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The prefabs that the game loads: by Resources path, from the PrefabHolder by name, and the
    /// items of each pool. Objects with behaviour carry the game's components, tags and colliders;
    /// art is a blank object with the name the code uses.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// The monsters and the boss go on the obstacles layer, and Scene puts the protagonist on
        /// the player layer.
        /// </summary>
        public const int ObstaclesLayer = 8;
        public const int PlayerLayer = 9;

        static bool _built;
        /// <summary>
        /// Holds the last object passed through Asset; EnsureBuilt builds again when this reads as
        /// null even though _built is set.
        /// </summary>
        static GameObject _anyAsset;

        public static readonly Dictionary<string, List<GameObject>> PoolItems = new Dictionary<string, List<GameObject>>();
        public static readonly List<GameObject> Named = new List<GameObject>();
        public static GameObject TutorialAnimation, StartCoins, AvoidablePack, DashEnemy, ChangeSkinEffect;

        /// <summary>Builds the assets once per world; a reset world builds them again.</summary>
        public static void EnsureBuilt()
        {
            // Skips only when a build was done and its last asset still exists.
            if (_built && _anyAsset != null) return;
            _built = true;
            // The shared lists are emptied first, so a rebuild doesn't keep items from the
            // previous world.
            PoolItems.Clear();
            Named.Clear();
            BuildResources();
            BuildNamed();
            BuildPools();
            BuildTutorial();
        }

        static GameObject Asset(GameObject go)
        {
            // Reset hooks run on the finished tree, children first, before it becomes an asset;
            // the last object passed is remembered in _anyAsset.
            ResetAll(go);
            Engine.MakeAsset(go);
            _anyAsset = go;
            return go;
        }

        static void BuildResources()
        {
            var assist = Obj(null, "assist", typeof(Animation));
            // The particle paths make the model's whole bone chain; two looping systems sit on the
            // left and the right hand.
            Particles(assist.transform, "assistant_root/assistant_rotator/body_H/body_B/hand_Goal_l/healthy", true);
            Particles(assist.transform, "assistant_root/assistant_rotator/body_H/body_B/hand_Goal_r/healthy", true);
            // Registered under "Items/assist", the path a Resources load asks for.
            Resources.Register("Items/assist", Asset(assist));

            Resources.Register("Prefab/skelet", Asset(Obj(null, "skelet", typeof(Animation))));
            var coffin = Obj(null, "go_coffin");
            // The coffin's "pose" child is turned 180 degrees about Y.
            Obj(coffin.transform, "pose").transform.localRotation = Quaternion.Euler(0, 180, 0);
            Resources.Register("Prefab/go/go_coffin", Asset(coffin));
            Resources.Register("Prefab/go/go_drown", Asset(Obj(null, "go_drown")));
            Resources.Register("Prefab/go/go_fall", Asset(Obj(null, "go_fall")));

            // Mission card template: a tappable image with an Animator, a text, an icon and one
            // child for each card state, registered for loading by path.
            var card = Ui(null, "card_container", typeof(Image), typeof(Button), typeof(Animator));
            Text(card.transform, "missionText");
            Ui(card.transform, "icon", typeof(Image));
            Ui(card.transform, "container_on");
            Ui(card.transform, "container_lock");
            Ui(card.transform, "btn_claim");
            Ui(card.transform, "completed");
            Ui(card.transform, "btn_play", typeof(CanvasGroup));
            Resources.Register("Prefab/card_container", Asset(card));
        }

        /// <summary>
        /// Setup shared by every enemy prefab: the "enemy" tag, the obstacles layer, the EnemyBase
        /// fields, and a MeshRenderer whose extent equals the radius. enemyType is expected to be
        /// an EnemyBase subtype, since its fields are set through GetComponent&lt;EnemyBase&gt;.
        /// </summary>
        static GameObject Monster(string name, System.Type enemyType, float radius, int reward, float speedMin, float speedMax)
        {
            var go = Obj(null, name, enemyType, typeof(EnemyCounter), typeof(MeshRenderer));
            go.tag = "enemy";
            go.layer = ObstaclesLayer;
            var enemy = go.GetComponent<EnemyBase>();
            enemy.MonsterRadius = radius;
            enemy.CoinReward = reward;
            enemy.SpeedMin = speedMin;
            enemy.SpeedMax = speedMax;
            // For a big cannon or spiky, radius 1.5 gives extent 1.5, matching its 1.5 circle
            // collider.
            go.GetComponent<MeshRenderer>().extent = radius;
            return go;
        }

        /// <summary>
        /// Adds one Shooter firing from gun. The hard balance fires two more bullets at 1.5 times
        /// the force with shorter gaps. With 2 bullets at force 7, easy fires 2 bullets at force 7,
        /// 0.4 s apart, with 2.5 s between chains, while hard fires 4 bullets at force 10.5, 0.25 s
        /// apart, with 1.5 s between chains.
        /// </summary>
        static void Shooter(GameObject go, Transform gun, int bullets, float force)
        {
            var shooter = go.AddComponent<Shooter>();
            shooter.Gun = gun;
            shooter.SfxShoot = "enemy_shoot";
            shooter.Easy = new Shooter.ShooterBalance { NumberOfBullets = bullets, NextBulletDelay = 0.4f, ShootForce = force, NextChainDelay = 2.5f };
            shooter.Hard = new Shooter.ShooterBalance { NumberOfBullets = bullets + 2, NextBulletDelay = 0.25f, ShootForce = force * 1.5f, NextChainDelay = 1.5f };
        }

        static void BuildNamed()
        {
            // Energy pickup: a 1.5 by 1.5 trigger box tagged "energy", with an icon and chest
            // particles.
            var energy = Obj(null, "energy", typeof(Energy), typeof(BoxCollider2D), typeof(Animation));
            energy.tag = "energy";
            energy.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
            energy.GetComponent<BoxCollider2D>().isTrigger = true;
            Obj(energy.transform, "nitroboost_icon");
            Particles(energy.transform, "energy_chest_particles");
            Named.Add(Asset(energy));

            var rocket = Obj(null, "rocket", typeof(Missile));
            // A rocket tagged "rocket" with a looping trail.
            rocket.tag = "rocket";
            Particles(rocket.transform, "rocket_trail", true);
            Named.Add(Asset(rocket));

            foreach (var big in new[] { false, true })
            {
                // Two passes, small then big. Cannon has radius 1, reward 10 and 2 bullets at
                // force 7. CannonBig has radius 1.5, reward 20 and 3 bullets at force 9. Both have
                // their speed fixed at 2.
                var cannon = Monster(big ? "CannonBig" : "Cannon", typeof(EnemyCannon), big ? 1.5f : 1f, big ? 20 : 10, 2, 2);
                cannon.AddComponent<CircleCollider2D>().radius = big ? 1.5f : 1f;
                cannon.GetComponent<CircleCollider2D>().isTrigger = true;
                // Obj makes the "enemy" step as well, so the gun ends up at enemy/gun.
                var gun = Obj(cannon.transform, "enemy/gun", typeof(ParticleSystem));
                Shooter(cannon, gun.transform, big ? 3 : 2, big ? 9 : 7);
                Named.Add(Asset(cannon));
            }

            // A kinematic body with a trigger circle of radius 1 and a speed between 2 and 4.
            var moving = Monster("MovingMonster", typeof(EnemyMovingMonster), 1f, 10, 2, 4);
            moving.AddComponent<Rigidbody2D>().isKinematic = true;
            moving.AddComponent<CircleCollider2D>().radius = 1f;
            moving.GetComponent<CircleCollider2D>().isTrigger = true;
            Named.Add(Asset(moving));

            // Uses the same EnemyMovingMonster script, but with a 3 by 1 trigger box, radius 1.5,
            // reward 15 and a speed between 1.5 and 3.
            var rect = Monster("RectMonster", typeof(EnemyMovingMonster), 1.5f, 15, 1.5f, 3);
            rect.AddComponent<Rigidbody2D>().isKinematic = true;
            rect.AddComponent<BoxCollider2D>().size = new Vector2(3, 1);
            rect.GetComponent<BoxCollider2D>().isTrigger = true;
            Named.Add(Asset(rect));

            foreach (var big in new[] { false, true })
            {
                // The spiky prefabs use plain EnemyBase plus MonsterSpikes, whose animator is the
                // Animator added on the same object.
                var spiky = Monster(big ? "SpikyBig" : "Spiky", typeof(EnemyBase), big ? 1.5f : 1f, big ? 20 : 10, 2, 2);
                spiky.AddComponent<CircleCollider2D>().radius = big ? 1.5f : 1f;
                spiky.GetComponent<CircleCollider2D>().isTrigger = true;
                spiky.AddComponent<Animator>();
                var spikes = spiky.AddComponent<MonsterSpikes>();
                spikes.SpikesAnimator = spiky.GetComponent<Animator>();
                Named.Add(Asset(spiky));
            }
        }

        /// <summary>A wall piece of one block (three units high): solid from the corridor's edges outwards.</summary>
        static GameObject Wall(string name, float leftEdge, float rightEdge)
        {
            var wall = Obj(null, name);
            // Each side is a 6 by 3 box centred 3 units beyond its edge, so its inner face lies
            // exactly on the edge. For pattern1 (6, 15) the left box spans x 0 to 6 and the right
            // box 15 to 21, leaving 6 to 15 open, with both boxes running from y 0 to 3.
            foreach (var side in new[] { ("left", leftEdge - 3f), ("right", rightEdge + 3f) })
            {
                var edge = Obj(wall.transform, side.Item1, typeof(BoxCollider2D));
                // Both side boxes carry the "tube" tag.
                edge.tag = "tube";
                edge.transform.localPosition = new Vector3(side.Item2, 1.5f, 0);
                edge.GetComponent<BoxCollider2D>().size = new Vector2(6, 3);
            }
            return wall;
        }

        static void Pool(string pool, GameObject item)
        {
            // A pool's list is made on first use, and its items keep the order they were added in.
            if (!PoolItems.TryGetValue(pool, out var list)) PoolItems[pool] = list = new List<GameObject>();
            list.Add(Asset(item));
        }

        static void BuildPools()
        {
            // The pool names become the SpawnPool names in Scene.Pools.
            Pool("Coins", Obj(null, "coin1", typeof(Coin)));

            // Only these five patterns have solid sides, with open spans of 6 to 15, 6 to 12 or 9
            // to 15.
            var walls = new Dictionary<string, GameObject>
            {
                { "pattern1", Wall("pattern1", 6, 15) },
                { "pattern2", Wall("pattern2", 6, 12) },
                { "pattern5", Wall("pattern5", 9, 15) },
                { "pattern3", Wall("pattern3", 6, 12) },
                { "pattern6", Wall("pattern6", 9, 15) }
            };
            // Groups 1, 2, 3, 5 and 6 with numbers 1 to 14 give 70 empty "patternG-N" objects.
            // None of them clashes with the five keys above, so Walls gets 75 items.
            foreach (var group in new[] { "1", "2", "3", "5", "6" })
            {
                for (int i = 1; i <= 14; i++)
                {
                    string name = "pattern" + group + "-" + i;
                    if (!walls.ContainsKey(name)) walls[name] = Obj(null, name);
                }
            }
            foreach (var wall in walls.Values) Pool("Walls", wall);

            Pool("Tunnel", Obj(null, "tunnel"));
            // The jumper is a 2 by 0.5 box tagged "bottom", added to the Tunnel pool alongside the
            // tunnel and the laser.
            var jumper = Obj(null, "Jumper", typeof(Jumper), typeof(BoxCollider2D));
            jumper.tag = "bottom";
            jumper.GetComponent<BoxCollider2D>().size = new Vector2(2, 0.5f);
            Pool("Tunnel", jumper);
            var laser = Obj(null, "laser", typeof(Laser));
            var rays = Obj(laser.transform, "rays", typeof(MeshRenderer));
            rays.GetComponent<MeshRenderer>().extent = 0.5f;
            // _raysRenderer is private, so Field.Set reaches it by reflection; the rays renderer
            // has an extent of 0.5.
            Field.Set(laser.GetComponent<Laser>(), "_raysRenderer", rays.GetComponent<MeshRenderer>());
            Pool("Tunnel", laser);

            // The boss is the only item in Enemies.
            Pool("Enemies", Boss());

            // Bullets are kinematic trigger circles of radius 0.3 tagged "bullet".
            var bullet = Obj(null, "bullet", typeof(Projectile), typeof(Rigidbody2D), typeof(CircleCollider2D));
            bullet.tag = "bullet";
            bullet.GetComponent<Rigidbody2D>().isKinematic = true;
            bullet.GetComponent<CircleCollider2D>().radius = 0.3f;
            bullet.GetComponent<CircleCollider2D>().isTrigger = true;
            Pool("Projectiles", bullet);

            // The best-height marker is a UI object with its value text at Panel/bestDistValue.
            var best = Ui(null, "bestHeightMenu");
            Text(best.transform, "Panel/bestDistValue");
            Pool("Utils", best);

            foreach (var effect in new[] { "coin_collect", "boss01_death_expl", "boss01_laser_expl", "death_explosion", "obstacle_coins", "bullet_expl", "holoDeath" })
            {
                // Each effect is a bare particle system carrying its name.
                Pool("Effects", Obj(null, effect, typeof(ParticleSystem)));
            }
        }

        static GameObject Boss()
        {
            // A kinematic 9 by 2 box on the obstacles layer, marked as a boss on its EnemyCounter,
            // with its hurt clip set to 0.5 s and its death clip to 1.5 s.
            var boss = Obj(null, "Boss", typeof(Boss), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animation), typeof(EnemyCounter), typeof(MeshRenderer));
            boss.tag = "boss";
            boss.layer = ObstaclesLayer;
            boss.GetComponent<Rigidbody2D>().isKinematic = true;
            boss.GetComponent<BoxCollider2D>().size = new Vector2(9, 2);
            boss.GetComponent<MeshRenderer>().extent = 3;
            boss.GetComponent<EnemyCounter>().IsBoss = true;
            SetClip(boss, "boss01_hurt", 0.5f);
            SetClip(boss, "boss01_death", 1.5f);
            var b = boss.GetComponent<Boss>();
            b.CannonRotationDamping = 10;
            b.MaxHardnessLevel = 4;
            Obj(boss.transform, "mesh/mesh_a/l_cannon/l_cannon_a/cannon_fire_p");
            var leftGun = Obj(boss.transform, "mesh/mesh_a/l_cannon/l_cannon_a/l_gun", typeof(ParticleSystem));
            Obj(boss.transform, "mesh/mesh_a/r_cannon/r_cannon_a/cannon_fire_p");
            var rightGun = Obj(boss.transform, "mesh/mesh_a/r_cannon/r_cannon_a/r_gun", typeof(ParticleSystem));
            // Set after the paths exist, because Obj created the cannon objects as steps of the
            // gun paths.
            boss.transform.Find("mesh/mesh_a/l_cannon").localPosition = new Vector3(-2, 0, 0);
            boss.transform.Find("mesh/mesh_a/r_cannon").localPosition = new Vector3(2, 0, 0);
            Obj(boss.transform, "laser_mesh");
            Particles(boss.transform, "mesh/boss_smoke_01");
            Particles(boss.transform, "mesh/boss_smoke_02");
            var lives = Ui(boss.transform, "lives");
            // Eight life slots, each with an on and an off image, under "lives", which Boss gets
            // as LivesRoot.
            for (int i = 1; i <= 8; i++)
            {
                Ui(lives.transform, "life" + i + "/life_on", typeof(Image));
                Ui(lives.transform, "life" + i + "/life_off", typeof(Image));
            }
            b.LivesRoot = lives.transform;
            // Each gun gets its own Shooter, so the boss carries two with the same balance: easy
            // fires 3 bullets at force 8, hard 5 at force 12.
            Shooter(boss, leftGun.transform, 3, 8);
            Shooter(boss, rightGun.transform, 3, 8);
            return boss;
        }

        /// <summary>
        /// Tutorial enemies are trigger circles of radius 0.8 tagged "enemy"; checkAvoid is true
        /// for the avoid pack and false for the dash target.
        /// </summary>
        static TutorialEnemy TutorialEnemy(Transform parent, string name, bool checkAvoid)
        {
            var go = Obj(parent, name, typeof(TutorialEnemy), typeof(CircleCollider2D), typeof(MeshRenderer));
            go.tag = "enemy";
            go.GetComponent<CircleCollider2D>().radius = 0.8f;
            go.GetComponent<CircleCollider2D>().isTrigger = true;
            var enemy = go.GetComponent<TutorialEnemy>();
            enemy.checkAvoid = checkAvoid;
            return enemy;
        }

        static void BuildTutorial()
        {
            TutorialAnimation = Asset(Ui(null, "tutorialAnimation3", typeof(Animator)));

            StartCoins = Obj(null, "StartCoins");
            for (int i = 0; i < 8; i++)
            {
                // Eight coins zig-zag upward. Even ones sit at x 9 and odd ones at x 12, rising
                // 2.5 per coin from y 4, so coin7 sits at (12, 21.5).
                Obj(StartCoins.transform, "coin" + i).transform.localPosition = new Vector3(i % 2 == 0 ? 9f : 12f, 4 + 2.5f * i, 0);
            }
            Asset(StartCoins);

            AvoidablePack = Obj(null, "AvoidablePack", typeof(TutorialAvoidablePack));
            var pack = AvoidablePack.GetComponent<TutorialAvoidablePack>();
            pack.Enemies = new[]
            {
                TutorialEnemy(AvoidablePack.transform, "trap1", true),
                TutorialEnemy(AvoidablePack.transform, "trap2", true),
                TutorialEnemy(AvoidablePack.transform, "trap3", true)
            };
            // The traps alternate sides while rising: (13.5, 0), (7.5, 8), (13.5, 16).
            pack.Enemies[0].transform.localPosition = new Vector3(13.5f, 0, 0);
            pack.Enemies[1].transform.localPosition = new Vector3(7.5f, 8, 0);
            pack.Enemies[2].transform.localPosition = new Vector3(13.5f, 16, 0);
            // The pack's path renderer is a child of the pack.
            pack.Path = Obj(AvoidablePack.transform, "path", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            Asset(AvoidablePack);

            // Built without a parent, with checkAvoid false.
            DashEnemy = Asset(TutorialEnemy(null, "DashEnemy", false).gameObject);

            // Scene.Menus hands this effect to the skin menu.
            ChangeSkinEffect = Asset(Obj(null, "changeSkinEffect", typeof(ParticleSystem)));
        }
    }
}
