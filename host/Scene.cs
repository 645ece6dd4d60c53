/*
 * Builds the whole playable scene. The shared prefabs come first, then each root tree, then Reset
 * hooks over every tree, then deactivation of the objects listed as starting inactive. Wire then
 * fills the fields that point across trees, and ResumeLifecycle in the finally runs whether or not
 * a step throws. Menus must be built before Hud, which finds MenuManager/GameMenu by path, and
 * Wire must come last because it looks objects up by path across all roots. Public fields are set
 * directly, while private serialized fields go through Field.Set; the sprites and materials are
 * blank, carrying only the names the code gives them.
 */
using System.Collections.Generic;
using GameFramework;
using I2.Loc;
using PathologicalGames;
using Roulette;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// The main scene as its author built it in the editor: every object that the code finds by
    /// name or path, with the components the code gets from it. Children are built first, then the
    /// components' Reset runs, then the serialized fields that Reset leaves are set, and then the
    /// roots are activated so that Awake runs.
    /// </summary>
    public static class Scene
    {
        public static void Build()
        {
            // Everything up to Wire runs with the lifecycle suspended.
            Engine.SuspendLifecycle();
            try
            {
                // Prefabs come first because Pools, Tutorial, Debugging and the skin menu read
                // their lists and fields.
                Prefabs.EnsureBuilt();
                // StartInactive is static and also filled by Build.Menu, so it is emptied first;
                // otherwise a rebuild would switch off objects of the earlier world.
                StartInactive.Clear();
                // Build order is the initializer's order. Menus precedes Hud, which adds to
                // MenuManager/GameMenu; Hud returns BoostHelpers, its own new root.
                var roots = new List<GameObject>
                {
                    Protagonist(), Platform(), Lights(), Cameras(), Background(), Playground(), Pools(),
                    Menus(), Popups(), Hud(), GameManagerRoot(), Tutorial(), Skins(), Characters(), Debugging(),
                    new GameObject("EventSystem", typeof(EventSystem))
                };
                foreach (var root in roots) ResetAll(root);
                // Menus and popups are switched off only after their Reset hooks have run.
                foreach (var go in StartInactive) go.SetActive(false);
                // Last, since it finds objects by path across every root.
                Wire();
            }
            finally
            {
                Engine.ResumeLifecycle();
            }
        }

        /// <summary>
        /// The path must resolve; FindPath returns null otherwise, and the GetComponent call
        /// throws.
        /// </summary>
        static T Comp<T>(string path) where T : Component { return GameHost.FindPath(path).GetComponent<T>(); }

        // ------------------------------------------------------------------ world

        static GameObject Protagonist()
        {
            // The player is a kinematic, gravity-free body with a 0.6 circle, tagged "Player" on
            // the player layer, starting at (10.5, 8.5).
            var hero = Obj(null, "protagonist", typeof(PlayerController), typeof(Rigidbody2D), typeof(CircleCollider2D));
            hero.tag = "Player";
            hero.layer = Prefabs.PlayerLayer;
            hero.transform.position = new Vector3(10.5f, 8.5f, 0);
            var body = hero.GetComponent<Rigidbody2D>();
            body.isKinematic = true;
            body.gravityScale = 0;
            hero.GetComponent<CircleCollider2D>().radius = 0.6f;
            foreach (var name in new[] { "trail", "trail_charged", "healthPowerup", "dashwavePowerup", "dashwaveCharge", "no_nitro" })
            {
                // One-shot effect systems directly under the hero; only the shield particles below
                // loop.
                Particles(hero.transform, name);
            }
            Obj(hero.transform, "shield", typeof(Shield), typeof(Animator));
            Particles(hero.transform, "shield/shield_particles", true);
            // Wire looks up "hero" + (s + 1) for each of the SkinsManager.SKINS_COUNT skins, so
            // these models must cover that count; both start inactive.
            foreach (var model in new[] { "hero1", "hero2" })
            {
                var m = Inactive(Obj(hero.transform, model, typeof(Animation)));
                Particles(m.transform, "root/exhaust_right");
                Particles(m.transform, "root/exhaust_left");
                Particles(m.transform, "root/laserDeath_part");
                Particles(m.transform, "root/char_rotator/spine_head/laser_smoke");
                // These four renderers are what Wire gives every variation of this hero's skin.
                foreach (var part in new[] { "body", "parts", "glow", "skin" })
                {
                    Obj(m.transform, "root/" + part, typeof(MeshRenderer));
                }
            }
            return hero;
        }

        static GameObject Platform()
        {
            var platform = Obj(null, "showoffPlatform", typeof(Animation), typeof(BoxCollider2D));
            platform.tag = "platform";
            // The platform sits 1.1 below the hero's start, at the same x of 10.5, with a 4 by 1
            // box tagged "platform".
            platform.transform.position = new Vector3(10.5f, 7.4f, 0);
            platform.GetComponent<BoxCollider2D>().size = new Vector2(4, 1);
            // Its "default" clip is registered as 3 seconds long.
            SetClip(platform, "default", 3f);
            return platform;
        }

        static GameObject Lights()
        {
            var lights = Obj(null, "Lights");
            foreach (var name in new[] { "mm_fillLight", "mm_rimLight", "barrel_light" })
            {
                Obj(lights.transform, name, typeof(Light));
            }
            // barrel_light starts at zero intensity, while the other two lights keep their
            // defaults.
            lights.transform.Find("barrel_light").GetComponent<Light>().intensity = 0;
            return lights;
        }

        static GameObject Cameras()
        {
            var cameras = Obj(null, "Cameras");
            var main = Obj(cameras.transform, "Main Camera", typeof(Camera), typeof(MainCamera), typeof(Animation));
            main.tag = "MainCamera";
            // Tagged MainCamera, placed at (10.5, 10.27, -16) and tilted 5.3 degrees about X; Wire
            // also hands its Animation to CharactersAnimations.
            main.transform.position = new Vector3(10.5f, 10.27f, -16);
            main.transform.rotation = Quaternion.Euler(5.3f, 0, 0);
            // The UI camera sits at the origin, 10 units back.
            Obj(cameras.transform, "UI Camera", typeof(Camera)).transform.position = new Vector3(0, 0, -10);
            return cameras;
        }

        static GameObject Background()
        {
            var background = Obj(null, "Background", typeof(Background));
            var b = background.GetComponent<Background>();
            // Background gets its three layers as direct references.
            b.Background1 = Obj(background.transform, "Background1");
            b.Background2 = Obj(background.transform, "Background2");
            b.Background3 = Obj(background.transform, "Background3");
            return background;
        }

        static GameObject Playground()
        {
            // Playground and the level generator share one object, with Walls, Monsters and
            // Entities as children.
            var playground = Obj(null, "Playground", typeof(Playground), typeof(DynamicLevelGenerator));
            Obj(playground.transform, "Walls");
            Obj(playground.transform, "Monsters");
            Obj(playground.transform, "Entities");
            return playground;
        }

        static GameObject Pools()
        {
            var pools = Obj(null, "Pools");
            foreach (var pair in Prefabs.PoolItems)
            {
                // One SpawnPool per Prefabs list, named after its key: Coins, Walls, Tunnel,
                // Enemies, Projectiles, Utils and Effects.
                var pool = Obj(pools.transform, pair.Key, typeof(SpawnPool)).GetComponent<SpawnPool>();
                pool.poolName = pair.Key;
                pool.prefabs.AddRange(pair.Value);
                // The boss is made when the pool starts, so Boss.Instance exists before the first boss stage.
                if (pair.Key == "Enemies") pool.preloadAmount = 1;
            }
            return pools;
        }

        // ------------------------------------------------------------------ menus

        static GameObject Menus()
        {
            // MenuManager is the UI root; each Menu call adds the menu type with an Animator and a
            // CanvasGroup and lists the menu as starting inactive.
            var manager = Ui(null, "MenuManager", typeof(MenuManager));
            var t = manager.transform;

            var main = Menu(t, "MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
            string[] bottom = { "btnMissions:ClickOnMissions", "btnUpgrades:ClickOnUpgrades", "btnSkin:ClickOnSkin", "btnShop:ClickOnShop", "btnSettings:ClickOnSettings" };
            for (int i = 0; i < bottom.Length; i++)
            {
                string[] b = bottom[i].Split(':');
                // Five buttons 216 wide, side by side from x 0 along the bottom edge and 180 high:
                // btnMissions covers 0 to 216 and btnSettings 864 to 1080.
                Place(Button(main.transform, "Panel/" + b[0], main, b[1]), 216 * i, 0, 216, 180);
            }
            // The left column stacks 160-high buttons downward from y 1760, while btnRoulette sits
            // at the top right, from x 880.
            Place(Button(main.transform, "Panel/btnGameCenter", main, "ClickOnGameCenter"), 0, 1760, 200, 160);
            Place(Button(main.transform, "Panel/btnAchievements", main, "ClickOnAchievements"), 0, 1600, 200, 160);
            Place(Button(main.transform, "Panel/btnMoreGames", main, "ClickOnMoreGames"), 0, 1440, 200, 160);
            Place(Button(main.transform, "Panel/btnRoulette", main, "ClickOnRoulette"), 880, 1760, 200, 160);
            foreach (var sign in new[] { "btnMissions/newSign", "btnUpgrades/newSign", "btnSkin/newSign", "btnRoulette/explSign" })
            {
                // New-item signs start hidden; Wire gives MainMenu references to them.
                Inactive(Ui(main.transform, "Panel/" + sign, typeof(Image)));
            }

            var missions = Menu(t, "MissionMenu", typeof(MissionMenu)).transform;
            Ui(missions, "Panel", typeof(Animator));
            var scroll = Ui(missions, "Panel/cards_scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            scroll.viewport = (RectTransform)Ui(missions, "Panel/cards_scroll/Viewport").transform;
            // The grid is the scroll's content, with a 900 by 4600 rect and 300 by 200 cells; its
            // "_grid" name keeps the card texts out of Show.
            var grid = Ui(missions, "Panel/cards_scroll/Viewport/cards_grid", typeof(GridLayoutGroup));
            scroll.content = (RectTransform)grid.transform;
            ((RectTransform)grid.transform).rect = new Rect(0, 0, 900, 4600);
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(300, 200);
            Text(missions, "Panel/missionDisclamerText");
            ProgressBar(missions, "Panel/progressBar");
            Text(missions, "Panel/prizeCoins");
            Text(missions, "Panel/prizeBattery");
            Particles(missions, "Panel/particle_coins");

            var upgrades = Menu(t, "UpgradesMenu", typeof(UpgradesMenu));
            var u = upgrades.GetComponent<UpgradesMenu>();
            // Each tab pairs a path with its UpgradesMenu method: health calls ShowHealth,
            // rocketjump ShowEnergy, cannon ShowRocket and magnet ShowMagnet.
            string[] tabs = { "container1/health:ShowHealth", "container2/rocketjump:ShowEnergy", "container3/cannon:ShowRocket", "container4/magnet:ShowMagnet" };
            foreach (var tab in tabs)
            {
                string[] p = tab.Split(':');
                Button(upgrades.transform, "Panel/tabs_group_on/" + p[0], u, p[1]);
                Inactive(Ui(upgrades.transform, "Panel/tabs_group_on/" + p[0] + "/newSign", typeof(Image)));
            }
            Text(upgrades.transform, "Panel/upgrDisclamerText");
            // All three buy-state buttons call ClickOnBuyButton, each with its own label text.
            foreach (var b in new[] { "btnUpgradeBuy", "btnLocked", "btnUpgradeBuyLocked" })
            {
                Button(upgrades.transform, "Panel/" + b, u, "ClickOnBuyButton");
                Text(upgrades.transform, "Panel/" + b + "/Text");
            }
            // Five slots named 1 to 5, each with icon, lock and unlockable images and looping
            // unlock particles.
            for (int i = 1; i <= 5; i++)
            {
                string slot = "Panel/upgrIcons_group/" + i + "/";
                Ui(upgrades.transform, slot + "upgrade_icon", typeof(Image));
                Ui(upgrades.transform, slot + "locked_upgrade", typeof(Image));
                Ui(upgrades.transform, slot + "unlockable", typeof(Image));
                Particles(upgrades.transform, slot + "unlockable/unlock_particles", true);
            }

            var scores = Menu(t, "GameEnd", typeof(GameScores)).transform;
            Text(scores, "GameEnd/top_part/missionDisclamerText");
            ProgressBar(scores, "GameEnd/top_part/progressBar");
            // The end-of-run buttons call MenuManager methods, not GameScores ones.
            Button(scores, "GameEnd/bottom_part/btnBack2Missions", manager.GetComponent<MenuManager>(), "RestartAndGoToMissions");
            Button(scores, "GameEnd/bottom_part/btnBack2Menu", manager.GetComponent<MenuManager>(), "RestartAndGoToMainMenu");
            Button(scores, "GameEnd/bottom_part/btnBack2Upgrades", manager.GetComponent<MenuManager>(), "RestartAndGoToUpgrades");
            Button(scores, "GameEnd/bottom_part/btnTryAgain", manager.GetComponent<MenuManager>(), "RestartAndGoToGame");
            ProgressBar(scores, "GameEnd/middle_part/progressBar");
            Text(scores, "GameEnd/middle_part/lvlText", "1");
            // Meters gets its two texts, the two coin-flight start points (each hidden, with a
            // Waypoint child) and the shared destination.
            var lower = Ui(scores, "GameEnd/lower_part", typeof(Meters)).GetComponent<Meters>();
            lower.TextDistance = Text(lower.transform, "distanceText", "0");
            lower.TextCoins = Text(lower.transform, "coinsText", "0");
            lower.FlyCoinsStart = Inactive(Ui(lower.transform, "coinFly", typeof(Image))).transform;
            Ui(lower.transform, "coinFly/Waypoint");
            lower.FlyCoinsStartForDistance = Inactive(Ui(lower.transform, "distanceCoinFly", typeof(Image))).transform;
            Ui(lower.transform, "distanceCoinFly/Waypoint");
            lower.FlyCoinsDestinationPoint = Ui(lower.transform, "coinTarget").transform;
            var video = Button(lower.transform, "btnCoinsx2", scores.GetComponent<GameScores>(), "VideoClicked");
            Ui(video.transform, "coinsx2Icon", typeof(Image));
            Particles(video.transform, "effect");
            // _disabledVideoSprite is private, so it is set by reflection.
            Field.Set(scores.GetComponent<GameScores>(), "_disabledVideoSprite", Sprite("video_disabled"));

            Menu(t, "GameMenu", typeof(GameMenu));

            // The currency bar is a plain Menu with Currency added; its shop button takes taps at
            // (880, 1600), 200 by 150.
            var currency = Menu(t, "CurrencyMenu", typeof(GameFramework.Menu));
            currency.AddComponent<Currency>();
            Text(currency.transform, "CoinsText");
            Text(currency.transform, "BatteryText");
            Place(Button(currency.transform, "btnShop", currency.GetComponent<Currency>(), "ClickedOnShop"), 880, 1600, 200, 150);
            var experience = Ui(currency.transform, "Experience", typeof(ExperienceMenu)).GetComponent<ExperienceMenu>();
            // ExperienceBar and LevelText are reached by reflection.
            Field.Set(experience, "ExperienceBar", Ui(experience.transform, "bar", typeof(Image)).GetComponent<Image>());
            Field.Set(experience, "LevelText", Text(experience.transform, "levelText"));

            var revive = Menu(t, "ReviveMenu", typeof(ReviveMenu));
            var r = revive.GetComponent<ReviveMenu>();
            Text(revive.transform, "Panel/textTimer");
            // The buy button is the default selection; video and close are only wired.
            r.DefaultSelection = Button(revive.transform, "Panel/buttons/btnBuyRevive", r, "ClickOnRevive");
            Text(revive.transform, "Panel/buttons/btnBuyRevive/Text");
            Button(revive.transform, "Panel/buttons/btnVideo", r, "ClickOnVideo");
            Button(revive.transform, "Panel/buttons/btnClose", r, "ClickOnClose");

            var reviveTutorial = Menu(t, "ReviveMenuTutorial", typeof(ReviveTutorialMenu));
            reviveTutorial.GetComponent<ReviveTutorialMenu>().DefaultSelection =
                Button(reviveTutorial.transform, "Panel/btnRevive", reviveTutorial.GetComponent<ReviveTutorialMenu>(), "ClickOnRevive");

            var credits = Menu(t, "CreditsMenu", typeof(CreditsMenu));
            var creditsScroll = Ui(credits.transform, "Panel/scrollText", typeof(ScrollRect)).GetComponent<ScrollRect>();
            // The credits text itself is the scroll content.
            creditsScroll.content = (RectTransform)Text(credits.transform, "Panel/scrollText/ViewPort/creditsText").transform;

            var settings = Menu(t, "SettingsMenu", typeof(SettingsMenu));
            var s = settings.GetComponent<SettingsMenu>();
            // The on and off toggles of one setting call the same method.
            Button(settings.transform, "Panel/toggleSound_on", s, "SoundSetting");
            Button(settings.transform, "Panel/toggleSound_off", s, "SoundSetting");
            Button(settings.transform, "Panel/toggleMusic_on", s, "MusicSetting");
            Button(settings.transform, "Panel/toggleMusic_off", s, "MusicSetting");
            // The buttons the menu reaches later are stored in its fields; the Facebook,
            // play-services and Game Center buttons are only wired.
            Field.Set(s, "LanguageButton", Button(settings.transform, "Panel/btnLanguage", s, "LanguageClicked"));
            Field.Set(s, "HelpButton", Button(settings.transform, "Panel/btnHelp", s, "HelpClicked"));
            Field.Set(s, "CreditsButton", Button(settings.transform, "Panel/btnCredits", s, "CreditsClicked"));
            Field.Set(s, "RestoreButton", Button(settings.transform, "Panel/btnRestore", s, "RestoreClicked"));
            Field.Set(s, "MoreGamesButton", Button(settings.transform, "Panel/btnMoreGames", s, "MoreGamesClicked"));
            Button(settings.transform, "Panel/btnFacebook", s, "FacebookClicked");
            Button(settings.transform, "Panel/btnGpsConnect", s, "GpsConnectClicked");
            Button(settings.transform, "Panel/btnGpsDisconnect", s, "GpsDisconnectClicked");
            Button(settings.transform, "Panel/btnGpsAchievements", s, "GpsAchievementsClicked");
            Button(settings.transform, "Panel/btnGpsLeaderboards", s, "GpsLeaderboardClicked");
            Button(settings.transform, "Panel/btnGameCenter", s, "GameCenterClicked");

            // The pause menu repeats the settings toggle pattern and selects the resume button by
            // default.
            var pause = Menu(t, "GamePauseMenu", typeof(gmPauseMenu));
            var pm = pause.GetComponent<gmPauseMenu>();
            Text(pause.transform, "Panel/missionDisclamerText");
            ProgressBar(pause.transform, "Panel/progressBar");
            Button(pause.transform, "Panel/toggleSound_on", pm, "SoundSetting");
            Button(pause.transform, "Panel/toggleSound_off", pm, "SoundSetting");
            Button(pause.transform, "Panel/toggleMusic_on", pm, "MusicSetting");
            Button(pause.transform, "Panel/toggleMusic_off", pm, "MusicSetting");
            pm.DefaultSelection = Button(pause.transform, "Panel/btnResume", pm, "ClickOnResume");

            var shop = Menu(t, "ShopMenu", typeof(MarketManager));
            var market = shop.GetComponent<MarketManager>();
            // Six shop cards: five product items and batteries, each bought through its own
            // MarketManager method and labelled "Buy".
            string[] cards = { "item1:Purchase2XCoins", "item2:PurchasePack1", "item3:PurchasePack2", "item4:PurchasePack3", "item5:PurchasePack4", "itemBatteries:PurchaseBattery" };
            foreach (var card in cards)
            {
                string[] p = card.Split(':');
                Ui(shop.transform, "Panel/" + p[0], typeof(Animator));
                Text(shop.transform, "Panel/" + p[0] + "/packDisclaimer");
                Button(shop.transform, "Panel/" + p[0] + "/btnBuy", market, p[1]);
                Text(shop.transform, "Panel/" + p[0] + "/btnBuy/Text", "Buy");
            }
            // Only item1 has a sold-out marker, and it starts hidden.
            Inactive(Ui(shop.transform, "Panel/item1/soldOut"));
            market.DefaultSelection = shop.transform.Find("Panel/item1/btnBuy").gameObject;
            market.DefaultSelection2 = shop.transform.Find("Panel/item2/btnBuy").gameObject;
            Button(shop.transform, "Panel/btnRestore", market, "PurchaseRestore");
            Button(shop.transform, "Panel/btnClose", market, "ClosePressed");

            var language = Menu(t, "LanguageMenu", typeof(LanguageMenu));
            var lm = language.GetComponent<LanguageMenu>();
            string[] languages = { "uk:englishLanguage", "ru:russianLanguage", "fr:frenchLanguage", "it:italianLanguage", "ge:germanLanguage",
                "es:spanishLanguage", "pt:portugueseLanguage", "ja:japaneseLanguage", "ko:koreanLanguage", "ch:chineseLanguage" };
            foreach (var l in languages)
            {
                string[] p = l.Split(':');
                // Ten cards inside a "_grid", so Show skips their labels; each card calls its own
                // LanguageMenu method.
                var card = Button(language.transform, "Panel/language_scroll/Viewport/languageItems_grid/card_languageItem_" + p[0], lm, p[1]);
                card.AddComponent<Animator>();
            }
            // Ui on an existing path only adds the component, so the scroll object made as a step
            // of the card paths gets its ScrollRect here.
            Ui(language.transform, "Panel/language_scroll", typeof(ScrollRect));
            lm.DefaultSelection = language.transform.Find("Panel/language_scroll/Viewport/languageItems_grid/card_languageItem_uk").gameObject;

            var help = Menu(t, "HelpMenu", typeof(HelpMenu));
            var helpScroll = Ui(help.transform, "Panel/scrollText", typeof(ScrollRect)).GetComponent<ScrollRect>();
            // The help content object is the scroll content.
            helpScroll.content = (RectTransform)Ui(help.transform, "Panel/scrollText/ViewPort/helpContent").transform;

            var popup = Menu(t, "BoostPopup", typeof(BoostersPopupMenu));
            var bp = popup.GetComponent<BoostersPopupMenu>();
            Text(popup.transform, "Panel/windowHeaderText");
            Text(popup.transform, "Panel/boostPopupText");
            Ui(popup.transform, "Panel/icon", typeof(Image));
            bp.DefaultSelection = Button(popup.transform, "Panel/buttons/btnUpgradeBuy", bp, "OnBuyPress");
            Text(popup.transform, "Panel/buttons/btnUpgradeBuy/upgradeCost");
            // The video button is kept in VideoButton, with its icon and a cost text of "1".
            bp.VideoButton = Button(popup.transform, "Panel/buttons/btnVideo", bp, "OnVideoPress");
            Ui(popup.transform, "Panel/buttons/btnVideo/videoIcon", typeof(Image));
            Text(popup.transform, "Panel/buttons/btnVideo/reviveCost", "1");
            Button(popup.transform, "Panel/btnClose", bp, "OnClosePress");
            // The four booster icons are blank sprites named after each booster.
            bp.rapidReloadIcon = Sprite("booster_rocket");
            bp.strongShieldIcon = Sprite("booster_shield");
            bp.regenerationIcon = Sprite("booster_regen");
            bp.deadlyDashIcon = Sprite("booster_dash");
            Field.Set(bp, "_disabledVideoSprite", Sprite("video_disabled"));

            var boosters = Menu(t, "BoostMenu", typeof(BoostersMenu));
            var bm = boosters.GetComponent<BoostersMenu>();
            Text(boosters.transform, "Text").gameObject.AddComponent<Localize>();
            string[] boosterButtons = { "rocketReload:OnRapidReloadButtonPress", "longShield:OnStrongShieldPress", "regen:OnRegenerationPress", "furtherDash:OnDeadlyDashPress" };
            foreach (var b in boosterButtons)
            {
                string[] p = b.Split(':');
                // Four booster buttons, each with its own Animator, wave particles, a "plus"
                // marker and a hidden lock.
                var button = Button(boosters.transform, "Panel/" + p[0], bm, p[1]);
                button.AddComponent<Animator>();
                Particles(button.transform, "boostWaveParticle");
                Ui(button.transform, "plus");
                Inactive(Ui(button.transform, "lock"));
            }

            var batteries = Menu(t, "BuyBatteriesPopup", typeof(BuyBatteriesMenu));
            var bb = batteries.GetComponent<BuyBatteriesMenu>();
            bb.DefaultSelection = Button(batteries.transform, "Panel/btnBuy", bb, "ClickOnBuy");
            Button(batteries.transform, "Panel/btnClose", bb, "ClickOnClose");

            var roulette = Menu(t, "RouletteMenu", typeof(RouletteMenu));
            var rm = roulette.GetComponent<RouletteMenu>();
            var wheel = Ui(roulette.transform, "Panel/rouletteGroup/roulette", typeof(Roulette.Roulette)).GetComponent<Roulette.Roulette>();
            // One slot object per Roulette.SlotCount, each with coins and battery texts and a Slot
            // component.
            for (int i = 0; i < Roulette.Roulette.SlotCount; i++)
            {
                var slot = Ui(wheel.transform, "slot" + i);
                Text(slot.transform, "coinsText");
                Text(slot.transform, "batteryText");
                slot.AddComponent<Slot>();
            }
            // Particles takes the GameObject, while the other three take the ParticleSystem
            // itself.
            wheel.Particles = Particles(wheel.transform, "particles").gameObject;
            wheel.coins = Particles(wheel.transform, "coins");
            wheel.batteries = Particles(wheel.transform, "batteries");
            wheel.super = Particles(wheel.transform, "super");
            wheel.MainText = Text(roulette.transform, "Panel/mainText");
            var rouletteVideo = Button(roulette.transform, "Panel/btnVideo", rm, "VideoClicked");
            Text(rouletteVideo.transform, "reviveCost", "1");
            Field.Set(rm, "_videoButton", rouletteVideo);
            Field.Set(rm, "_disabledVideoSprite", Sprite("video_disabled"));
            // The video button is also the default selection.
            rm.DefaultSelection = rouletteVideo;
            Button(roulette.transform, "Panel/btnClose", rm, "ClickedOnClose");

            var gift = Menu(t, "GiftPopup", typeof(GiftMenu));
            var gm = gift.GetComponent<GiftMenu>();
            // GiftMenu's fields are private, so each is set by reflection.
            Field.Set(gm, "_description", Text(gift.transform, "Panel/description"));
            Field.Set(gm, "_buttonContinue", Button(gift.transform, "Panel/btnContinue", gm, "ContinueClicked"));
            var giftVideo = Button(gift.transform, "Panel/btnVideo", gm, "VideoClicked");
            Ui(giftVideo.transform, "coinsx2Icon", typeof(Image));
            Field.Set(gm, "_buttonVideo", giftVideo);
            Field.Set(gm, "_disabledVideoSprite", Sprite("video_disabled"));
            Field.Set(gm, "_particlesCoins", Particles(gift.transform, "Panel/particlesCoins"));
            Field.Set(gm, "_particlesBatteries", Particles(gift.transform, "Panel/particlesBatteries"));

            var rate = Menu(t, "RatePopup", typeof(RateMenu));
            var ra = rate.GetComponent<RateMenu>();
            Field.Set(ra, "DefaultSelection", Button(rate.transform, "Panel/btnRate", ra, "RateClicked"));
            Button(rate.transform, "Panel/btnClose", ra, "CloseClicked");

            var custom = Menu(t, "CustomMenu", typeof(SkinMenu));
            var sm = custom.GetComponent<SkinMenu>();
            for (int i = 0; i < SkinsManager.VARIATIONS_COUNT; i++)
            {
                // One item per variation, and the button passes its index as the string argument:
                // item2 calls VariationClicked with "2".
                var item = Button(custom.transform, "Panel/Items/item" + i, sm, "VariationClicked", i.ToString());
                Inactive(Ui(item.transform, "light"));
                Ui(item.transform, "custIcon", typeof(Image));
                Inactive(Ui(item.transform, "newSign", typeof(Image)));
                Inactive(Particles(item.transform, "boostWaveParticle").gameObject);
            }
            // Select, buy and lock all call SelectClicked.
            Button(custom.transform, "Panel/Button/btnSelect", sm, "SelectClicked");
            Button(custom.transform, "Panel/Button/btnBuy", sm, "SelectClicked");
            Text(custom.transform, "Panel/Button/btnBuy/Text");
            Button(custom.transform, "Panel/Button/btnLock", sm, "SelectClicked");
            Text(custom.transform, "Panel/Button/btnLock/Text");
            Field.Set(sm, "_skinName", Text(custom.transform, "Panel/NamePanel/nameText"));
            var next = Button(custom.transform, "Panel/btnNextHero", sm, "NextHeroClicked");
            Field.Set(sm, "_nextHeroButton", next);
            Field.Set(sm, "_prevHeroButton", Button(custom.transform, "Panel/btnPrevHero", sm, "PrevHeroClicked"));
            // This hidden sign sits on the next-hero button.
            sm.NewSignOnOtherSkins = Inactive(Ui(next.transform, "newSign", typeof(Image)));
            // The change-skin effect is the prefab built in Prefabs.
            Field.Set(sm, "_changeSkinEffects", Prefabs.ChangeSkinEffect);
            Button(custom.transform, "Panel/btnClose", sm, "CloseClicked");

            var pgs = Menu(t, "PGSPopup", typeof(PGSMenu));
            var pg = pgs.GetComponent<PGSMenu>();
            Field.Set(pg, "DefaultSelection", Button(pgs.transform, "Panel/btnAchievements", pg, "AchievementsClicked"));
            Button(pgs.transform, "Panel/btnLeaderboards", pg, "LeaderboardsClicked");
            Button(pgs.transform, "Panel/btnClose", pg, "CloseClicked");

            foreach (var hint in new[] { "TextTutorial", "TextTutorial2" })
            {
                Ui(t, hint + "/background");
                Text(t, hint + "/Text");
                // Ui created each hint's root as a path step, so the root is switched off only
                // after both children exist.
                Inactive(t.Find(hint).gameObject);
            }
            Inactive(Ui(t, "SwipeUpToDashTutorialAnimation", typeof(CanvasGroup)));
            Inactive(Ui(t, "JumpTutorialAnimation", typeof(CanvasGroup)));
            // blackCanvas is the fade that Show reports; like the tutorial animations, the
            // countdown and the no-energy text, it starts hidden.
            Inactive(Ui(t, "blackCanvas", typeof(CanvasGroup)));
            Ui(t, "CountDownCanvas/FadePanel", typeof(Image));
            Text(t, "CountDownCanvas/Text");
            Inactive(t.Find("CountDownCanvas").gameObject);
            Inactive(Ui(t, "NoEnergyText", typeof(CanvasGroup), typeof(TextMeshProUGUI)));
            return manager;
        }

        static GameObject Hud()
        {
            // Hud adds to the GameMenu that Menus built, whose tree is already in the roots list.
            var hud = GameHost.FindPath("MenuManager/GameMenu");
            var t = hud.transform;
            var currency = Ui(t, "HUD", typeof(GameCurrency));
            Text(currency.transform, "CoinsText");
            Text(currency.transform, "DistText");
            // The pause button takes taps at (900, 1760), 180 by 160.
            Place(Button(t, "btnPause", hud.GetComponent<GameMenu>(), "ClickedOnPause"), 900, 1760, 180, 160);
            var lives = Ui(t, "lives", typeof(LifeIndicator)).GetComponent<LifeIndicator>();
            var energy = Ui(t, "energy", typeof(EnergyIndicator), typeof(Image)).GetComponent<EnergyIndicator>();
            // Six life slots and six energy slots. The indicators get the slots themselves, the
            // parents of the on-images, and Show counts lit slots through those same on-images.
            for (int i = 1; i <= 6; i++)
            {
                lives.Slots.Add(Ui(lives.transform, "slot" + i + "/life_on", typeof(Image)).transform.parent);
                var slot = Ui(energy.transform, "slot" + i + "/energy_on", typeof(Image)).transform.parent;
                Ui(slot, "energy_flash", typeof(Animator));
                energy.Slots.Add(slot);
            }

            var helpers = Ui(null, "BoostHelpers", typeof(BoostHelpers));
            // Group and three helpers start hidden, while rocketHelper is created through its
            // progress path and left active.
            Inactive(Ui(helpers.transform, "Group"));
            foreach (var helper in new[] { "regenHelper", "shieldHelper", "dashHelper" })
            {
                Inactive(Ui(helpers.transform, "Group/" + helper));
            }
            Ui(helpers.transform, "Group/regenHelper/regenHelperProgress", typeof(Image));
            Ui(helpers.transform, "Group/rocketHelper/rocketHelperProgress", typeof(Image));

            var blaze = Ui(helpers.transform, "LazerBlaze", typeof(LazerBlaze)).GetComponent<LazerBlaze>();
            // The blaze image is tinted to RGB (1, 0.2, 0.1).
            Ui(blaze.transform, "blaze", typeof(Image)).GetComponent<Image>().color = new Color(1, 0.2f, 0.1f, 1);
            // The distance range is private, so its bounds of 3 and 12 are set by reflection.
            Field.Set(blaze, "_maxDistance", 12f);
            Field.Set(blaze, "_minDistance", 3f);
            blaze.FadeSpeed = 2f;
            return helpers;
        }

        static GameObject Popups()
        {
            var popups = Ui(null, "PopupsManager", typeof(PopupsManager));
            var t = popups.transform;
            foreach (var menu in new[] { "speechBubble", "checkboxPopup", "textPopup" })
            {
                // These three popups are Menu objects listed as starting inactive, while
                // stagePopup and comboPopup are plain objects switched off at once.
                StartInactive.Add(Ui(t, menu, typeof(GameFramework.Menu), typeof(Animator), typeof(CanvasGroup)));
            }
            Text(t, "speechBubble/Panel/textSpeechBubble");
            Text(t, "checkboxPopup/Panel/GameObject/textSpeechCheckPopup");
            // checkbox_on sits under checkbox_off.
            Ui(t, "checkboxPopup/Panel/GameObject/checkbox_off/checkbox_on", typeof(Image));
            Text(t, "textPopup/Panel/GameObject/textPopupText");
            Inactive(Ui(t, "stagePopup", typeof(Animator)));
            Text(t, "stagePopup/Panel/windowHeaderText");
            Text(t, "stagePopup/Panel/coinsText");
            Inactive(Ui(t, "comboPopup", typeof(Animator)));
            Ui(t, "comboPopup/Panel/textGroup", typeof(CanvasGroup));
            Text(t, "comboPopup/Panel/textGroup/x");
            Text(t, "comboPopup/Panel/comboPrize");
            Particles(t, "comboPopup/Panel/comboParticles");
            // An assist model is placed under the combo popup's spawn point.
            Obj(t, "comboPopup/assist_spawn/assist", typeof(Animation));
            return popups;
        }

        // ------------------------------------------------------------------ game

        static GameObject GameManagerRoot()
        {
            var manager = Obj(null, "GameManager", typeof(GameManager), typeof(ComboChecker));
            var combo = manager.GetComponent<ComboChecker>();
            // The ComboChecker lives on the GameManager object, with KillDelay 2 and ComboLimitMax
            // 4.
            combo.KillDelay = 2f;
            combo.ComboLimitMax = 4;
            return manager;
        }

        static GameObject Tutorial()
        {
            var tutorial = Obj(null, "Tutorial", typeof(Tutorial), typeof(TouchWaiter));
            var shake = Obj(tutorial.transform, "tutorial_shake", typeof(Animation));
            var tu = tutorial.GetComponent<Tutorial>();
            // Tutorial takes the TouchWaiter from its own object and the tutorial prefabs from
            // Prefabs.
            tu.TouchWaiter = tutorial.GetComponent<TouchWaiter>();
            tu.tutorial_shake = shake;
            tu.TutorialAnimation3 = Prefabs.TutorialAnimation;
            tu.StartCoinsPrefab = Prefabs.StartCoins;
            tu.AvoidableEnemiesPrefab = Prefabs.AvoidablePack;
            tu.EnemyForDashPrefab = Prefabs.DashEnemy;
            return tutorial;
        }

        static GameObject Skins()
        {
            return Obj(null, "SkinsManager", typeof(SkinsManager));
        }

        static GameObject Characters()
        {
            var characters = Obj(null, "CharactersAnimations", typeof(CharactersAnimations));
            // The assistant starts inactive; Wire hands its Animation to CharactersAnimations.
            var assistant = Inactive(Obj(characters.transform, "assistant", typeof(Animation)));
            Particles(assistant.transform,
                "assistant_root/assistant_rotator/body_H/body_B/body_bone/shoulder_r_proper/elbow_r_proper/hand_r_proper/hand_automator_r/assis_upgr");
            return characters;
        }

        static GameObject Debugging()
        {
            var debug = Obj(null, "Debug", typeof(CheatsManager));
            // FPSMeter starts inactive and is handed to CheatsManager.
            var fps = Inactive(Ui(debug.transform, "FPSMeter", typeof(TextMeshProUGUI), typeof(FPSMeter)));
            Field.Set(debug.GetComponent<CheatsManager>(), "_fpsGameObject", fps);
            var holder = Obj(debug.transform, "PrefabHolder", typeof(PrefabHolder));
            // The PrefabHolder receives every named prefab in the order Prefabs built them.
            holder.GetComponent<PrefabHolder>().Prefabs.AddRange(Prefabs.Named);
            return debug;
        }

        // ------------------------------------------------------------------ references and tuning

        /// <summary>The serialized fields that point across the scene, and the tuning numbers.</summary>
        static void Wire()
        {
            var gm = Comp<GameManager>("GameManager");
            // GameManager gets its ComboChecker from its own object, and the protagonist and both
            // cameras by path.
            gm.ComboChecker = Comp<ComboChecker>("GameManager");
            gm.go_protagonist = GameHost.FindPath("protagonist");
            gm.mainCamera = GameHost.FindPath("Cameras/Main Camera");
            gm.uiCamera = GameHost.FindPath("Cameras/UI Camera");

            var camera = Comp<MainCamera>("Cameras/Main Camera");
            // The camera offsets used in death and near the boss.
            camera.OffsetFromPlayerInDeath = new Vector3(0, 2, -10);
            camera.OffsetFromBoss = 3;

            var main = Comp<MainMenu>("MenuManager/MainMenu");
            // The prefix ends in "/", so each path is a plain concatenation.
            string panel = "MenuManager/MainMenu/Panel/";
            Field.Set(main, "NewAchievementSign", GameHost.FindPath(panel + "btnMissions/newSign"));
            Field.Set(main, "NewUpgradeSign", GameHost.FindPath(panel + "btnUpgrades/newSign"));
            Field.Set(main, "NewSkinSign", GameHost.FindPath(panel + "btnSkin/newSign"));
            Field.Set(main, "MissionsButton", GameHost.FindPath(panel + "btnMissions"));
            Field.Set(main, "UpgradesButton", GameHost.FindPath(panel + "btnUpgrades"));
            Field.Set(main, "SettingsButton", GameHost.FindPath(panel + "btnSettings"));
            Field.Set(main, "ShopButton", GameHost.FindPath(panel + "btnShop"));
            Field.Set(main, "SkinButton", GameHost.FindPath(panel + "btnSkin"));
            Field.Set(main, "GameCenterButton", GameHost.FindPath(panel + "btnGameCenter"));
            Field.Set(main, "RouletteButton", GameHost.FindPath(panel + "btnRoulette"));
            Field.Set(main, "RouletteExplSign", GameHost.FindPath(panel + "btnRoulette/explSign"));
            Field.Set(main, "_rouletteMenu", Comp<RouletteMenu>("MenuManager/RouletteMenu"));
            Field.Set(main, "_androidGameCenterSprite", Sprite("play_services"));

            var missions = Comp<MissionMenu>("MenuManager/MissionMenu");
            // Eight blank sprites, in this order.
            missions.MissionIcons = new[]
            {
                Sprite("icon_tutorial"), Sprite("icon_fly"), Sprite("icon_coins"), Sprite("icon_dash"),
                Sprite("icon_kill"), Sprite("icon_energy"), Sprite("icon_jumper"), Sprite("icon_boss")
            };

            var upgrades = Comp<UpgradesMenu>("MenuManager/UpgradesMenu");
            upgrades.DefaultSelection = GameHost.FindPath("MenuManager/UpgradesMenu/Panel/tabs_group_on/container1/health");

            var playground = Comp<Playground>("Playground");
            // Five level values plus the easy and hard balances; Hard raises block counts and
            // monster density (0.2 to 0.6) and lowers the coin-line and energy chances.
            playground.Levels = new[] { 15, 25, 35, 45, 60 };
            playground.Easy = new LevelBalance
            {
                sBlocksMin = 4, sBlocksMax = 6, wBlocksMin = 6, wBlocksMax = 10, MonsterDensity = 0.2f,
                pCannon = 1, pBigCannon = 0, pMovingMonster = 1, pRectMonster = 0.5f, pSpikyMonster = 1, pSpikyBigMonster = 0,
                coin1linesProb = 0.5f, energyProb = 0.3f
            };
            playground.Hard = new LevelBalance
            {
                sBlocksMin = 6, sBlocksMax = 10, wBlocksMin = 10, wBlocksMax = 16, MonsterDensity = 0.6f,
                pCannon = 1, pBigCannon = 1, pMovingMonster = 1, pRectMonster = 1, pSpikyMonster = 1, pSpikyBigMonster = 1,
                coin1linesProb = 0.4f, energyProb = 0.2f
            };
            // Each curve is AnimationCurve.Linear(0, 0, 1, 1), which returns its input: 0.25 gives
            // 0.25.
            playground.sBlocksMinCurve = Linear();
            playground.sBlocksMaxCurve = Linear();
            playground.wBlocksMinCurve = Linear();
            playground.wBlocksMaxCurve = Linear();
            playground.MonsterDensityCurve = Linear();
            playground.pCannonCurve = Linear();
            playground.pBigCannonCurve = Linear();
            playground.pMovingMonsterCurve = Linear();
            playground.pRectMonsterCurve = Linear();
            playground.pSpikyMonsterCurve = Linear();
            playground.pSpikyBigMonsterCurve = Linear();
            playground.coin1linesProbCurve = Linear();
            playground.energyProbCurve = Linear();

            var skins = Comp<SkinsManager>("SkinsManager");
            // Every variation of a hero shares that hero's four renderer objects and differs only
            // in blank materials and an icon, named for example "hero1_v2_body".
            skins.skins = new SkinsManager.HeroSkin[SkinsManager.SKINS_COUNT];
            for (int s = 0; s < SkinsManager.SKINS_COUNT; s++)
            {
                // The model must exist; a null hero makes the Find calls below throw.
                var hero = GameHost.FindPath("protagonist/hero" + (s + 1));
                var skin = new SkinsManager.HeroSkin { Hero = hero, Variations = new SkinsManager.SkinVariation[SkinsManager.VARIATIONS_COUNT] };
                for (int v = 0; v < SkinsManager.VARIATIONS_COUNT; v++)
                {
                    string id = "hero" + (s + 1) + "_v" + (v + 1);
                    skin.Variations[v] = new SkinsManager.SkinVariation
                    {
                        Body = hero.transform.Find("root/body").gameObject,
                        BodyMaterial = Material(id + "_body"),
                        Parts = hero.transform.Find("root/parts").gameObject,
                        PartsMaterial = Material(id + "_parts"),
                        GlowingParts = hero.transform.Find("root/glow").gameObject,
                        GlowingPartsMaterial = Material(id + "_glow"),
                        SkinObject = hero.transform.Find("root/skin").gameObject,
                        SkinMaterial = Material(id + "_skin"),
                        Icon = Sprite(id)
                    };
                }
                skins.skins[s] = skin;
            }
            // The current objects start as those of skin 0, variation 0.
            var first = skins.skins[0].Variations[0];
            Field.Set(skins, "currentBody", first.Body);
            Field.Set(skins, "currentParts", first.Parts);
            Field.Set(skins, "currentSkin", first.SkinObject);
            Field.Set(skins, "currentGlowingParts", first.GlowingParts);

            var characters = Comp<CharactersAnimations>("CharactersAnimations");
            // CharactersAnimations gets the Animation components of the assistant and of the main
            // camera.
            characters.assistent = Comp<Animation>("CharactersAnimations/assistant");
            characters.mainCamera = Comp<Animation>("Cameras/Main Camera");
        }
    }
}
