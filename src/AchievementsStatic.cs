/*
 * Shared vocabulary for the game. Enums name the states of the game loop, player, rope, menus,
 * dialogs, pickups and effects, and string constants hold achievement and leaderboard identifiers
 * and the version label. None of these types hold data or behaviour; other code switches on their
 * members or passes them around. Members carry no explicit values, so each takes its position in
 * its declaration counting from zero, and the first member is what an unset field of that enum
 * holds.
 */
using UnityEngine;

/// <summary>
/// Explicitly backed by int, so each achievement equals its position, from 0 to 16. Inserting or
/// reordering members changes the number of every later member and of any value stored as that int.
/// </summary>
public enum Achievements : int
{
    Swing_5_Games,
    Swing_100_Games,
    Swing_1000_Games,
    Swing_100000_Landings,
    Swing_10_Points,
    Swing_20_Points,
    Swing_30_Points,
    Swing_40_Points,
    Swing_50_Points,
    Swing_100_Diamonds,
    Swing_1000_Diamonds,
    Swing_10000_Diamonds,
    Swing_Minus_100_Diamonds,
    Swing_10_Characters,
    Swing_20_Characters,
    Swing_30_Characters,
    Swing_Whoops
}

/// <summary>
/// These identifiers are listed in a different order from the Achievements members, so any pairing
/// between the two must go by name, not by position.
/// </summary>
public static class GooglePlayConstants
{
    public const string achievement20Characters = "ACHIEVEMENT_ID_20_CHARACTERS";
    public const string achievement50Points = "ACHIEVEMENT_ID_50_POINTS";
    public const string achievement30Characters = "ACHIEVEMENT_ID_30_CHARACTERS";
    public const string achievement40Points = "ACHIEVEMENT_ID_40_POINTS";
    public const string achievement10000Diamonds = "ACHIEVEMENT_ID_10000_DIAMONDS";
    public const string achievement30Points = "ACHIEVEMENT_ID_30_POINTS";
    public const string achievement10Points = "ACHIEVEMENT_ID_10_POINTS";
    public const string achievement1000Games = "ACHIEVEMENT_ID_1000_GAMES";
    public const string achievement100000Landings = "ACHIEVEMENT_ID_100000_LANDINGS";
    public const string achievement1000Diamonds = "ACHIEVEMENT_ID_1000_DIAMONDS";
    public const string achievement100Games = "ACHIEVEMENT_ID_100_GAMES";
    public const string achievement5Games = "ACHIEVEMENT_ID_5_GAMES";
    public const string achievement100Diamonds = "ACHIEVEMENT_ID_100_DIAMONDS";
    public const string achievementWhoops = "ACHIEVEMENT_ID_WHOOPS";
    public const string achievement20Points = "ACHIEVEMENT_ID_20_POINTS";
    public const string achievement10Characters = "ACHIEVEMENT_ID_10_CHARACTERS";
    public const string leaderboardScore = "LEADERBOARD_ID_SCORE";
}

public enum DialogUnlockStates
{
    Idle,
    Swinging,
    Landed
}

public enum ControlMethods
{
    PressAndHold,
    Tap
}

public enum FreeGiftStates
{
    ReadyForOpening,
    Waiting
}

/// <summary>
/// None comes first, so an unset field of this type holds None rather than any button.
/// </summary>
public enum GameOverExtraButtons
{
    None,
    FreeGift,
    Gift,
    WatchVideo,
    VideoReward,
    Unlock,
    Facebook,
    Rate,
    NextFreeGift,
    ToGo
}

public enum GameOverMenuStates
{
    Closed,
    Opening,
    Open,
    Closing,
    FreeGift
}

public enum DiamondStates
{
    Idle,
    Disappearing,
    Dropping,
    Done
}

public enum ScoreMarkerStates
{
    Delay,
    Appearing,
    Idle,
    Hiding,
    Done
}

/// <summary>
/// Underlying values follow declaration order, from Idle at 0 to Game_Over at 6. Any numeric
/// comparison between states therefore ranks them by this order.
/// </summary>
public enum GameStates
{
    Idle,
    Landed,
    Prep_Platforms,
    Waiting,
    Roping,
    Swinging,
    Game_Over
}

public enum PlayerStates
{
    Idle,
    Shifting,
    Roping,
    Swinging,
    Landed,
    Crashed,
    Walked_Off
}

public enum RopeStates
{
    Idle,
    Roping,
    Swinging,
    Removing
}

public enum ToGoTypes
{
    None,
    TimeUntilNextFreeGift,
    DiamondsUntilNextCharacterUnlock
}

public enum SocialManagerMode
{
    Make_New_Screenshot,
    Wait_For_Screenshot
}

public enum SocialManagerStates
{
    Idle,
    Waiting_For_Screenshot,
    Sharing,
    Done
}

public enum Leaderboards
{
    Best_Score
}

public enum LeaderboardPlayerScopes
{
    Global,
    Friends
}

/// <summary>
/// None precedes Loading, so an unset field reads as not started rather than as in progress or
/// failed.
/// </summary>
public enum ScoreLoadStates
{
    None,
    Loading,
    Loaded,
    Failed
}

/// <summary>
/// Same layout as ScoreLoadStates: None is the default, ahead of Posting, Posted and Failed.
/// </summary>
public enum ScorePostStates
{
    None,
    Posting,
    Posted,
    Failed
}

public enum PageTypes
{
    GamePage
}

public enum DialogAnimations
{
    GrowShrinkAlpha,
    SlideUp
}

public enum FSpacerType
{
    Horizontal,
    Vertical
}

/// <summary>
/// There are 29 easing choices. Any table or array indexed by these values must list its entries in
/// this same order.
/// </summary>
public enum EaseMethods
{
    easeMethodLinear,
    easeMethodFixed,
    easeMethodInQuad,
    easeMethodOutQuad,
    easeMethodInOutQuad,
    easeMethodInCubic,
    easeMethodOutCubic,
    easeMethodInOutCubic,
    easeMethodInQuart,
    easeMethodOutQuart,
    easeMethodInOutQuart,
    easeMethodInQuint,
    easeMethodOutQuint,
    easeMethodInOutQuint,
    easeMethodInSine,
    easeMethodOutSine,
    easeMethodInOutSine,
    easeMethodInExpo,
    easeMethodOutExpo,
    easeMethodInOutExpo,
    easeMethodInCirc,
    easeMethodOutCirc,
    easeMethodInOutCirc,
    easeMethodInElastic,
    easeMethodOutElastic,
    easeMethodInBack,
    easeMethodOutBack,
    easeMethodInOutBack,
    easeMethodOutBounce
}

public static class GameVersion
{
    /// <summary>
    /// Held as a string, so comparisons against it are textual rather than numeric.
    /// </summary>
    public const string version = "1.0";
}

public enum FloaterStates
{
    Appearing,
    Floating,
    Done
}

public enum ParticleTypes
{
    /// <summary>
    /// Emits emissionRate particles a second for duration seconds (a negative duration never ends).
    /// </summary>
    Continuous,
    /// <summary>
    /// Emits maxParticles at once.
    /// </summary>
    Burst
}

/// <summary>
/// Point comes first and is therefore the default spawn shape.
/// </summary>
public enum EmitterSpawnTypes
{
    Point,
    Circle
}

/// <summary>
/// RGB is the default colour model because it is the first member.
/// </summary>
public enum ColorTypes
{
    RGB,
    HSL
}

public enum RotationTypes
{
    Linear,
    Circular
}
