// One test per job of design.md's list, each driven through the player as a person would play.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class JobTests : GameTest
    {
        [Fact] // 1
        public void MenuShowsSavedProgressCreditsAndTheFinalSlide()
        {
            // Twenty completed challenge levels open Level20 and chapter 2 and bring up the final
            // slide. The 7 bought credits on top of the starting 10 give the balance of 17, and
            // ads_removed hides the Remove ads offer.
            Pref("challenge_levels_complete_amount", 20);
            Pref("purchased_credits_count", 7);
            Pref("ads_removed", 1);
            Start();
            string screen = Screen();
            Assert.Contains("button Level20: Level 20 | open", screen);
            Assert.DoesNotContain("Chapter2Locked", screen);
            Assert.Contains("text FinalSlideText", screen);
            Assert.Equal("17", Text("CreditBalance"));
            Assert.DoesNotContain("Remove ads", screen);
        }

        [Fact] // 2
        public void ClassicModeButtonStartsANewClassicGame()
        {
            NoTutorials();
            Start();
            // With the tutorials marked as started, ClassicMode goes straight into Level_1_Scene.
            // A classic game shows no level number, unlike a challenge level (test 3).
            string screen = Do("tap ClassicMode", "show");
            Assert.Equal("Level_1_Scene", SceneManager.GetActiveScene().name);
            Assert.Contains("button SpawnBlock1: ", screen);
            Assert.Contains("text Speed: 0", screen);
            Assert.DoesNotContain("text LevelNumber", screen);
            Assert.True(GameControl.GameManager.IsClassicMode);
        }

        [Fact] // 3
        public void OnlyAnOpenChallengeLevelStarts()
        {
            NoTutorials();
            Start();
            // With no level completed only Level1 is open: tapping Level2 leaves the menu as it
            // was, and with nothing saved there is no Continue button.
            Do("tap Level2");
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("button ContinueChallenge", Screen());
            string screen = Do("tap Level1", "show");
            Assert.Contains("text LevelNumber: 1", screen);
            Assert.Contains("text BlocksLeft: 10", screen);
            Assert.Contains("button LevelObjective: level 1 | Score 10000 points with 10 blocks", screen);
            // The size tag is checked on the component's raw text rather than on the printed
            // screen.
            Assert.Contains("<size=100%>", EngineHost.SceneObjects.Single(g => g.name == "ObjectiveText").GetComponent<TMPro.TMP_Text>().text);
            Assert.Contains("lives 3", screen);
        }

        [Fact] // 4
        public void DailyRewardOnceADayAndAVideoGiveCredits()
        {
            Start();
            // The 0.2 s wait lets the deferred reward answer arrive: 10 + 25 = 35. The reward then
            // shows as Redeemed with its button off, and a watched video adds 5 more, 35 -> 40.
            Assert.Contains("button DailyReward: Daily reward +25 | (Daily reward)", Do("tap GetCredits", "show"));
            Assert.Contains("text AdRewardText: You earned 25 Credits!", Do("tap DailyReward", "wait 0.2", "show"));
            Assert.Equal("35", Text("CreditBalance"));
            string screen = Do("tap CloseVideoRewardPopup", "tap GetCredits", "show");
            Assert.Contains("button DailyReward (off): Daily reward +25 | (Redeemed)", screen);
            Do("tap WatchVideo", "wait 0.2");
            Assert.Equal("40", Text("CreditBalance"));
        }

        [Fact] // 5
        public void UnpaidPurchaseShowsPurchaseFailed()
        {
            Start();
            // StoreStandIn.Pays is false from the constructor, so buying 60 credits fails and the
            // balance stays at the starting 10.
            string screen = Do("tap GetCredits", "tap Buy60Credits", "wait 0.2", "show");
            Assert.Contains("text PurchaseFailedPopUpText: Purchase failed", screen);
            Assert.Equal("10", Text("CreditBalance"));
        }

        [Fact] // 6
        public void SignInSyncsCloudProgressAndSignOutWipesIt()
        {
            // The cloud file for player-1 exists before start. Wait(3) lets sign-in and
            // synchronise, both answered on later frames, pull it in: 100 cloud credits + 10 =
            // 110, and 3 completed levels open Level4.
            File.WriteAllText(Path.Combine(Dir, "cloud-player-1.json"), "{\"purchased_credits_count\":100,\"challenge_levels_complete_amount\":3}");
            Start();
            Wait(3);
            Assert.Equal("110", Text("CreditBalance"));
            Assert.Contains("button Level4: Level 4 | open", Screen());
            Do("tap Settings", "tap ClassicLeaderboard", "wait 0.2");
            Assert.Contains("[GameServices] leaderboard classic_best_score:", Log.ToString());
            // Signing out wipes local progress: the balance falls back to the starting 10 and no
            // level counts as completed.
            Do("tap SignOut", "wait 3");
            Assert.Equal("10", Text("CreditBalance"));
            Assert.Equal(0, PlayerPrefs.GetInt("challenge_levels_complete_amount"));
        }

        [Fact] // 7
        public void RatePromptMuteAndBackButton()
        {
            // A saved best classic score of 1000 makes the game ask for a review shortly after
            // start and remember that the prompt was shown.
            Pref("best_score_classic_mode", 1000);
            Start();
            Wait(0.2f);
            Assert.Contains("[RateMyApp] review requested", Log.ToString());
            Assert.Equal(1, PlayerPrefs.GetInt("rate_the_game_popUp_viewed"));
            Assert.Contains("button Mute: Sound | (muted)", Do("tap Settings", "tap Mute", "show"));
            Assert.Equal(0f, AudioListener.volume);
            Do("tap RateGame");
            Assert.Contains("OpenURL: ", Log.ToString());
            // Back pressed on the main menu asks the engine to quit.
            Do("back");
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact] // 8
        public void ClassicBlockIsMovedDroppedFixedAndScored()
        {
            NoTutorials();
            Start();
            // Wait 3 lets the dropped block fall and become fixed before the score is read.
            Do("tap ClassicMode", "tap SpawnBlock1", "tap RotYPositive", "tap MoveLeft", "tap Drop", "wait 3");
            // Each part of the fixed block is worth 100; a 4-part block, for example, scores 400.
            // In a first game that score is also the saved best.
            string score = (Current.blockParts.Length * 100).ToString();
            Assert.Equal(score, Text("Score"));
            Assert.Equal(score, PlayerPrefs.GetInt("best_score_classic_mode").ToString());
            // y 0 is the floor layer, so the block rests on the floor.
            Assert.Equal(0, Current.GetLowestBlockPart().GetGlobalIndex().y);
            Assert.Contains("button SpawnBlock1: ", Screen());   // the next blocks are offered
        }

        [Theory] // 9
        [InlineData(0, 1, true)]
        [InlineData(5, 5, true)]   // replaying an earlier level adds nothing
        [InlineData(0, 1, false)]  // no transition material: the screen shows at once
        public void ReachingTheScoreOpensTheNextLevel(int completedBefore, int completedAfter, bool transition)
        {
            NoTutorials();
            Pref("challenge_levels_complete_amount", completedBefore);
            // Lowering the goal to 100 lets one dropped block finish level 1, since test 8 shows
            // any block scores at least 100. The completed count goes from 0 to 1 but stays 5 when
            // starting from 5, and the menu then opens Level(completed + 1).
            Config(1, c => c.ScoreToNextLevel = 100);
            Start();
            Do("tap Level1");
            // Clearing NextLevelAnim plays the level without transition material; the completion
            // screen must still appear.
            if (!transition) Gm._Materials.NextLevelAnim = null;
            Do("tap SpawnBlock1", "tap Drop", "wait 4");
            Assert.Contains("text NextLevelText: Level complete!", Screen());
            Assert.Equal(completedAfter, PlayerPrefs.GetInt("challenge_levels_complete_amount"));
            Do("tap NextLevelMainMenu");
            Assert.Contains("button Level" + (completedAfter + 1) + ": Level " + (completedAfter + 1) + " | open", Screen());
        }

        [Fact] // 10
        public void ChangeBlockAndUndoCostCreditsAndTheTimerChoosesABlock()
        {
            NoTutorials();
            Start();
            // Changing the offered blocks costs one credit (10 -> 9) and undoing the spawned block
            // costs another (9 -> 8). Both count in spent_credits_count, and the undo leaves the
            // three lowest layers empty again.
            Do("tap ClassicMode", "tap ChangeBlock");
            Assert.Equal("9", Text("Credits"));
            Do("tap SpawnBlock1", "tap Undo", "wait 1.5");
            Assert.Equal("8", Text("Credits"));
            Assert.Equal(0, Filled(0) + Filled(1) + Filled(2));
            Assert.Contains("button SpawnBlock1: ", Screen());
            Assert.Equal(2, PlayerPrefs.GetInt("spent_credits_count"));
            // With nothing chosen for 13 s, the selection timer spawns the first block by itself,
            // with every part set.
            Wait(13);   // nobody chooses: the selection timer spawns the first block
            Assert.DoesNotContain("button SpawnBlock1: ", Screen());
            Assert.True(Current.blockParts.All(p => p != null));
        }

        [Fact] // 11
        public void SavedClassicGameContinuesFromTheMenu()
        {
            NoTutorials();
            Start();
            Do("tap ClassicMode", "tap SpawnBlock1", "tap Drop", "wait 3");
            string score = Text("Score");
            int cubes = Filled(0) + Filled(1) + Filled(2);
            // Quit drops everything but the data folder, so the score and cubes after the restart
            // can only come from the saved game. Wait 2.5 lets the continued game load.
            string screen = Do("tap Pause", "tap Save", "show");
            Assert.Contains("text GameSavedText: Game saved", screen);
            Do("tap SavedToMenu");
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
            Quit();
            Start();
            Do("tap ClassicMode", "wait 2.5");
            Assert.Equal(score, Text("Score"));
            Assert.Equal(cubes, Filled(0) + Filled(1) + Filled(2));
        }

        [Fact] // 12
        public void GameOverContinuesAfterPaying()
        {
            NoTutorials();
            // With one block per level, the first drop ends the game. Credits run 10 + 25 daily
            // reward = 35, then 35 - 5 to continue = 30. The game-over screen shows the reward as
            // already redeemed.
            Config(1, c => c.MaxCountOfBlocks = 1);
            Start();
            Do("tap GetCredits", "tap DailyReward", "wait 0.2", "tap CloseVideoRewardPopup");
            string screen = Do("tap Level1", "tap SpawnBlock1", "tap Drop", "wait 2", "show");
            Assert.Contains("text GameOverTitle: Game over", screen);
            Assert.Contains("button GameOverDailyReward (off): Daily reward +25 | (Redeemed)", screen);
            Assert.Contains("button PayToContinue: Continue | (5 Credits)", screen);
            screen = Do("tap PayToContinue", "wait 3", "show");
            Assert.DoesNotContain("GameOverTitle", screen);
            Assert.Contains("text Credits: 30", screen);
            Assert.Contains("text BlocksLeft: 10", screen);
            Assert.Contains("button SpawnBlock1: ", screen);
        }

        [Fact] // 13
        public void FirstChallengeGameShowsTheTutorialAndFinishingMarksItDone()
        {
            // Without tutorial prefs, the first Level1 start offers the challenge tutorial. Four
            // TutorialRight pages lead to Play, and finishing sets tutorial_done and
            // challenge_tutorial_started.
            Start();
            Assert.Contains("button StartChallengeTutorial", Do("tap Level1", "show"));
            Do("tap StartChallengeTutorial", "wait 1");
            for (int i = 0; i < 4; i++) Do("tap TutorialRight", "wait 1.5");
            Do("tap ChallengeTutorialPlay", "wait 1");
            Assert.Equal(1, PlayerPrefs.GetInt("tutorial_done"));
            Assert.Equal(1, PlayerPrefs.GetInt("challenge_tutorial_started"));
            Assert.DoesNotContain("Tutorial", Screen());
            Do("tap SpawnBlock1", "wait 3");   // the level then plays: blocks fall by themselves
            // After the tutorial the block falls by itself within 3 s, so its index sits below the
            // level height.
            Assert.True(Current.FieldIndex.y < Gm.LevelConfig.Height);
        }

        [Fact] // 14
        public void BannerInTheLevelMusicFadesOnPauseAndSecondGiveUpShowsAnInterstitial()
        {
            NoTutorials();
            Start();
            Do("tap ClassicMode", "wait 1");
            Assert.Contains("[Ads] banner shown", Log.ToString());
            AudioSource music = Gm.levelAS;
            Assert.True(music.isPlaying);
            // Pausing fades the level music to volume 0 within 2 s.
            Do("tap Pause", "wait 2");
            Assert.Equal(0f, music.volume);
            // Only the second give-up without saving shows an interstitial, and it plays before
            // the menu loads. Right after the taps the level scene is still active; Wait(0.5) lets
            // the ad finish and the menu load.
            Do("tap BackToMenu", "tap GiveUpWithoutSave", "tap ClassicMode", "tap Pause", "tap BackToMenu", "tap GiveUpWithoutSave");
            Assert.Equal("Level_1_Scene", SceneManager.GetActiveScene().name);   // the ad plays first
            Wait(0.5f);
            Assert.Contains("[Ads] interstitial shown", Log.ToString());
            Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        }
    }
}
