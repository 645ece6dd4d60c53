using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameFramework;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Tests.DeleteSaveAfterTest]

namespace Tests
{
    /// <summary>
    /// Starts the game as the host does, on a save folder of the test's own, and starts it again
    /// as a new run of the program would (the game's static state dropped, the save kept).
    /// </summary>
    /// <summary>Deletes the test's save folder, with the cloud folder beside it, when the test ends.</summary>
    public class DeleteSaveAfterTestAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            if (TestWorld.SaveDir != null && Directory.Exists(Path.GetDirectoryName(TestWorld.SaveDir))) Directory.Delete(Path.GetDirectoryName(TestWorld.SaveDir), true);
        }
    }

    public static class TestWorld
    {
        public static readonly List<string> Log = new List<string>();

        public static string SaveDir { get; private set; }

        /// <summary>A first start on an empty save.</summary>
        public static void NewSave()
        {
            SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "save");
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
            Restart();
        }

        /// <summary>The program ends (quit) and starts again on the same save.</summary>
        public static void QuitAndRestart()
        {
            GameHost.Quit();
            Restart();
        }

        /// <summary>A new start of the program on the current save, without a quit.</summary>
        public static void Restart()
        {
            Engine.ResetWorld();
            DropGameStatics();
            PlayerPrefs.Reload();
            Log.Clear();
            Engine.LogSink = line => Log.Add(line);
            GameHost.Start();
        }

        /// <summary>The game's own static fields as a new process starts them, read before any test runs.</summary>
        static readonly Dictionary<FieldInfo, object> _initialStatics = ReadInitialStatics();

        static Dictionary<FieldInfo, object> ReadInitialStatics()
        {
            string[] stubs = { "UnityEngine", "DG.Tweening", "PathologicalGames", "I2.Loc", "TMPro", "ChartboostSDK" };
            var values = new Dictionary<FieldInfo, object>();
            foreach (var type in typeof(GameManager).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition || (type.Namespace != null && stubs.Any(s => type.Namespace.StartsWith(s)))) continue;
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) values[f] = f.GetValue(null);
                }
            }
            return values;
        }

        /// <summary>Sets the game's own static fields back to how a new process starts them.</summary>
        static void DropGameStatics()
        {
            foreach (var pair in _initialStatics)
            {
                object value = pair.Value;
                // Collections start empty in a new process; a new one replaces what the last run filled.
                if (value is System.Collections.ICollection && !(value is Array)) value = Activator.CreateInstance(value.GetType());
                pair.Key.SetValue(null, value);
            }
        }

        /// <summary>The main menu is up once the loading fade is over.</summary>
        public static void ToMainMenu()
        {
            GameHost.Wait(3);
            Assert.Equal(MenuManager.Screens.Main, MenuManager.Instance.GetCurrentScreen());
        }

        public static StoreData.GameState State
        {
            get { return StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>(); }
        }

        public static T Find<T>(string path) where T : Component
        {
            return GameHost.FindPath(path).GetComponent<T>();
        }

        /// <summary>Any active object of the scene that has the component.</summary>
        public static T FindAny<T>() where T : Component
        {
            return Engine.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public static string Text(string path)
        {
            return Find<TMPro.TMP_Text>(path).text;
        }

        public static bool Logged(string part) { return Log.Any(l => l.Contains(part)); }

        public static bool IsOpen(string menu) { return Find<GameFramework.Menu>("MenuManager/" + menu).isOpen; }

        public static MenuManager.Screens CurrentScreen { get { return MenuManager.Instance.GetCurrentScreen(); } }

        public static void Click(string path, float wait = 1f)
        {
            GameHost.Click(path);
            GameHost.Wait(wait);
        }

        public static void Back(float wait = 1f)
        {
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(wait);
        }

        /// <summary>A save past the tutorial, where the rate prompt was answered on this version, at the main menu.</summary>
        public static void NewSaveAfterTutorial(Action<StoreData.GameState> setUp = null)
        {
            NewSave();
            TutorialDone();
            PlayerPrefs.SetInt("Rated", 1);
            PlayerPrefs.SetString("RatedVersion", Application.version);
            setUp?.Invoke(State);
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
            Restart();
            ToMainMenu();
        }

        /// <summary>The tutorial mission done and its reward claimed, as after a first run.</summary>
        public static void TutorialDone()
        {
            var mission = MissionManager.Instance.GetMission("MissionCompleteTutorial");
            mission.CurrentState = GameFramework.Mission.State.Rewarded;
            MissionManager.Instance.UnlockFirstLockedMission();
            StoreDataSingleton.GetInstance().StoreDataPool.Dump();
        }

        public static void AssertNoErrors()
        {
            Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors.Take(2)));
        }
    }
}
