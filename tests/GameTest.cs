// Shared set-up: each test gets a fresh data folder and engine, then drives the game as the player does
// (its scene builders, its typed commands, fixed 1/30 s frames) and reads what the game shows or saves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Blocks;
using GameControl;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string Dir = Directory.CreateTempSubdirectory("game-test-").FullName;
        protected readonly StringBuilder Log = new StringBuilder();
        readonly List<LevelConfig> _configs;
        readonly LevelConfig _classic;

        protected GameTest()
        {
            StandIns.Settings.DataFolder = Dir;
            StandIns.Settings.UserId = "player-1";
            StandIns.Settings.NetworkOn = true;
            StoreStandIn.Pays = false;
            EngineHost.LogSink = s => Log.AppendLine(s);
            Quit();
            UnityEngine.Random.InitState(7);
            GameAssets.Load();
            // The game writes to its config assets while it runs (isCanMove): each test plays on copies.
            _configs = GameAssets.LevelConfigs.ToList();
            _classic = GameAssets.ClassicModeConfig;
            for (int i = 0; i < _configs.Count; i++) GameAssets.LevelConfigs[i] = Copy(_configs[i]);
            GameAssets.ClassicModeConfig = Copy(_classic);
        }

        static LevelConfig Copy(LevelConfig c)
        {
            LevelConfig copy = UnityEngine.Object.Instantiate(c);
            copy.name = c.name;
            return copy;
        }

        /// <summary>The program ends: only what it wrote to the data folder stays.</summary>
        protected static void Quit()
        {
            EngineHost.Reset();
            NPBinding.ResetStandIn();
            GameManager.IsClassicMode = GameManager.IsGameLoad = false;
            GameManager.configCnt = 0;
            GameProgress.SaveDataClassicMode = new ClassicModeData();
            GameProgress.SaveDataChallengeMode = new ChallengeModeData();
            Purchaser.InitDone = false;
        }

        public void Dispose()
        {
            StoreStandIn.Pays = false;
            GameAssets.LevelConfigs.Clear();
            GameAssets.LevelConfigs.AddRange(_configs);
            GameAssets.ClassicModeConfig = _classic;
            EngineHost.Reset();
            EngineHost.LogSink = Console.WriteLine;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>Saved progress, as an earlier session left it.</summary>
        protected static void Pref(string key, int value) => PlayerPrefs.SetInt(key, value);

        protected static void NoTutorials()
        {
            Pref("classic_tutorial_started", 1);
            Pref("challenge_tutorial_started", 1);
        }

        /// <summary>A level's settings changed for this test (its data file, as another build would ship it).</summary>
        protected static void Config(int level, Action<LevelConfig> change) =>
            change(level == 0 ? GameAssets.ClassicModeConfig : GameAssets.LevelConfigs[level - 1]);

        /// <summary>Starts the program: scene 0 loads and starts.</summary>
        protected static void Start() => Program.Start();

        /// <summary>Runs the player's commands; returns what they print.</summary>
        protected static string Do(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string c in commands) Commands.Execute(c, output);
            return output.ToString();
        }

        protected static string Screen() => Do("show");

        protected static void Wait(float seconds) => Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>The value a shown text (not a button label) has, e.g. "Score".</summary>
        protected static string Text(string name)
        {
            string line = Screen().Split('\n').FirstOrDefault(l => l.StartsWith("text " + name + ": "));
            return line?.Substring(("text " + name + ": ").Length).Trim();
        }

        protected static GameManager Gm => GameManager.Instance;
        protected static Block Current => Gm.BlockList.Last();

        /// <summary>A cube fixed at index, as a level's pre-filled floor places it (GameManager.SpawnSingleBlock).</summary>
        protected static void Cube(int x, int y, int z) =>
            typeof(GameManager).GetMethod("SpawnSingleBlock", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Gm, new object[] { new V3Int(x, y, z), COLORS.Red });

        /// <summary>A block of the given shape standing at index, as the spawn button puts one into the field.</summary>
        protected static Block Place(BlockType type, int x, int y, int z)
        {
            Block block = UnityEngine.Object.Instantiate(Gm.blockPrefabs.Single(p => p.BlockType == type));
            block.InitializeBlockParts(false);
            Assert.True(block.PutIntoFieldStartPos(new V3Int(x, y, z)));
            Gm.BlockList.Add(block);
            return block;
        }

        protected static int Filled(int layer)
        {
            CellStructure[,,] f = Gm.FieldArr;
            int n = 0;
            for (int x = 0; x < f.GetLength(0); x++)
                for (int z = 0; z < f.GetLength(2); z++)
                    if (f[x, layer, z]?.GetCell() != null) n++;
            return n;
        }
    }
}
