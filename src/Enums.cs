/*
 * Declares the game's shared enums, plus one serializable struct, at global scope: controls,
 * quality, tutorial progress, room generation, combat, movement, sound, UI screens, easing,
 * quests, experience, coin flow, cheats and achievements. The System import supplies the
 * [Serializable] attribute used on several of them. Most enums have implicit values that count up
 * from zero in declared order, so the first member is the default and reordering changes the
 * numbers. A few set explicit values, either as powers of two or as spaced-out numbers.
 */
using System;

// ------------------------------------------------------
// Enums file
// Contains all the enums used in LD
// ------------------------------------------------------

//* Internal Games - General

public enum ControlScheme
{
    TAP_TO_SCOOT_FORWARD, GAMEPAD
}

public enum TapMoveDirection
{
    FaceDirection, AlwaysNorth
}

/// <summary>
/// Serialized as its underlying integer with implicit values 0 to 3, so inserting or reordering
/// members changes what stored values mean; Unspecified, at zero, is what a never-set field holds.
/// </summary>
[Serializable]
public enum QualityOptionSetting
{
    Unspecified, Fast, Normal, Extra
}

public enum ShadowMode
{
    Off, Fast, Realtime
}

public enum DeepLink
{
    Store, Package, Gacha, Leaderboard
}

/// <summary>
/// Values follow declared order from NotStarted (0) to Completed (5), so any ordering comparison
/// between stages relies on this member order staying as is.
/// </summary>
public enum TutorialStage
{
    NotStarted, KnightTutorial, KnightDied, ArcherTutorial, ArcherDied, Completed
}

//* Google Play


public enum PlatformSwitchType
{
    /// <summary>
    /// Each member is a distinct power of two, so several can be combined with bitwise OR and
    /// tested with AND; for example Leaderboard | CloudSave is 2 + 16 = 18. No member is zero, so
    /// default(PlatformSwitchType) is 0, which names no member.
    /// </summary>
    GoogleService = 1,
    Leaderboard = 2,
    Achievement = 4,
    Recording = 8,
    CloudSave = 16,
    KTPlay = 32
}

//* Debug Output

public enum DebugUILogType
{
    Log, Warning, Error
}

//* Infinite Scrolling Level Generator

public enum RoomFragmentType
{
    Normal, StartingRoom, Boss, Shop, TutorialKnight1, TutorialKnight2, TutorialKnight3, TutorialArcher1
}

//* Enemies And Traps

[Serializable]
public enum PlayerType
{
    /// <summary>
    /// Serialized with implicit values 0 to 4; Undecided at zero is the default, and reordering
    /// members would change the meaning of stored data.
    /// </summary>
    Undecided, Melee, Ranged, Magic, Special
}

public enum Team
{
    NEUTRAL, PLAYER, MONSTER
}

public enum EffectType
{
    /// <summary>
    /// Alert is zero while the others are 1, 2 and 4, so Alert is the default value and has no bit
    /// of its own; Stun | Halo combines to 6.
    /// </summary>
    Alert = 0,
    NoStun = 1,
    Stun = 2,
    Halo = 4
}

public enum EffectTileType
{
    Decoration, Sticky, Slippery, PlayerCreatedDamage, MonsterCreatedDamage
}

public enum EffectMaterialType
{
    InvincibilityEnemy, InvincibilityPlayer
}

public enum CustomDeathEffectType
{
    DEFAULT, PITFALL, SMASHED
}

public enum CameraShakeType
{
    EnemyStunned, EnemyHurt, EnemyDied, PlayerStunned, PlayerHurt, PlayerDied
}

public enum PickupEffect
{
    Coin, Heal
}

//* Moving Objects

public enum Direction
{
    /// <summary>
    /// NONE is -1, so default(Direction) is LEFT (0), not NONE; LEFT and RIGHT are 0 and 1 and UP
    /// and DOWN are 2 and 3, so each axis pair sits on adjacent values.
    /// </summary>
    NONE = -1,
    LEFT = 0,
    RIGHT = 1,
    UP = 2,
    DOWN = 3
}

/// <summary>
/// The only enum here marked internal, so it can be used only inside its own assembly.
/// </summary>
internal enum Axis
{
    Horizontal, Vertical
}

public enum MovementResult
{
    Moved, Turned, BumpedInto, BumpedIntoFailed, Cooldown, Failed
}

public enum AttackResult
{
    Success, Cooldown, Failed
}

public enum PathResultType
{
    ReachedGoal, PartiallyReachedGoal, StartIsGoal, OutOfBounds, PathImpossible
}

//* Game Objects

public enum GridObjectType
{
    Undecided, Monster, Boss, Trap, Decoration, Treasure, Player, Projectile, EffectTile, Structure, VisualEffect, VendingMachine, Room, AmbientProp
}



// Spawn Events

public enum SpawnEvent
{
    Movement, Hurt, Death, Create, OtherSpawnerFailed, ProjectileDiedWithoutHittingAnything, Pool
}

public enum GamePosition { GameOver, IntoGame };

public enum GameOverScreenType
{
    Normal,
    Nothing,
    BuyPirate,
    BuyDungeonMaster,
    BuyRando,
    ShareScreenshot,
}

//* Sound

public enum SoundEffectPriority
{
    /// <summary>
    /// Ordered by number: PLAYER (99) is highest, then UI (98), then HIGH, NORMAL and LOW (2 to 0);
    /// the gap leaves room for new levels between HIGH and UI.
    /// </summary>
    LOW = 0,
    NORMAL = 1,
    HIGH = 2,
    UI = 98,
    PLAYER = 99
}

public enum SoundEffectType
{
    SFX, SFX_FOOTSTEPS, SFX_VOICES, UI, TRAPS
}

//* User Interface

public enum InterfaceScreenType
{
    StartOfRun,
    Gameplay,
    Continue,
    GameOverActions,
    PauseGameplay,
    CharacterSelect,
    PrizeMachine,
    Options,
    Credits,
    Unknown,
    Quests,
    LanguageSelect,
    CharacterUnlocked,
    Highscore,
    ScoreResults,
    LevelUp,
    GameTip,
    Cheat
}

public enum InterfaceState
{
    ReadyToStart, Running, AfterDeath
}

public enum InterfaceUnderlayType
{
    NoUnderlay, LightUnderlay, DarkUnderlay, OpaqueUnderlay
}

public enum InterfaceSpawnActionType
{
    Frenzy, Line
}

public enum InterfaceSpawnIconType
{
    Coin, Experience, Key
}

public enum LootyTextSize
{
    Small, Normal, Large
}

public enum TransformUIScale
{
    Small, Normal, Large, Tiny
}

public enum TouchControlHintType
{
    SWIPE_RIGHT, SWIPE_LEFT, TAP, HOLD, HOLD_LEFT, HOLD_RIGHT, PRESS
}

public enum RestartOverlayState
{
    Start, Intro, Outro, WaitAtTop
}

public enum ShowInfoType
{
    Help, PrivacyPallcy
}

//* Tweening

public enum Ease
{
    EaseInQuad,
    EaseOutQuad,
    EaseInOutQuad,
    EaseInCubic,
    EaseOutCubic,
    EaseInOutCubic,
    EaseInQuart,
    EaseOutQuart,
    EaseInOutQuart,
    EaseInQuint,
    EaseOutQuint,
    EaseInOutQuint,
    EaseInSine,
    EaseOutSine,
    EaseInOutSine,
    EaseInExpo,
    EaseOutExpo,
    EaseInOutExpo,
    EaseInCirc,
    EaseOutCirc,
    EaseInOutCirc,
    Linear,
    Spring,
    EaseInBounce,
    EaseOutBounce,
    EaseInOutBounce,
    EaseInBack,
    EaseOutBack,
    EaseInOutBack,
    EaseInElastic,
    EaseOutElastic,
    EaseInOutElastic
}

//* Character select

public enum CharacterPlayState
{
    None, InfoUpdated, NotPlayAfterUpdated
}

/// <summary>
/// Serialized with implicit values, so reordering or inserting members changes what stored
/// selections mean; the same holds for CharacterSelectAction below.
/// </summary>
[Serializable]
public enum CharacterSelectEnemy
{
    Nothing, StaticDummy, MovingDummy, ArrowTrap, SlimeTile, RockBlocker
}
[Serializable]
public enum CharacterSelectAction
{
    Nothing, Attack, Power, TempTurnLeft, TempTurnRight, TempTurnBack, MoveForwardThenBack, HoldPower, ChargeAndRelease
}

//* Heroes

public enum PlayerUnlockResultType
{
    CannotAfford, NewCharacterUnlocked, OldCharacterUnlocked
}

public enum HeroAddExperienceResult
{
    HeroAlreadyMaxLevel, ExperienceAdded, LeveledUp
}

public enum HeroPurchaseLocation
{
    Unknown, HeroSelect, GameOverHero
}

//* Facebook

public enum ShareTextureType
{
    Death, Unlock
}

//* Quests



[Serializable]
public enum QuestEventType
{
    /// <summary>
    /// Values are explicit and spaced out by group, so the stored integer of each member stays
    /// fixed when members are added; changing an existing number changes the meaning of serialized
    /// data.
    /// </summary>
    Unknown = 0,
    BossRoomDrugPool = 10,
    BossRoomPiano = 11,
    BossRoomSandBag = 12,
    BossRoomWC = 13,
    CompleteRoom = 30,
    CompleteRoomNoAttact = 31,
    CompleteRoomNoBack = 32,
    CompleteRoomNoBlood = 33,
    DefeatBoss = 50,
    DefeatBossNoAttack = 51,
    DefeatBossShield = 52,
    DefeatBossWitchRat = 53,
    DefeatMonster = 70,
    DefeatMonsterDrop = 71,
    DefeatMonsterNotSame = 72,
    DefeatSlime = 73,
    DestroyBox = 90,
    DropTile = 91,
    LightTorch = 92,
    MoveForward = 93,
    RunScore = 94,
    SpecialRoleRepelMonster = 110,
    SpecialRoleResistAttack = 111,
    SpecialRoleSnipMonster = 112,
    StepMucus = 130,
    StepShit = 131,
    StepSpiderWeb = 132,
    /// <summary>
    /// Sorted by value, every gameplay event below is under 500, while CollectCoin (501),
    /// HiddenQuest (600) and the underscore members (601 to 624) lie above QuestEventTypeEnd.
    /// </summary>
    QuestEventTypeEnd = 500,
    CollectCoin = 501,
    HiddenQuest = 600,
    _CompleteQuest = 601,
    _PlayerDied = 602,
    _BumpedIntoProp = 603,
    _CompleteLoops = 620,
    _ShareCounter = 621,
    _CheckNotification = 622,
    _OpenDailyChest = 623,
    _OpenMailBox = 624
}

public enum QuestGroupType
{
    Unknown,
    BossRoom,
    DefeatBoss,
    DefeatMonster,
    DefeatSlime,
    DestroyBox,
    DropTile,
    LightTorch,
    Move,
    Room,
    RunScore,
    SpecialRole,
    StepMucus,
    StepShit,
    StepSpiderWeb,
    Hidden,
}

//* Experience values
[Serializable]
public struct GridObjectExperienceValue
{
    /// <summary>
    /// Pairs a reward category with an integer amount; an unset instance holds None and 0, since
    /// the struct is a value type.
    /// </summary>
    public ExperienceRewardType Type;
    public int Value;
}

public enum ExperienceRewardType
{
    None,
    EasyMonster,
    MediumMonster,
    HardMonster,
    EasyBoss,
    MediumBoss,
    HardBoss,
    RoomCleared,
    Coin
}

//* Hidden Income
public enum CoinSourceReason
{
    Pickup,
    Ad,
    PurchaseBonus,
    Quest,
    Cheating,
    CompleteTutorial,
    SocialReward,
    Activity
}
public enum CoinSinkReason
{
    Continue,
    HeroRaffle,
    TutorialHeroRaffle,
    Cheating
}

public enum QuestPlayerType
{
    None,
    Specify,
    SpecifyOwn,
}

public enum QuestReviveType
{
    None,
    NeedRevive,
    NoRevive,
}

public enum QuestClearType
{
    None,
    ClearAfterDoor,
    ClearAfterDie,
}

public enum QuestDifficulty
{
    Easy, Medium, Hard
}

public enum CheatValueType
{
    BossSequenceIndex,
    QuestSequenceIndex,
    RoomDifficultyIndex,
}

public enum CheatDataModifyType
{
    AddDifficulty,
    Add1000Coins,
    AddLevel,
    ResetCoins,
    ResetData,
    ResetCheat,
    ResetCloud,
    ClearQuest,
}

//* Resources

public enum ResourceType
{
    RoomFragmentData, GridObject, VFXObject, PoolableObject, EnvironmentTheme, GameObjectList
}

//* Achievements

public enum AchievementType
{
    TheBeginner, BrokenShoes, LongLongJourney, BigFamily, StrongerCompanion
}

//* Analytics tracking

public enum AnalyticsMissionStatus { MissionBegin, MissionCompleted, MissionFailed};

//* Leaderboard
public enum LeaderboardType
{
    /// <summary>
    /// Has a single member, Total, which is therefore also the default value.
    /// </summary>
    Total
}
