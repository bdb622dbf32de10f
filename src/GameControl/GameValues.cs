/*
 * Keeps the player's persistent state (saved-game files, challenge progress, classic scores,
 * credits, tutorial and option flags) in PlayerPrefs and mirrors most writes to the cloud
 * key-value store. It also rebuilds chapter and level unlock state from the single challenge level
 * count. GameValues is a singleton that survives scene loads, and its Start loads saved progress
 * for both modes. CallSyncCoroutine then initialises the cloud store, and on the first successful
 * synchronise ForceSync merges every tracked key, so counters keep the larger value and flags stay
 * set if either side has them. Most private setters are reached through the static Set, Add and
 * Decrease helpers. GameSignals holds shared signal objects for block and board events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VoxelBusters.NativePlugins;
using Network;
using UnityEngine;

#region SIGNALS
namespace GameControl
{
    /// <summary>
    /// Each field is one shared signal instance that publishers and listeners reference directly;
    /// readonly keeps any of them from being replaced after type initialisation.
    /// </summary>
    public static class GameSignals
    {
        public static readonly SignalsFramework.Signal BlockSpawned = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal BlockPlaced = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal RotatedBlockYNeg = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal BlockFrontMove = new SignalsFramework.Signal();

        public static readonly SignalsFramework.Signal UndoDone = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal ShuffleDone = new SignalsFramework.Signal();
        public static readonly SignalsFramework.Signal BlockAndScaleElementCreating = new SignalsFramework.Signal();
    }
}

#endregion

namespace GameControl
{
    public class GameValues : MonoBehaviour
    {
        #region DATA FIELDS

        /// <summary>
        /// Set in Awake; the saved-game members read their file names through it, so they need the
        /// singleton's Awake to have run first.
        /// </summary>
        internal static GameValues Instance;
        [Header("Saved file name for classic and challenge modes")]
        public string SavedFileNameClassicMode = "savedClassicMode";
        public string SavedFileNameChallengeMode = "savedChallengeMode";

        /// <summary>
        /// True when a file with the classic-mode name exists directly under
        /// Application.persistentDataPath, the same path DeleteClassicModeSavedGame builds.
        /// </summary>
        internal bool HasSavedGameClassicMode
        {
            get
            {
                if(System.IO.File.Exists(Application.persistentDataPath + "/" + Instance.SavedFileNameClassicMode))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same check as above, for the challenge-mode file name.
        /// </summary>
        internal bool HasSavedGameChallengeMode
        {
            get
            {
                if (System.IO.File.Exists(Application.persistentDataPath + "/" + Instance.SavedFileNameChallengeMode))
                {
                    return true;
                }

                return false;
            }
        }

        internal void DeleteClassicModeSavedGame()
        {
            DeleteSavedGame(Application.persistentDataPath + "/" + Instance.SavedFileNameClassicMode);
        }

        internal void DeleteChallengeModeSavedGame()
        {
            DeleteSavedGame(Application.persistentDataPath + "/" + Instance.SavedFileNameChallengeMode);
        }

        /// <summary>
        /// Skips the delete when the file is absent, so calling it with no save present does
        /// nothing.
        /// </summary>
        internal void DeleteSavedGame(string path)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }

        /// <summary>
        /// Cache for LevelsAmount; null until the first read fills it.
        /// </summary>
        private int? _levelsAmount;


        /// <summary>
        /// Начиная с открытой главы считает Пройденные главы
        /// потому что "последняя глава(LastChapter)" открыта всегда
        /// </summary>
        /// <value>The last opened chapter.</value>
        internal static int LastOpenedChapter
        {
            // Counts chapters that are open and not in development, then returns one less. For
            // example, chapters 0 to 2 open gives 2, and with none open the result is -1.
            get {
                var res = MenuScripts.MenuController.Instance.Chapters.Count(obj => obj.isOpenChapter && !obj.InDevelopment);
                Debug.Log("Opened chapters: "+res);
                return --res;
            }
        }

        /// <summary>
        /// Amount of levels completed in challenge mode
        /// </summary>
        internal static int ChallengeLevelsCompleted
        {
            get { 
                // A missing key is seeded with 0, so later reads and the cloud merge find an
                // existing local value.
                if (!PlayerPrefs.HasKey("challenge_levels_complete_amount")) {
                    PlayerPrefs.SetInt("challenge_levels_complete_amount", 0);
                }

                return PlayerPrefs.GetInt("challenge_levels_complete_amount");

            }
            private set
            {
                // Writes the cloud copy first, then the local one, then asks every non-null
                // chapter to reload from memory so the menu reflects the new count.
                NPBinding.CloudServices.SetLong("challenge_levels_complete_amount", value);
                PlayerPrefs.SetInt("challenge_levels_complete_amount",value);

                Debug.Log("Setting to value - "+value);
                foreach (ChapterValue chapter in MenuScripts.MenuController.Instance.Chapters)
                {
                    if (chapter != null)    
                        chapter.LoadSaveFromMemory();
                }

            }
        }

        internal static int ChallengeChaptersCompleted
        {
            get {
                // Integer division counts whole chapters only: 23 completed levels at 10 per
                // chapter gives 2.
                return ChallengeLevelsCompleted / LevelsPerChapter;
            }
        }

        internal static ChaptersData ChaptersDataObj
        {
            // Not cached: each read runs ChaptersInit, which also rewrites the open, visible and
            // completed flags on the menu's chapters before returning a fresh snapshot.
            get { return ChaptersInit(); }
        }

        internal static int BestScoreClassic
        {
            get
            {
                // Returns 0 when the key was never written, since PlayerPrefs.GetInt falls back to
                // 0.
                return PlayerPrefs.GetInt("best_score_classic_mode");
            }
            private set
            {
                NPBinding.CloudServices.SetLong("best_score_classic_mode", value);
                PlayerPrefs.SetInt("best_score_classic_mode", value);
            }
        }


        /// <summary>
        /// Highest reached score during not finished game in classic mode
        /// </summary>
        internal static int TemporaryBestScoreClassic
        {
            get
            {
                // Kept apart from BestScoreClassic so an unfinished run can record a high value
                // without overwriting the stored best.
                return PlayerPrefs.GetInt("temporary_best_score_classic_mode");
            }
            private set
            {
                NPBinding.CloudServices.SetLong("temporary_best_score_classic_mode", value);
                PlayerPrefs.SetInt("temporary_best_score_classic_mode", value);
            }
        }

        /// <summary>
        /// Indicates if Challenge Mode is open
        /// </summary>
        internal static bool ChallengeModeUnlocked
        {
            // Stored as 1 or 0; unlike most flags here it is local only and never written to the
            // cloud store.
            get { return PlayerPrefs.GetInt("challenge_mode_unlocked") == 1; }
            private set { PlayerPrefs.SetInt("challenge_mode_unlocked",value?1:0); }
        }

        internal static bool AutoLogInCalled
        {
            // Local-only flag with a public setter, stored as 1 or 0 and not part of the cloud
            // merge.
            get { return PlayerPrefs.GetInt("auto_log_in_called") == 1; }
            set { PlayerPrefs.SetInt("auto_log_in_called",value?1:0);}
        }

        internal static bool PlayerSignedIn
        {
            get { return PlayerPrefs.GetInt("player_signed_in") == 1; }
            set { PlayerPrefs.SetInt("player_signed_in",value?1:0);}
        }

        internal static bool RateTheGameViewed
        {
            // This and the following flags store 1 or 0 locally and mirror a bool to the cloud;
            // OnKeyValueStoreChanged merges each of them with OR.
            get { return PlayerPrefs.GetInt("rate_the_game_popUp_viewed") == 1; }
            private set
            {
                NPBinding.CloudServices.SetBool("rate_the_game_popUp_viewed", value);
                PlayerPrefs.SetInt("rate_the_game_popUp_viewed",value?1:0);
            }
        }

        internal static bool PopUpShowing
        {
            get { return PlayerPrefs.GetInt("pop_up_show") == 1; }
            private set
            {
                NPBinding.CloudServices.SetBool("pop_up_show", value);
                PlayerPrefs.SetInt("pop_up_show",value?1:0);
            }
        }

        internal static bool TutorialDone
        {
            get { return PlayerPrefs.GetInt("tutorial_done") == 1; }
            private set
            {
                NPBinding.CloudServices.SetBool("tutorial_done",value);
                PlayerPrefs.SetInt("tutorial_done",value?1:0);

            }
        }

        /// <summary>
        /// Read by Credits: while true, the tutorial bonus is part of the computed balance.
        /// </summary>
        private static bool TutorialRewarded
        {
            get { return PlayerPrefs.GetInt("tutorial_rewarded") == 1; }
            set
            {
                NPBinding.CloudServices.SetBool("tutorial_rewarded", value);
                PlayerPrefs.SetInt("tutorial_rewarded",value?1:0);

            }
        }

        internal static bool ChallengeTutorialStarted
        {
            get { return PlayerPrefs.GetInt("challenge_tutorial_started") == 1; }
            private set
            {
                NPBinding.CloudServices.SetBool("challenge_tutorial_started",value);
                PlayerPrefs.SetInt("challenge_tutorial_started",value?1:0);

            }
        }

        internal static bool ClassicTutorialStarted
        {
            get { return PlayerPrefs.GetInt("classic_tutorial_started") == 1; }
            private set
            {
                NPBinding.CloudServices.SetBool("classic_tutorial_started",value);
                PlayerPrefs.SetInt("classic_tutorial_started",value?1:0);

            }
        }

        /// <summary>
        /// Public setter writes both stores directly; SetAdsRemoved is the guarded path that also
        /// updates the menu button.
        /// </summary>
        internal static bool AdsRemoved
        {
            get { return PlayerPrefs.GetInt("ads_removed") == 1; }
            set
            {
                NPBinding.CloudServices.SetBool("ads_removed",value);
                PlayerPrefs.SetInt("ads_removed", value?1:0);
            }
        }

        /// <summary>
        /// "OFF" mute by default
        /// "ON" when user press to mute button
        /// Saving - if for some reason (crash, desktop out, button clicked etc.) user left the game
        /// </summary>
        /// <value><c>true</c> if mute; otherwise, <c>false</c>.</value>
        internal static bool Mute
        {
            get { return PlayerPrefs.GetInt("mute_option_on") == 1; }
            set
            {
                NPBinding.CloudServices.SetBool("mute_option_on",value);
                PlayerPrefs.SetInt("mute_option_on",value?1:0);
            }
        }

        internal static int Credits
        {
            // The balance is never stored. It is rebuilt on every read from two counters, e.g.
            // with a start value of 10, a tutorial bonus of 20, 15 purchased and 5 spent, it gives
            // 40.
            get
            {
                // Add 10 credits(coins) by default
                var amount = GameConstants.StartCredits;

                //if tutorial was played and App was restarted
                if (TutorialRewarded)
                {
                    //default 20 coins after tutorial from rate a game and "persistence coin reward for witnessing a tutorial"
                    amount += GameConstants.TutorialRewardCredits;
                }

                //coins purchased minus coins spent
                amount += PurchasedCreditsCount - SpentCreditsCount;

                return amount;
            }
            private set
            {
                // Turns the requested balance into a delta. Raising 40 to 45 adds 5 to the
                // purchased counter, lowering 40 to 38 adds 2 to the spent counter, and an equal
                // value adds 0 to spent. Two separate counters let the cloud merge take the larger
                // of each without losing purchases or spends.
                if(value > Credits) {
                    int bonus = value - Credits;
                    PurchasedCreditsCount += bonus;
                } else {
                    int spent = Credits - value;
                    SpentCreditsCount += spent;
                }
            }
        }

        /// <summary>
        /// Counts all gems purchased so far
        /// </summary>
        /// <value>The credits count.</value>
        private static int PurchasedCreditsCount
        {
            get { return PlayerPrefs.GetInt("purchased_credits_count"); }
            set
            {
                NPBinding.CloudServices.SetLong("purchased_credits_count",value);
                PlayerPrefs.SetInt("purchased_credits_count",value);
            }
        }
            

        private static int SpentCreditsCount
        {
            get { return PlayerPrefs.GetInt("spent_credits_count"); }
            set
            {
                NPBinding.CloudServices.SetLong("spent_credits_count",value);
                PlayerPrefs.SetInt("spent_credits_count",value);
            }
        }

        /// <summary>
        /// Gets the levels amount.
        /// </summary>
        /// <value>The levels amount.</value>
        internal int LevelsAmount
        {
            get
            {
                // Summed once from the chapter snapshot and then cached, so later changes to
                // chapter level lists are not reflected.
                if (_levelsAmount.HasValue)
                {
                    return _levelsAmount.Value;
                }
                else 
                {
                    ChaptersData cd = ChaptersDataObj;

                    int amount = cd.ChaptersLst.Sum(ch => ch.LevelsLst.Count);
                    _levelsAmount = amount;

                    return amount;
                }
            }
        }

        /// <summary>
        /// Last daily reward received date of the user;
        /// returns *default* if nothing was reclaimed
        /// </summary>
        /// <value>The last daily reward date.</value>
        internal static DateTime LastDailyRewardDate
        {
            get
            {
                var defaultDate = new DateTime();

                // A missing key yields default(DateTime), i.e. DateTime.MinValue, which stands for
                // "never claimed".
                if (!PlayerPrefs.HasKey("last_daily_reward_reclaimed"))
                {
                    return defaultDate;
                }

                var strDate = PlayerPrefs.GetString("last_daily_reward_reclaimed");
                DateTime parsedDate;

                try
                {
                    // FMT keeps seven fractional digits, so a value written by the setter parses
                    // back to the same ticks; AssumeLocal marks the result as local time.
                    parsedDate = DateTime.ParseExact(strDate, FMT, 
                        CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
                }
                catch (Exception)
                {
                    Debug.LogWarning("GameValues:: Cannot parse retrieved LastDailyReward date, returning default");
                    // A malformed stored string is treated the same as a missing one.
                    return new DateTime();
                }

                return parsedDate;
            }
            set
            {
                // Uses the same FMT as the getter, and the same string is written to both the
                // cloud and local stores.
                var strDate = value.ToString(FMT);

                NPBinding.CloudServices.SetString("last_daily_reward_reclaimed", strDate);
                PlayerPrefs.SetString("last_daily_reward_reclaimed", strDate);
            }
        }

        #endregion


        private const string FMT = "yyyy-MM-dd HH:mm:ss.fffffff";

        /// <summary>
        /// Maps the level count to chapters.
        /// </summary>
        public const int LevelsPerChapter = 10;
        public const int TotalLevelsAvailable = 20;

        #region METHODS

        /// <summary>
        /// First instance wins: a duplicate, such as one created by reloading a scene, destroys its
        /// own GameObject and returns before touching Instance.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
            Instance = this;
        }

        void Start()
        {
            // Runs in Start, after Awake has set Instance, so the loaders can reach the
            // singleton's saved-file names.
            GameProgress.LoadClassicMode();
            GameProgress.LoadChallengeMode();
        }

        internal void CallSyncCoroutine()
        {
            // Coroutines need a running MonoBehaviour, so static callers start the sync through
            // the singleton.
            StartCoroutine(SyncCoroutine());
        }

        /// <summary>
        /// Handlers are attached before Initialise and Synchronise so the completion and
        /// external-change events are observed. The end-of-frame wait gives initialisation one
        /// frame before the sync request.
        /// </summary>
        internal IEnumerator SyncCoroutine()
        {
            //Set Completion event, so that you get a message, when all the data has been synced from cloud. consider
            //this method when you need to call “NPBinding.CloudServices.GetInt” API to retrieve some Int value from cloud
            CloudServices.KeyValueStoreDidSynchroniseEvent += OnKeyValueStoreDidSynchronise;

            //Set responce event to OnKeyValueStoreChanged. It will be called when Value for key(s) changes externally due to multi-device sync.
            CloudServices.KeyValueStoreDidChangeExternallyEvent += OnKeyValueStoreChanged;

            //you need to call this Initialise method, before you perform any operation. Should be called when your game starts
            NPBinding.CloudServices.Initialise();

            //wait for cloud data to be initialized properly
            yield return Utility.Wait.EOFFrame;

            //call PlayCloudService sync, in order to get values from server for keys
            NPBinding.CloudServices.Synchronise();
        }
                
        private static void OnKeyValueStoreDidSynchronise(bool success)
        {
            // If Play Games has finished initialising but the user is not authenticated, local
            // PlayerPrefs are cleared and the merge is skipped; the handler stays subscribed in
            // that case.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated && PlayGamesPlatformFunctions.Instance.InitDone)
            {
                MenuScripts.MenuController.ClearPlayerPrefs();
                return;
            }

            // Unsubscribing before ForceSync makes the full merge run once per subscription; later
            // cloud changes arrive through OnKeyValueStoreChanged instead.
            CloudServices.KeyValueStoreDidSynchroniseEvent -= OnKeyValueStoreDidSynchronise;
            ForceSync();
        }


        /// <summary>
        /// Sync with google play service
        /// </summary>
        /// <param name="reason">Reason.</param>
        /// <param name="changedKeys">Changed keys.</param>
        private static void OnKeyValueStoreChanged(eCloudDataStoreValueChangeReason reason, string[] changedKeys)
        {
            // Same unauthenticated guard as the synchronise handler: local prefs are cleared and
            // nothing is merged.
            if (!NPBinding.GameServices.LocalUser.IsAuthenticated && PlayGamesPlatformFunctions.Instance.InitDone)
            {
                MenuScripts.MenuController.ClearPlayerPrefs();
                return;
            }

            // Check if changedKeys array is null - ie some error has occured
            if (changedKeys == null)
                return;

            // Iterate through all the changed keys
            foreach (var key in changedKeys)
            {
                // Merge rules per key: counters keep the larger of the cloud and local values, and
                // flags are OR-ed. Each result is written back through its setter, which updates
                // both stores. Keys with no matching case are skipped.
                switch (key)
                {
                    case "best_score_classic_mode":
                        // Example: cloud 1200 and local 950 write 1200 to both stores; a missing
                        // local key takes the cloud value.
                        var prevBestScore = (int) NPBinding.CloudServices.GetLong("best_score_classic_mode");

                        if (PlayerPrefs.HasKey("best_score_classic_mode"))
                        {
                            var bestScore = PlayerPrefs.GetInt("best_score_classic_mode");
                            BestScoreClassic = prevBestScore >= bestScore ? prevBestScore : bestScore;
                        }
                        else
                        {
                            BestScoreClassic = prevBestScore;
                        }

                        break;

                    case "mute_option_on":
                        // Only the local value is kept. It is written back through Mute, which
                        // pushes it to the cloud, replacing the remote value.
                        if (PlayerPrefs.HasKey("mute_option_on"))
                        {
                            Mute = PlayerPrefs.GetInt("mute_option_on") == 1 ? true : false;
                        }
                        break;

                    case "challenge_levels_complete_amount":
                        var prevLevelsCompletedNum = (int) NPBinding.CloudServices.GetLong("challenge_levels_complete_amount");

                        if (PlayerPrefs.HasKey("challenge_levels_complete_amount"))
                        {
                            var currentLevelsCompletedNum = PlayerPrefs.GetInt("challenge_levels_complete_amount");
                            // Taking the larger value means a device with less progress never
                            // lowers the count; the setter also makes each chapter reload.
                            ChallengeLevelsCompleted = prevLevelsCompletedNum >= currentLevelsCompletedNum
                                ? prevLevelsCompletedNum
                                : currentLevelsCompletedNum;
                        }
                        else
                        {
                            ChallengeLevelsCompleted = prevLevelsCompletedNum;
                        }
                        break;

                    case "purchased_credits_count":
                        var prevPurchaseVal = (int) NPBinding.CloudServices.GetLong("purchased_credits_count");

                        if (PlayerPrefs.HasKey("purchased_credits_count"))
                        {
                            var currentPurchaseVal = PlayerPrefs.GetInt("purchased_credits_count");
                            // Example: 30 purchased in the cloud and 25 locally gives 30. Spends
                            // follow the same rule, so Credits becomes the start amount plus any
                            // bonus plus the higher purchase count minus the higher spend count.
                            PurchasedCreditsCount = prevPurchaseVal >= currentPurchaseVal
                                ? prevPurchaseVal
                                : currentPurchaseVal;
                        }
                        else
                        {
                            PurchasedCreditsCount = prevPurchaseVal;
                        }
                        break;

                    case "spent_credits_count":
                        var prevSpentVal = (int) NPBinding.CloudServices.GetLong("spent_credits_count");

                        if (PlayerPrefs.HasKey("spent_credits_count"))
                        {
                            var currentSpentVal = PlayerPrefs.GetInt("spent_credits_count");
                            SpentCreditsCount = prevSpentVal >= currentSpentVal ? prevSpentVal : currentSpentVal;
                        }
                        else
                        {
                            SpentCreditsCount = prevSpentVal;
                        }
                        break;

                    case "classic_tutorial_started":

                        var prevStartedVal = ((int) NPBinding.CloudServices.GetLong("classic_tutorial_started")) == 1;

                        if (PlayerPrefs.HasKey("classic_tutorial_started"))
                        {
                            var currentStartedVal = PlayerPrefs.GetInt("classic_tutorial_started") == 1;
                            // Once true on either side, the flag stays true on both.
                            ClassicTutorialStarted = prevStartedVal || currentStartedVal;
                        }
                        else
                        {
                            ClassicTutorialStarted = prevStartedVal;
                        }

                        break;

                    case "rate_the_game_popUp_viewed":

                        var rateTheGamePrev = NPBinding.CloudServices.GetBool("rate_the_game_popUp_viewed");
                        // A flag absent locally counts as false, so the cloud value alone decides.
                        var rateTheGame = false;

                        if (PlayerPrefs.HasKey("rate_the_game_popUp_viewed"))
                        {
                            rateTheGame = PlayerPrefs.GetInt("rate_the_game_popUp_viewed") == 1;
                        }

                        RateTheGameViewed = rateTheGamePrev || rateTheGame;
                        break;

                    case "challenge_tutorial_started":

                        var prevStartedValChallenge = ((int) NPBinding.CloudServices.GetLong("challenge_tutorial_started")) == 1;

                        if (PlayerPrefs.HasKey("challenge_tutorial_started"))
                        {
                            var currentStartedValChallenge = PlayerPrefs.GetInt("challenge_tutorial_started") == 1;
                            ChallengeTutorialStarted = prevStartedValChallenge || currentStartedValChallenge;
                        }
                        else
                        {
                            ChallengeTutorialStarted = prevStartedValChallenge;
                        }

                        break;

                    case "tutorial_done":

                        var prevDoneVal = ((int) NPBinding.CloudServices.GetLong("tutorial_done")) == 1;

                        if (PlayerPrefs.HasKey("tutorial_done"))
                        {
                            var currentDoneVal = PlayerPrefs.GetInt("tutorial_done") == 1;
                            TutorialDone = prevDoneVal || currentDoneVal;
                        }
                        else
                        {
                            TutorialDone = prevDoneVal;
                        }

                        break;

                    case "tutorial_rewarded":

                        var prevRewardedVal = ((int) NPBinding.CloudServices.GetLong("tutorial_rewarded")) == 1;

                        if (PlayerPrefs.HasKey("tutorial_rewarded"))
                        {
                            var currentRewardedVal = PlayerPrefs.GetInt("tutorial_rewarded") == 1;
                            // Setting TutorialRewarded to true also adds the tutorial bonus to the
                            // computed Credits.
                            TutorialRewarded = prevRewardedVal || currentRewardedVal;
                        }
                        else
                        {
                            TutorialRewarded = prevRewardedVal;
                        }

                        break;
                        
                    case "pop_up_show":

                        var prevPopUpVal = NPBinding.CloudServices.GetBool("pop_up_show");
                        var popUpVal = false;

                        if (PlayerPrefs.HasKey("pop_up_show"))
                        {
                            popUpVal = PlayerPrefs.GetInt("pop_up_show") == 1;
                        }

                        PopUpShowing = prevPopUpVal || popUpVal;
                        break;

                    case "last_daily_reward_reclaimed":

                        var prevVal = NPBinding.CloudServices.GetString("last_daily_reward_reclaimed");

                        // The cloud date is copied only when it is non-empty and a local date
                        // already exists. It replaces the local string without comparing dates and
                        // is not written back to the cloud.
                        if(!string.IsNullOrEmpty(prevVal)) 
                        {

                            if (PlayerPrefs.HasKey("last_daily_reward_reclaimed"))
                            {
                                PlayerPrefs.SetString("last_daily_reward_reclaimed", prevVal);
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Treats every listed key as changed, so the first sync merges the whole set. It then
        /// passes the merged best classic score to PlayGamesPlatformFunctions.SendNewHighScore.
        /// </summary>
        private static void ForceSync() 
        {
            OnKeyValueStoreChanged(eCloudDataStoreValueChangeReason.INITIAL_SYNC_CHANGE, new[] { "best_score_classic_mode",
                "mute_option_on","rate_the_game_popUp_viewed","challenge_levels_complete_amount","purchased_credits_count",
                "spent_credits_count","classic_tutorial_started","challenge_tutorial_started",
                "tutorial_done", "tutorial_rewarded", "pop_up_show", "last_daily_reward_reclaimed", 
                "ads_removed"
            });

            PlayGamesPlatformFunctions.SendNewHighScore(BestScoreClassic);
        }

        internal static void SetPopUpShow()
        {
            PopUpShowing = true;
        }

        internal static void SetClassicBestScore(int score)
        {
            // Overwrites the stored best without comparing, so the caller decides whether the
            // score is higher.
            BestScoreClassic = score;
        }

        internal static void SetClassicTemporaryBestScore(int score)
        {
            TemporaryBestScoreClassic = score;
        }

        internal static void SetRateTheGameViewed()
        {
            RateTheGameViewed = true;
        }

        internal static void SetChallengeModeUnlocked()
        {
            ChallengeModeUnlocked = true;
        }

        internal static void SetTutorialRewarded()
        {
            // Does nothing once the tutorial is marked done, so the bonus has to be granted before
            // SetTutorialCompleted is called.
            if (TutorialDone) return;
            TutorialRewarded = true;
        }

        internal static void SetAdsRemoved()
        {
            // Repeated calls return early, so the menu button update and the log happen only on
            // the first purchase.
            if(AdsRemoved) { 
                return;
            }

            AdsRemoved = true;

            MenuScripts.MenuController.Instance.OffButtonRemoveAdsIfAdsRemoved();


            Debug.Log("Ads removed buy!");
        }

        /// <summary>
        /// Derives unlock state from ChallengeLevelsCompleted alone. It first writes open, visible
        /// and completed flags onto the menu controller's chapters and levels, then copies them
        /// into a new ChaptersData. Apart from the reset of the next chapter's levels, flags are
        /// only ever set to true here.
        /// </summary>
        private static ChaptersData ChaptersInit() 
        {
            var controller = MenuScripts.MenuController.Instance;

            for (var i=0;i<controller.Chapters.Count;i++) 
            {
                var chapter = controller.Chapters[i];

                // Chapter i opens once at least i whole chapters are complete and it is not in
                // development. The next chapter is made visible and opens only if it is
                // complete-eligible and not in development.
                if (ChallengeChaptersCompleted >= i && !chapter.InDevelopment)
                {
                    chapter.isOpenChapter = true;
                    chapter.isVisibleChapter = true;


                    if(i+1 < controller.Chapters.Count)
                    {
                        // The following chapter is made visible on the map even when it stays
                        // locked.
                        controller.Chapters[i + 1].isVisibleChapter = true;
                        //откроется если не в разработке
                        if (!controller.Chapters[i + 1].InDevelopment && ChallengeChaptersCompleted >= i+1)
                        {
                            controller.Chapters[i + 1].isOpenChapter = true;
                            // Resets the next chapter's levels so only its first level is open.
                            // This runs before iteration i+1, whose level loop then reopens any
                            // levels already completed in that chapter.
                            controller.Chapters[i + 1].LevelsLst.ForEach( 
                                obj => { obj.isLevelOpen = obj.isFirstLvl; });
                        }
                    }
                }

                for(var j=0;j<chapter.LevelsLst.Count;j++) 
                {
                    // Levels completed within this chapter equal ChallengeLevelsCompleted − i ×
                    // LevelsPerChapter. With 13 completed, chapter 0 has all its levels marked
                    // completed, chapter 1 gets j = 0..2 completed and level 3 opened as the next
                    // one. Later chapters get a negative count and are left unchanged.
                    if (ChallengeLevelsCompleted - i * LevelsPerChapter > j)
                    {
                        chapter.LevelsLst[j].isLevelOpen = true;
                        chapter.LevelsLst[j].isLevelCompleted = true;

                        if(j+1<chapter.LevelsLst.Count) {
                            chapter.LevelsLst[j + 1].isLevelOpen = true;
                        }

                        continue;
                    }
                }
            }

            // Snapshot copy of the controller's chapters. BestScore is not set here, so it stays 0
            // in the result.
            var newChaptersData = new ChaptersData();
            controller.Chapters.ForEach(chapter => {
                
                var cd = new ChapterData()
                {
                    ChapterNum = chapter.chapterNum,
                    IsVisibleChapter = chapter.isVisibleChapter,
                    IsCompletedChapter = chapter.isChapterCompleted,
                    IsOpenChapter = chapter.isOpenChapter,
                    LevelsLst = new List<LevelData>()
                };

                chapter.LevelsLst.ForEach(o => {

                    var ld = new LevelData()
                    {
                        LevelNum = o.levelNum,
                        IsLastLvl = o.isLastLvl,
                        IsLevelCompleted = o.isLevelCompleted,
                        IsFirstLvl = o.isFirstLvl,
                        IsLevelOpen = o.isLevelOpen
                    };

                    cd.LevelsLst.Add(ld);

                });

                // добавляем Chapter из Controller в Data 
                newChaptersData.ChaptersLst.Add(cd);
            });

            return newChaptersData;
        }

        internal static void Decrease_Credits(int value)
        {
            // Goes through the Credits setter, which records the drop in the spent counter rather
            // than storing a balance.
            Credits -= value;
        }
        internal static void AddCredits(int value)
        {
            // Recorded by the Credits setter as a rise in the purchased counter.
            Credits += value;
        }

        internal static void SetClassicTutorialStartCompleted()
        {
            ClassicTutorialStarted = true;
        }

        internal static void SetChallengeTutorialStartCompleted()
        {
            ChallengeTutorialStarted = true;
        }

        internal static void SetTutorialCompleted()
        {
            TutorialDone = true;
        }
        #endregion

        /// <summary>
        /// Counts a win only when the finished level's LevelNum is at or beyond the current
        /// completed count, so replaying an earlier level does not advance progress. For example,
        /// with 5 completed, LevelNum 5 raises the count to 6, while LevelNum 3 leaves it at 5.
        /// </summary>
        internal static void LevelCompleted()
        {
            GameManager gmi = GameManager.Instance;

            // ChapterNumber and LevelNumber are each shifted down by 1 before the lookup. Reading
            // ChaptersDataObj here re-runs ChaptersInit.
            ChapterData chapter = ChaptersDataObj.ChaptersLst[gmi.LevelConfig.ChapterNumber - 1];
            LevelData level = chapter.LevelsLst.Find(data => data.LevelNum == gmi.LevelConfig.LevelNumber-1);

            if (level.LevelNum >= ChallengeLevelsCompleted)
            {
                ChallengeLevelsCompleted += 1;
            }

        }

    }

    #region DATA CLASSES


    /// <summary>
    /// Contains all serializable data on chapters and levels
    /// </summary>
    [Serializable]
    public class ChaptersData
    {
        /// <summary>
        /// List of chapters - Serializable version
        /// </summary>
        /// <value>The chapters.</value>
        public List<ChapterData> ChaptersLst = new List<ChapterData>();
    }

    /// <summary>
    /// One chapter's flags and levels, as copied by ChaptersInit from the menu controller.
    /// </summary>
    [Serializable]
    public class ChapterData 
    {
        /// <summary>
        /// Num of chapter - fro 0 to end
        /// </summary>
        /// <value>The chapter number.</value>
        public int ChapterNum;

        /// <summary>
        /// Does it visible on map?
        /// </summary>
        /// <value><c>true</c> if this instance is visible chapter; otherwise, <c>false</c>.</value>
        public bool IsVisibleChapter;

        /// <summary>
        /// Is Chapter is open(?)
        /// </summary>
        public bool IsOpenChapter;

        /// <summary>
        /// Is there any levels left in this chapter?
        /// </summary>
        public bool IsCompletedChapter;

        /// <summary>
        /// List of levels available in the chapter
        /// </summary>
        public List<LevelData> LevelsLst = new List<LevelData>();
    }
        
    /// <summary>
    /// One level's flags, as copied by ChaptersInit from the matching menu-controller level.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        /// <summary>
        /// Number of current level
        /// </summary>
        public int LevelNum;

        /// <summary>
        /// Preview for easier time
        /// </summary>
        public int BestScore;

        /// <summary>
        /// For blocked and open level
        /// Didn't played and got to this level by next level button - IsLevelOpen = true;
        /// </summary>
        public bool IsLevelOpen;

        /// <summary>
        /// Player been there and won
        /// </summary>
        public bool IsLevelCompleted;

        /// <summary>
        /// You can easily track this level is any free space left in chapter
        /// </summary>
        public bool IsLastLvl;

        /// <summary>
        /// First lvl? it's
        /// </summary>
        public bool IsFirstLvl;
    }
        
    #endregion
}
