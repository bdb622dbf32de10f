/*
 * Declares shared enumerations and one constant holder: tutorial block shapes, color sets, debug
 * event names, game-over causes, reward kinds and two leaderboard id strings.
 */
using System;
/// <summary>
/// Explicit values 0 to 7 fix the integer for each shape, so stored or cast numbers keep their
/// meaning if members are reordered.
/// </summary>
public enum BlockTypeForTutorial
{
    Single = 0,
    Square4 = 1,
    S_Shape_h1 = 2,
    L_Shape_13 = 3,
    L_Shape_112 = 4,
    T_Shape_31 = 5,
    Tripod_13 = 6,
    L_Shape_H4 = 7
}
public enum COLORS
{
    /// <summary>
    /// With no explicit values, Red is 0 and each member is one more, so None is 9 and Black is 10;
    /// inserting a member shifts every later number.
    /// </summary>
    Red, Green, Blue, Yellow, Orange, Purple, Pink, Brown, Turquoise, None, Black
};
public enum ColorsForBackgroundInClassicMode
{
    Color1 = 0,
    Color2 = 1,
    Color3 = 2,
    Color4 = 3,
    Color5 = 4,
    Color6 = 5,
    Color7 = 6,
    Color8 = 7,
    Color9 = 8,
    Color10 = 9,
    Color11 = 10,
    Color12 = 11,
    Color13 = 12,
    Color14 = 13,
    Color15 = 14,
}

/// <summary>
/// Numbered implicitly from 0 in declaration order.
/// </summary>
public enum DebugEvent
{
    BTN_MOV_FRONT,
    BTN_MOV_BACK,
    BTN_MOV_LEFT,
    BTN_MOV_RIGHT,
    BTN_ROT,
    BTN_UNDO,
    BTN_REFRESH,
    BTN_DROP,
    LAYER_CLEAR,
    LEVEL_START,
    BTN_PAUSE,
    BTN_RESUME,
    GAME_OVER,
    BTN_GIVE_UP,
    LOAD_DATA,
    CREATE_DATA,
    SAVE_LEVELS_DATA,
    SAVE_CREDITS_DATA,
    SAVE_CLASSIC_BEST_SCORE,
    SAVE_CHALLENGE_BEST_SCORE
}
public static class GPGSIds
{
    public const string leaderboard_best_score = "YOUR_LEADERBOARD_BEST_SCORE_ID";
    public const string leaderboard_highest_level_completed = "YOUR_LEADERBOARD_HIGHEST_LEVEL_COMPLETED_ID";
}
public enum GameOverReason
{
    TIME_IS_OUT,
    BLOCK_IS_ABOVE_BORDER,
    BLOCKS_OVER,
    LIFE_ENDED
}
public enum RewardBtn
{
    Reward = 0,
    NotReward = 1
}
[Serializable]
public enum RewardType
{
    SimpleVideo = 0,
    DailyReward = 1
}
