/*
 * Runs the game session as a scene-wide singleton: main-menu input starts a run, the show-off
 * platform carries the player, and pause, resume and the death sequences are driven from here.
 * PlayGame guards against a second start, then the GameScene coroutine runs a fixed timeline that
 * detaches the player from the platform, gives it physics and creates the laser. While the player
 * is attached, LateUpdate pins it to the animating platform using the offset captured in Start.
 * After the revive menu closes, closeReviveMenu picks a death coroutine by name from session
 * stats; each one fades to black, reparents the protagonist into a loaded prefab, fades back in
 * and shows the scores after three seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using GameFramework;
using System.Collections.Generic;
using DG.Tweening;

namespace GameFramework
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other components should read it no earlier than their own Start.
        /// </summary>
        public static GameManager Instance;

        public ComboChecker ComboChecker;

        public GameObject go_protagonist;
        public GameObject mainCamera;
        public GameObject uiCamera;

        public Transform safe_open;

        public bool trainingLevelComplete = false;

        //Platform support
        Vector2 startPointerPosition;

        /// <summary>
        /// Found by scene name in Awake; the Find call throws if no object named showoffPlatform
        /// exists.
        /// </summary>
        Transform _showoffPlatform;
        /// <summary>
        /// Player position minus platform position, taken once in Start; LateUpdate adds it back so
        /// the player rides the platform's animation.
        /// </summary>
        Vector3 playerPlatformOffset;
        /// <summary>
        /// Set by the first PlayGame call and not cleared anywhere in this class, so later calls
        /// return early.
        /// </summary>
        bool _gameStarted = false;
        bool _playerAttachedToPlatform = false;

        /// <summary>
        /// Holds a coroutine method name passed to StartCoroutine(string), so it must match one of
        /// the death_go_* method names exactly.
        /// </summary>
        string current_death_coroutine = "death_go_coffin";


        #region all this code fr test only may broke the game
        //=================================================
        [ContextMenu("Reset user prefs")]
        void DbgResetUserPrefs()
        {
          PlayerPrefs.DeleteAll();

        }
        //=================================================
        #endregion


        public void Awake()
        {
            Instance = this;

            // Runs in Awake so the platform is resolved before Start reads its position.
            _showoffPlatform = GameObject.Find("showoffPlatform").transform;
        }

        void Start()
        {
            SoundManager.PlayMusic("DashMasters_Menu_v2(-7db)");



            var allCameras = Camera.allCameras;
            for (int i = 0; i < allCameras.Length; i++)
            {
                Camera camera = allCameras[i];

                //Disable ugui ray casting
                camera.eventMask = 0;
            }

            #region all this code fr test only may broke the game
            //=================================================
            Application.targetFrameRate = 100;
            //=================================================
            #endregion

            CoreSettings.GamePause = true;

            // Stays off through the menu; GameScene turns it on only for non-tutorial runs.
            ComboChecker.enabled = false;

            // Relies on PlayerController.Instance having been assigned by that component's Awake.
            playerPlatformOffset = PlayerController.Instance.transform.position - _showoffPlatform.transform.position;
            _playerAttachedToPlatform = true;
        }

        public void PauseGame()
        {
            // Pausing only applies once flight has begun and is skipped while the tutorial runs.
            if(CoreSettings.GamePause || !IsFlyStarted())
                return;

            if(Tutorial.Instance.IsTutorialNow())
                return;

            CoreSettings.GamePause = true;

            // The body is stilled directly: gravity is zeroed and velocity cleared, so after
            // resuming the player starts again from rest.
            PlayerController.Instance.GetComponent<Rigidbody2D>().gravityScale = 0;
            PlayerController.Instance.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            MenuManager.Instance.GoToPause();

        }

        public void ResumeGame()
        {
            if(!CoreSettings.GamePause || !IsFlyStarted())
                return;

            // Resume is accepted only from the pause screen, so other overlays cannot unpause the
            // game.
            if(MenuManager.Instance.GetCurrentScreen() != MenuManager.Screens.Pause)
                return;

            CoreSettings.GamePause = false;
            MenuManager.Instance.ResumeGame();
            // MenuManager.ResumeGame decides which screen follows; gravity comes back only if that
            // screen is the game screen.
            if(MenuManager.Instance.GetCurrentScreen() == MenuManager.Screens.Game )
                PlayerController.Instance.GetComponent<Rigidbody2D>().gravityScale = 1;
        }

        #region all this code fr test only may broke the game
        //=================================================
        IEnumerator GarbageCollection()
        {
            // In the editor the coroutine ends at once; elsewhere it loops until stopped.
            if(Application.isEditor == true) yield break;

            while(true)
            {
                // Forces a collection on every 30th frame, e.g. frames 30, 60, 90, and stores how
                // long it took in milliseconds for FPSMeter.
                if(Time.frameCount % 30 == 0)
                {
                    var startTime = DateTime.Now;

                    GC.Collect();

                    TimeSpan usedTime = DateTime.Now.Subtract(startTime);

                    FPSMeter.GCTime = (float)usedTime.TotalMilliseconds;
                }

                yield return null;
            }
        }
        //=================================================
        #endregion


        public string GetCurrentDeath()
        {
            return current_death_coroutine;
        }

        /// <summary>
        /// Starts the mission, hides menus and hands off to GameScene; the tutorial runs when it is
        /// not yet completed or when forceTutorial is true.
        /// </summary>
        public void PlayGame(bool forceTutorial = false)
        {
            if(_gameStarted)
                return;

            _gameStarted = true;

            MissionManager.Instance.StartMission();

            MenuManager.Instance.HideAll();

            CharactersAnimations.Instance.ShowStartGameAnimations();

            bool tutorialCompleted = Tutorial.Instance.IsTutorialCompleted();
            bool startTutorial = !tutorialCompleted || forceTutorial;

            StartCoroutine(GameScene(startTutorial));
        }

        public bool IsGameStarted()
        {
            return _gameStarted;
        }

        public bool IsFlyStarted()
        {
            return PlayerController.Instance.IsFlyStarted();
        }

        /// <summary>
        /// Timeline: setup at once, tutorial coins on the next frame, fog and light after 3 s, then
        /// after 3 s more the player is released and the laser created.
        /// </summary>
        IEnumerator GameScene(bool tutorial)
        {
            Playground.Instance.StartGeneration(tutorial);
            PlayerController.Instance.OnNewSession();

            SoundManager.PlaySound("Platform_Ascent");
            SoundManager.PlaySound("bonus");
            _showoffPlatform.GetComponent<Animation>().Play();

            ComboChecker.enabled = !tutorial;

            // Waits one frame before the tutorial coins are spawned.
            yield return null;

            if(tutorial)
                Tutorial.Instance.SpawnTutorialCoins();

            yield return new WaitForSeconds(3.0f);

            Background.Instance.SetGamePlayFogSettings();
            Background.Instance.UpdateCurrentLight(false);

            yield return new WaitForSeconds(2.0f);
            yield return new WaitForSeconds(1.0f);

            SoundManager.PlaySound("lazer_appear");

            // Stops LateUpdate from pinning the player to the platform.
            _playerAttachedToPlatform = false;

            // Physics comes on with zero gravity, so the player hangs in place until a later step
            // restores gravity.
            PlayerController.Instance.GetComponent<Rigidbody2D>().isKinematic = false;
            PlayerController.Instance.GetComponent<Rigidbody2D>().gravityScale = 0.0f;

            // The laser starts at the protagonist's current height.
            Laser.CreateLaser(go_protagonist.transform.position.y);

            MainCamera.Instance.ShowBoosters();

            // In the tutorial GamePause stays true and the game screen opens directly; otherwise
            // play is unpaused and the boosters screen opens.
            if(tutorial)
            {
                Tutorial.Instance.StartTutorial();
                MenuManager.Instance.GoToGame(true);
            }
            else
            {
                CoreSettings.GamePause = false;
                MenuManager.Instance.GoToBoosters();
            }
        }

        /// <summary>
        /// Opens the game screen and starts the player's revival.
        /// </summary>
        public void PayTutorial()
        {
            MenuManager.Instance.GoToGame(true);
            PlayerController.Instance.StartRevival();
        }

        /// <summary>
        /// Death shown as a coffin; chosen when no boss was killed and fewer than two revives were
        /// used.
        /// </summary>
        IEnumerator death_go_coffin()
        {

            SoundManager.PlaySound("Death_Animation_Coffin");



            // Waits for the fade to black so the reparenting and camera change below happen
            // off-screen.
            yield return StartCoroutine(MenuManager.Instance.FadeOutScreenToBlack());


            Destroy(PlayerController.Instance.shake_assist);

            Vector3 dieTooLowOffset = Vector3.up * 4;
            Vector3 animationOriginPos = go_protagonist.transform.position;

            // With fewer than 2 blocks the scene origin is raised by 4 units, e.g. a death at y 1
            // is shown at y 5.
            if(SessionStatsManager.Instance.SessionStats.Blocks < 2)
            {
                animationOriginPos += dieTooLowOffset;
            }

            go_protagonist.transform.position = animationOriginPos;

            // Placed at x 10.5, the same x the camera centres on, at the player's height and one
            // unit lower in z.
            Vector3 coffin = new Vector3(10.5f, animationOriginPos.y,  animationOriginPos.z - 1.0f);

            MainCamera.Instance.ShowDeath(coffin);

            GameObject coffinObject = (GameObject)Instantiate(Resources.Load("Prefab/go/go_coffin"), coffin, Quaternion.Euler(0, 0, 0));


            // worldPositionStays is false, and the local transform is then reset so the
            // protagonist sits exactly at the coffin's origin.
            go_protagonist.transform.SetParent(coffinObject.transform , false);
            go_protagonist.transform.localPosition = Vector3.zero;
            go_protagonist.transform.localRotation = Quaternion.identity;
            go_protagonist.transform.localScale = Vector3.one;

            Transform root = PlayerController.Instance.GetRoot();
            root.localRotation = Quaternion.identity;

            // Overrides the identity rotation set above with the rotation of the coffin's first
            // child.
            go_protagonist.transform.localRotation = coffinObject.transform.GetChild(0).localRotation;

            PlayerController.Instance.PlayAnimation("go_coffin");

            // Disabling the controller keeps it from moving the protagonist out of the death pose.
            go_protagonist.GetComponent<PlayerController>().enabled = false;



            // The fade-in is not awaited, so the 3 s wait below overlaps it.
            StartCoroutine(MenuManager.Instance.FadeInScreenFromBlack());

            yield return new WaitForSeconds(3.0f);
            GameScores.Instance.Show();

        }


        IEnumerator death_go_drawn()
        {
            SoundManager.PlaySound("Death_Animation_Drowning");
            SoundManager.PlaySound("terminator");

            yield return StartCoroutine(MenuManager.Instance.FadeOutScreenToBlack());

            MainCamera.Instance.ResetAndStopCamera();

            Destroy(PlayerController.Instance.shake_assist);

            // Spawned far from the play area at a fixed position, with a fixed local pose for the
            // protagonist inside it.
            GameObject drownObject = (GameObject)Instantiate(Resources.Load("Prefab/go/go_drown"), new Vector3(600, 0, 600), Quaternion.Euler(0, 0, 0));
            go_protagonist.transform.SetParent(drownObject.transform , false);
            go_protagonist.transform.localPosition = new Vector3(24.63f,-3.391f,-9.76f);
            go_protagonist.transform.localRotation = Quaternion.Euler(0,345.9368f,0);
            go_protagonist.transform.localScale = Vector3.one;

            Transform root = PlayerController.Instance.GetRoot();
            root.localRotation = Quaternion.identity;

            PlayerController.Instance.PlayAnimation("go_sink");
            go_protagonist.GetComponent<PlayerController>().enabled = false;

            // The camera plays a separate drown animation on tvOS.
            if (CoreSettings.tvOS)
            {
                mainCamera.GetComponent<Animation>().Play("go_drown_tv");
            }
            else
            {
                mainCamera.GetComponent<Animation>().Play("go_drown");
            }

            StartCoroutine(MenuManager.Instance.FadeInScreenFromBlack());

            yield return new WaitForSeconds(3.0f);
            GameScores.Instance.Show();
        }

        IEnumerator death_go_fall()
        {
            SoundManager.PlaySound("Death_Animation_Falling");

            yield return StartCoroutine(MenuManager.Instance.FadeOutScreenToBlack());

            MainCamera.Instance.ResetAndStopCamera();

            GameObject fallObject = (GameObject)Instantiate(Resources.Load("Prefab/go/go_fall"), new Vector3(300, 0, 0), Quaternion.Euler(0, 0, 0));
            go_protagonist.transform.SetParent(fallObject.transform, false);
            go_protagonist.transform.localPosition = Vector3.zero;
            go_protagonist.transform.localRotation = Quaternion.identity;
            go_protagonist.transform.localScale = Vector3.one;

            Transform root = PlayerController.Instance.GetRoot();
            root.localRotation = Quaternion.identity;

            PlayerController.Instance.PlayAnimation("go_fall");
            go_protagonist.GetComponent<PlayerController>().enabled = false;

            mainCamera.GetComponent<Animation>().Play("go_fall");

            StartCoroutine(MenuManager.Instance.FadeInScreenFromBlack());


            yield return new WaitForSeconds(3.0f);
            GameScores.Instance.Show();
        }



        /// <summary>
        /// Picks the death sequence: coffin by default, fall if a boss was killed, drown if two or
        /// more revives were used; drown is checked last, so KillBoss 1 with ReviveCount 2 gives
        /// drown.
        /// </summary>
        public void closeReviveMenu()
        {
            MenuManager.Instance.HideAll();

            SoundManager.StopSound("Mission_Assistant_Repair");
            Laser.DestroyLaser();

            current_death_coroutine = "death_go_coffin";
            if (SessionStatsManager.Instance.SessionStats.KillBoss > 0) {
                current_death_coroutine = "death_go_fall";
            }
            if (SessionStatsManager.Instance.SessionStats.ReviveCount >= 2)
            {
                current_death_coroutine = "death_go_drawn";

            }

            // The chosen name is kept in the field so GetCurrentDeath can report it.
            StartCoroutine(current_death_coroutine);
        }

        /// <summary>
        /// Only the press position is stored; on release on the main menu that stored position
        /// decides whether a run starts.
        /// </summary>
        void CheckInput()
        {
            if(Input.GetMouseButtonDown(0))
            {
                startPointerPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                return;
            }

            if(Input.GetMouseButtonUp(0) && MenuManager.Instance.GetCurrentScreen() == MenuManager.Screens.Main)
            {
                // Left mouse button released

                if(!CoreSettings.tvOS)
                {
                    if(PlayerController.IsOverlapedByUI())
                        return;

                    // The press must be above the bottom 10% and inside the middle 60%
                    // horizontally; on a 1000x800 screen that means y above 80 and x between 200
                    // and 800.
                    if(startPointerPosition.y > 0.1f * Screen.height
                        && startPointerPosition.x > Screen.width * 0.2f
                        && startPointerPosition.x < Screen.width * 0.8f)
                    {
                        AnalyticsManager.Instance.LogEvent("start_flight_main_menu");
                        PlayGame();
                    }
                }
            }
        }

        void Update()
        {
            CheckInput();
        }

        /// <summary>
        /// Runs after the frame's animation update, so the player follows the platform's animated
        /// position for that frame.
        /// </summary>
        void LateUpdate()
        {
            if(!_playerAttachedToPlatform)
                return;

            PlayerController.Instance.transform.position = _showoffPlatform.transform.position + playerPlatformOffset;
        }

        /// <summary>
        /// The collider is disabled first so the platform no longer touches the player, then it
        /// slides to y -10 over 5 s and is destroyed when the tween finishes.
        /// </summary>
        public void DestroyShowOffPlatform()
        {
            _showoffPlatform.GetComponent<Collider2D>().enabled = false;
            _showoffPlatform.DOMoveY(-10.0f, 5.0f, false).OnComplete(() => Destroy(_showoffPlatform.gameObject));
        }
    }
}
