// The rules the jobs rest on: the field, clearing and scoring, credits, the cloud merge, unlocking, saves and
// the daily reward. Each drives the game through the player; the field cases set cubes as a pre-filled floor does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Blocks;
using GameControl;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests of the game's rules, driven through the player. Prefs, config and files are set before
    /// Start so the game reads them when it starts; Do taps buttons and returns the screen text
    /// when it ends with "show", and Text reads one shown value.
    /// </summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Sets the completed challenge count before Start so the game reads it; with n completed,
        /// level n+1 is open and n+2 is locked, so Level4 needs 3 here.
        /// </summary>
        void Play(string levelButton, int completed = 0)
        {
            NoTutorials();
            Pref("challenge_levels_complete_amount", completed);
            Start();
            Do("tap " + levelButton);
        }

        /// <summary>
        /// The field indexes the block fills, as a set, so positions can be compared before and
        /// after a move without regard to part order.
        /// </summary>
        static HashSet<V3Int> Cells(Block b) => b.blockParts.Select(p => p.GetGlobalIndex()).ToHashSet();

        /// <summary>Cubes fill the classic field's lowest layers around the given cells.</summary>
        static void FillAround(HashSet<V3Int> cells, int layers)
        {
            // Sets a cube in every cell of the lowest layers of the 5×5 floor that the block does
            // not hold, so block and cubes fill those layers; with layers 2, that is 50 cells less
            // the block's cells below y 2.
            for (int y = 0; y < layers; y++)
                for (int x = 0; x < 5; x++)
                    for (int z = 0; z < 5; z++)
                        if (!cells.Contains(new V3Int(x, y, z))) Cube(x, y, z);
        }

        #region Field

        /// <summary>
        /// Rows give a start cell, a one-step move and whether it succeeds; the cube at (3,0,2) is
        /// the obstacle for the block starting at (2,0,2) and moving +x.
        /// </summary>
        [Theory]
        [InlineData("ClassicMode", 2, 2, 0, 0, 1, true)]    // free cell
        [InlineData("ClassicMode", 0, 2, -1, 0, 0, false)]  // wall
        [InlineData("ClassicMode", 2, 2, 0, -1, 0, false)]  // floor
        [InlineData("ClassicMode", 2, 2, 1, 0, 0, false)]   // another block at (3,0,2)
        [InlineData("Level4", 1, 0, -1, 0, 0, false)]       // hole at (0,_,0)
        public void MoveIsBlockedByWallsFloorHolesAndBlocks(string level, int x, int z, int dx, int dy, int dz, bool moves)
        {
            Play(level, 3);
            Cube(3, 0, 2);
            Block block = Place(BlockType.Single, x, 0, z);
            Assert.Equal(moves, block.Move(new V3Int(dx, dy, dz)));
            // The block should sit at the target cell if it moved, or stay at its start cell if
            // the move was refused.
            V3Int at = moves ? new V3Int(x + dx, dy, z + dz) : new V3Int(x, 0, z);
            Assert.Same(block, Gm.FieldArr[at.x, at.y, at.z].GetCell().Block);
            // Layer 0 holds the fixed cube and the single block; a count of 3 would mean the cell
            // left by the move still points at the block.
            Assert.Equal(2, Filled(0));   // the old cell was let go
        }

        [Theory]
        [InlineData(2, 2, "y", false, true)]    // turns in place
        [InlineData(1, 1, "y", false, true)]    // pushed off the edge, then turns
        [InlineData(2, 2, "z", false, false)]   // would go through the floor
        [InlineData(2, 2, "y", true, false)]    // other blocks all around
        public void RotationShiftsOffWallsAndIsBlockedByFloorAndBlocks(int x, int z, string axis, bool surrounded, bool turns)
        {
            Play("ClassicMode");
            Block block = Place(BlockType.I_shape_h1, x, 0, z);   // four cubes along x
            // Fills every empty cell of layer 0, so any turn of the block in that layer meets
            // another block.
            if (surrounded)
                for (int i = 0; i < 5; i++)
                    for (int k = 0; k < 5; k++)
                        if (Gm.FieldArr[i, 0, k].GetCell() == null) Cube(i, 0, k);
            HashSet<V3Int> before = Cells(block);
            block.RotateBlock(axis == "y" ? new V3Int(0, 1, 0) : new V3Int(0, 0, 1));
            HashSet<V3Int> after = Cells(block);
            // A turn counts as done only if the set of occupied cells changed.
            Assert.Equal(turns, !after.SetEquals(before));
            // After a turn about y, a four-cube block along x has all its cells on one x, so it
            // lies along z.
            if (turns) Assert.Single(after.Select(c => c.x).Distinct());   // now along z
            // Each new cell must point back to the block, so the field array was updated along
            // with the parts.
            foreach (V3Int c in after) Assert.Same(block, Gm.FieldArr[c.x, c.y, c.z].GetCell().Block);
        }

        /// <summary>
        /// Rows pair the number of layers cleared at once with its bonus; the clearing block's
        /// parts score 100 each, so a four-part block clearing 2 layers gives 25000 + 400 = 25400.
        /// </summary>
        [Theory]
        [InlineData(1, 10000)]
        [InlineData(2, 25000)]
        [InlineData(3, 40000)]
        [InlineData(4, 60000)]
        public void FullLayersClearForTheirBonusAndWhatLiesAboveFalls(int layers, int bonus)
        {
            Play("ClassicMode");
            Do("tap SpawnBlock1", "tap Drop");
            Block block = Current;
            HashSet<V3Int> cells = Cells(block);
            FillAround(cells, layers);
            // Picks the lowest x in row z 0 at height `layers` that the block leaves free, so the
            // cube set there rests just above the layers that clear.
            int top = Enumerable.Range(0, 5).First(x => !cells.Contains(new V3Int(x, layers, 0)));
            Cube(top, layers, 0);
            Block above = Current;
            // Leaves time for the clear to finish and for what lies above to fall.
            Wait(9);
            Assert.Equal((bonus + block.blockParts.Length * 100).ToString(), Text("Score"));
            Assert.Equal(layers.ToString(), Text("Speed"));
            // The cube drops by the number of cleared layers, from y `layers` down to y 0.
            Assert.Same(above, Gm.FieldArr[top, 0, 0].GetCell().Block);
            // Only the block's cells above the cleared layers survive, plus the cube; the sum
            // counts filled cells over every layer of the field.
            int left = cells.Count(c => c.y >= layers);
            Assert.Equal(left + 1, Enumerable.Range(0, Gm.FieldArr.GetLength(1)).Sum(Filled));
        }

        [Fact]
        public void ClearedLayersSpeedUpTheClassicFall()
        {
            Play("ClassicMode");
            // Each cleared layer shortens the fall interval by this percentage, here halving it.
            Gm.PercentOfDecreaseTime = 50;
            Do("tap SpawnBlock1", "tap Drop");
            HashSet<V3Int> cells = Cells(Current);
            FillAround(cells, 3);
            Wait(9);
            Assert.Equal("3", Text("Speed"));   // 1 s, then 0.5 s, then 0.25 s a layer
            Do("tap SpawnBlock1");
            int top = Current.FieldIndex.y;
            Wait(1.1f);
            // At the starting 1 s a layer, 1.1 s would drop the new block one layer; four or more
            // layers shows the shortened interval is in use.
            Assert.True(top - Current.FieldIndex.y >= 4);
        }

        [Fact]
        public void BlockRestingAboveTheLimitEndsTheClassicGame()
        {
            NoTutorials();
            // Config 0 is changed before Start: a field only 2 high, with its floor values and
            // colours set for all 5×5 cells.
            Config(0, c =>
            {
                c.Height = 2;
                c.IntLevelList = Enumerable.Range(0, 5).Select(x => new IntList { List = Enumerable.Range(0, 5).Select(z => x + z == 0 ? 1 : 3).ToList() }).ToList();
                c.ColorsMatrix = Enumerable.Range(0, 5).Select(x => new ColorsEnum { List = Enumerable.Repeat(COLORS.Red, 5).ToList() }).ToList();
            });
            Start();
            string screen = Do("tap ClassicMode", "tap SpawnBlock1", "tap Drop", "wait 1.5", "show");
            Assert.Contains("text GameOverTitle: Game over", screen);
            Do("tap GoToMainMenu");
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        }

        #endregion

        #region Credits

        /// <summary>
        /// Both rows imply a base of 10 credits: 60 + 10 − 5 = 65, and 0 + 10 + 20 − 3 = 27.
        /// </summary>
        [Theory]
        [InlineData(60, 5, 0, "65")]
        [InlineData(0, 3, 1, "27")]   // the tutorial's reward adds 20
        public void CreditsAreTheBasePlusPurchasedMinusSpent(int purchased, int spent, int tutorialRewarded, string shown)
        {
            Pref("purchased_credits_count", purchased);
            Pref("spent_credits_count", spent);
            Pref("tutorial_rewarded", tutorialRewarded);
            Start();
            Assert.Equal(shown, Text("CreditBalance"));
        }

        [Fact]
        public void PaidPurchaseAddsToThePurchasedCounter()
        {
            Start();
            // Pays is true only around the tap, so no later purchase in the test is paid; the wait
            // lets the purchase finish.
            StoreStandIn.Pays = true;
            Do("tap GetCredits", "tap Buy180Credits");
            StoreStandIn.Pays = false;
            Wait(0.2f);
            // 180 purchased plus the base of 10.
            Assert.Equal("190", Text("CreditBalance"));
            Assert.Equal(180, PlayerPrefs.GetInt("purchased_credits_count"));
        }

        [Fact]
        public void PaidAdsRemovalHidesItsButtonAndTheDailyRewardPaysWithoutAVideo()
        {
            Start();
            StoreStandIn.Pays = true;
            Do("wait 0.1", "tap RemoveAds");
            StoreStandIn.Pays = false;
            Wait(0.2f);
            Assert.DoesNotContain("button RemoveAds", Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("ads_removed"));
            string screen = Do("tap GetCredits", "tap DailyReward", "wait 0.2", "show");
            // The base of 10 plus the daily reward of 25, paid with no ad reward text shown.
            Assert.Equal("35", Text("CreditBalance"));
            Assert.DoesNotContain("AdRewardText", screen);
        }

        [Fact]
        public void ContinuingCostsDoubleAfterEachLossAndNeedsTheCredits()
        {
            // Config 5 gets a game-over time of 1, so the loss screen comes after about a second.
            Config(5, c => c.TimeForGameOver = 1);
            Play("Level5", 4);
            Assert.Contains("(5 Credits)", Do("wait 1.5", "show"));
            // Paying 5 leaves 10 − 5 = 5 credits; the 31 s wait runs on to the next loss, where
            // the price has doubled to 10.
            Do("tap PayToContinue", "wait 31");
            Assert.Contains("(10 Credits)", Screen());
            string screen = Do("tap PayToContinue", "wait 0.5", "show");
            Assert.Contains("text GameOverTitle: Game over", screen);
            Assert.Contains("Insufficient credits", screen);
            // Only the first payment was counted; the refused one spent nothing.
            Assert.Equal(5, PlayerPrefs.GetInt("spent_credits_count"));
        }

        #endregion

        #region Cloud, progress and saves

        /// <summary>
        /// A local value of −1 means no pref is written, so only the cloud holds the key.
        /// </summary>
        [Theory]
        [InlineData("best_score_classic_mode", 500, "900", 900)]    // larger counter wins
        [InlineData("purchased_credits_count", 100, "40", 100)]
        [InlineData("spent_credits_count", -1, "7", 7)]             // nothing local: the cloud's
        [InlineData("tutorial_done", 1, "false", 1)]               // flags OR
        [InlineData("classic_tutorial_started", 0, "true", 1)]
        [InlineData("mute_option_on", 0, "true", 0)]               // the device's own setting
        public void SignInMergesCloudAndLocalValues(string key, int local, string cloud, int merged)
        {
            if (local >= 0) Pref(key, local);
            // The cloud store is a JSON file in Dir holding one key with the row's value, written
            // before Start so the merge at sign-in reads it.
            File.WriteAllText(Path.Combine(Dir, "cloud-player-1.json"), "{\"" + key + "\":" + cloud + "}");
            Start();
            Wait(2);
            Assert.Equal(merged, PlayerPrefs.GetInt(key));
            // After the merge the device and the cloud hold the same value.
            Assert.Equal(merged, NPBinding.CloudServices.GetLong(key));
        }

        [Fact]
        public void SigningInWithAnotherAccountWipesTheProgressAndBringsBackOnlyItsOwn()
        {
            StandIns.Settings.UserId = "alice";
            Start();
            Do("wait 1", "tap GetCredits", "tap WatchVideo", "wait 1");
            Assert.Equal("15", Text("CreditBalance"));
            Quit();
            StandIns.Settings.UserId = "bob";
            Start();
            // A different account clears the local counters and records its own name.
            Wait(3);
            Assert.Equal(0, PlayerPrefs.GetInt("purchased_credits_count"));
            Assert.Equal("bob", PlayerPrefs.GetString("player_signed_name"));
            Quit();
            StandIns.Settings.UserId = "alice";
            Start();
            Wait(3);
            // Returning to the first account brings back its 5 from its own cloud data.
            Assert.Equal(5, PlayerPrefs.GetInt("purchased_credits_count"));
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(10, true)]
        [InlineData(15, true)]
        public void LevelsAndChaptersOpenFromTheCompletedCount(int completed, bool chapter2)
        {
            Pref("challenge_levels_complete_amount", completed);
            Start();
            string screen = Screen();
            Assert.Contains($"button Level{completed + 1}: Level {completed + 1} | open", screen);
            Assert.Contains($"button Level{completed + 2}: Level {completed + 2} | locked", screen);
            // Chapter 2 is locked at 0 completed and open at 10 and 15.
            Assert.Contains(chapter2 ? "text Chapter2Open" : "text Chapter2Locked", screen);
        }

        [Theory]
        [InlineData("GiveUpWithSave", true)]
        [InlineData("GiveUpWithoutSave", false)]
        public void LeavingAnUnsavedGameAsksToSave(string choice, bool continues)
        {
            Play("ClassicMode");
            Do("tap SpawnBlock1", "tap Drop", "wait 3");
            string score = Text("Score");
            Assert.Contains("text GameSavedWarningText", Do("tap Pause", "tap BackToMenu", "show"));
            Do("tap " + choice, "tap ClassicMode", "wait 2.5");
            // Saving keeps the score shown before leaving; giving up without a save restarts
            // classic at 0.
            Assert.Equal(continues ? score : "0", Text("Score"));
        }

        [Fact]
        public void SavedChallengeGameContinuesWithItsFloorLivesAndBlocks()
        {
            Play("Level7", 6);   // its floor has tiles with no colour
            Do("tap SpawnBlock1", "tap Drop", "wait 3");
            string before = Screen();
            Do("tap Pause", "tap Save", "tap SavedToMenu");
            Quit();
            Start();
            Do("tap ContinueChallenge", "wait 2.5");
            string after = Screen();
            // Only text, field, floor and layer lines are compared, since those carry the game
            // state that the save has to restore.
            foreach (string line in before.Split('\n').Where(l => l.StartsWith("text ") || l.StartsWith("field") || l.StartsWith("floor") || l.StartsWith("layer")))
                Assert.Contains(line, after);
            Assert.Contains("text BlocksLeft: 34", after);
            Do("tap SpawnBlock1");
            int y = Current.FieldIndex.y;
            Wait(0.5f);
            // Within 0.5 s the block may drop at most one layer at this level's pace.
            Assert.True(Current.FieldIndex.y >= y - 1);   // the level's pace, a layer per 1.01 s
        }

        [Fact]
        public void SaveFileWithAForeignTypeIsNotLoaded()
        {
            // The save is a serialized ArrayList, not the type the loader expects, so the load is
            // refused with a log entry and the classic game starts from 0.
            using (FileStream f = File.Create(Path.Combine(Dir, "savedClassicMode")))
                new BinaryFormatter().Serialize(f, new System.Collections.ArrayList { 1 });
            NoTutorials();
            Start();
            Assert.Contains("Unexpected type in save file", Log.ToString());
            Do("tap ClassicMode");
            Assert.Equal("0", Text("Score"));
        }

        #endregion

        [Theory]
        [InlineData(-1, true)]     // never claimed
        [InlineData(23.5, false)]
        [InlineData(24.5, true)]
        public void DailyRewardOpensTwentyFourHoursAfterTheLastOne(double hoursAgo, bool open)
        {
            // A negative value leaves the pref unset; otherwise the time of the last claim is
            // written in a fixed invariant format, the given number of hours back.
            if (hoursAgo >= 0)
                PlayerPrefs.SetString("last_daily_reward_reclaimed",
                    DateTime.Now.AddHours(-hoursAgo).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture));
            Start();
            string screen = Do("tap GetCredits", "show");
            // The reward is open 24.5 h after the last claim and still redeemed after 23.5 h.
            Assert.Contains(open ? "button DailyReward: Daily reward +25 | (Daily reward)" : "button DailyReward (off): Daily reward +25 | (Redeemed)", screen);
        }
    }
}
