/*
 * Holds compile-time constants: a BlockType enum numbering 21 piece shapes from 0 to 20, credit
 * amounts, the last challenge level number, string keys, and, under RuntimeConsts, animator and
 * shader property names plus text format patterns.
 */
namespace GameControl
{
    /// <summary>
    /// Numbering differs from BlockTypeForTutorial: Single is 18 here but 0 there, so casting an
    /// integer between the two enums does not keep the same shape.
    /// </summary>
    public enum BlockType
    {
        I_shape_h1 = 0,
        I_shape_h4 = 1,
        L_shape_112 = 2,
        L_shape_13 = 3,
        L_shape_31 = 4,
        L_shape_211 = 5,
        S_shape_h1 = 6,
        Z_shape_h1 = 7,
        SZ_shape_h2 = 8,
        SZ_shape_h3 = 9,
        T_shape_121 = 10,
        T_shape_13 = 11,
        T_shape_4 = 12,
        T_shape_31 = 13,
        Square_22 = 14,
        Square_4 = 15,
        Tripod_13 = 16,
        Tripod_31 = 17,
        Single = 18,
        L_shape_left = 19,
        L_shape_right = 20
    }

    public static class GameConstants
    {
        #region CREDITS
        /// <summary>
        /// Const values are copied into the code that uses them when that code compiles, so a
        /// change only takes effect where referencing code is rebuilt.
        /// </summary>
        internal const int StartCredits = 10;
        internal const int TutorialRewardCredits = 20;
        internal const int VideoAdReward = 5;
        internal const int DailyReward = 25;
        internal const int Add1Hp = 1;
        internal const int Add30Secs = 30;
        internal const int Add5Blocks = 10;
        #endregion

        internal const int LastChallengeLevelNumber = 20;

        #region PATHSTRINGS
        /// <summary>
        /// No two string values in this region are equal.
        /// </summary>
        internal const string BestScoreClassicModePathString = "best_score_classic_mode";
        internal const string TemporaryBestScoreClassicModePathString = "temporary_best_score_classic_mode";
        internal const string MuteOptionOnPathString = "mute_option_on";

        internal const string PopUpShowAfterTenLevel = "pop_up_show";
        internal const string RateTheGameViewedPathString = "rate_the_game_popUp_viewed";
        internal const string ChallengeModeUnlockedPathString = "challenge_mode_unlocked";
        internal const string ChallengeLevelsCompleteAmount = "challenge_levels_complete_amount";

        internal const string PurchasedCreditsCountPathString = "purchased_credits_count";
        internal const string SpentCreditsCountPathString = "spent_credits_count";

        internal const string ClassicTutorialStartedPathString = "classic_tutorial_started";
        internal const string ChallengeTutorialStartedPathString = "challenge_tutorial_started";

        internal const string TutorialDonePathString = "tutorial_done";
        internal const string TutorialRewardedPathString = "tutorial_rewarded";

        internal const string AutoLogInCalled = "auto_log_in_called";
        internal const string PlayerSignedInPathString = "player_signed_in";
        internal const string PlayerIdentifierPathString = "player_signed_name";

        internal const string LastDailyReclaimed = "last_daily_reward_reclaimed";

        internal const string AdsRemoved = "ads_removed";

        internal const string UnityRewardedAdPlacementId = "rewardedVideo";
        #endregion
    }
}

namespace RuntimeConsts
{
    public static class AnimKeys
    {
        public const string Enabled = "enabled";
    }
    public static class ShaderConst
    {
        /// <summary>
        /// These strings must match the property names declared in the shader exactly, leading
        /// underscore included.
        /// </summary>
        public const string Color = "_Color";
        public const string Emission = "_Emission";
    }
    public static class R
    {
        /// <summary>
        /// The placeholders appear out of order: string.Format(CreditsPattern, 7, 3) gives "Credits
        /// - 3 = &lt;b&gt;&lt;color=white&gt;7&lt;/color&gt;&lt;/b&gt;".
        /// </summary>
        public const string CreditsPattern = "Credits - {1} = <b><color=white>{0}</color></b>";
        /// <summary>
        /// Writes a fixed 0 where CreditsPattern has {1}, so only one argument is needed.
        /// </summary>
        public const string CreditsTutorialPattern = "Credits - 0 = <b><color=white>{0}</color></b>";
        /// <summary>
        /// Formatting with 4 and 20 gives "4 / 20".
        /// </summary>
        public const string Progress = "{0} / {1}";
        public const string InsufficientCredits = "<color=red>Insufficient credits</color>";
    }
}
