/// <summary>
/// Declares the game-wide enumerations for achievements, audio, block and board state, animations,
/// effects, payments, social login, cloud sync and editor modes; they are named constants and carry
/// no logic. Most members take implicit values counting up from 0 in declaration order, so
/// inserting or moving a member renumbers every member after it. A few fix their numbers
/// explicitly: GridFlag uses single bits, PowerDownEnum and SpritesDepth leave gaps, and
/// ERoleAnimCommon lines up with another enum. Several end with a None, Max, MAX or MaxCount member
/// whose value equals the number of members declared before it.
/// </summary>
public enum ArchivementIDEnum
{
    PassLevelNum,
    GetStarNum,
    LoginCount,
    EatColor,
    EatBomb,
    EatLine,
    EatXBomb,
    EatColor1,
    EatColor2,
    EatColor3,
    EatColor4,
    EatColor5,
    EatColor6,
    StartChallengeCount,
    PassChallengeCount,
    SentimentCount,
    PetTotalLevelUp,
    GiveMoneyToDevelopor,
    FirstPayment,
    HighScore,
    HighCombo,
    RichMan,
    OneStepEatIce,
    OneStepEatCream,
    OneStepEatColor,
    OneStepEatCage,
    OneStepEatTimeBomb,
    OneStepCollectBottle,
    ZeroStepPass,
    OnecGameUse5MoreStep,
    /// <summary>
    /// None is declared last and takes the value 30, one past the last ID, so
    /// default(ArchivementIDEnum) is PassLevelNum (0), not None; an ID inserted above None pushes
    /// None up by one.
    /// </summary>
    None,
}

public enum ArchivementState
{
    /// <summary>
    /// Declared order gives Collecting 0, CanGetReward 1 and Finished 2, so state &lt; Finished
    /// holds exactly for the two unfinished states.
    /// </summary>
    Collecting,
    CanGetReward,
    Finished,
}

public enum ArchivementType
{
    None,
    Normal,
    Special,
    Block,
}

public enum AudioEnum
{
    Audio_None,
    Audio_Bomb,
    Audio_Drop,
    Audio_Eat,
    Audio_EatWenXiang,
    Audio_Plus6Eat,
    Audio_EatColor,
    Audio_MoveFailed,
    Audio_itemBirth,
    Audio_Jelly,
    Audio_Line1,
    Audio_Stone,
    Audio_Cage,
    Audio_Chocolate,
    Audio_Only5StepLeft,
    Audio_Only15SecLeft,
    Audio_StepEnd,
    Audio_TimeEnd,
    Audio_EatNut,
    Audio_NutDropDown,
    /// <summary>
    /// Audio_Combo1 through Audio_Combo8 hold the consecutive values 20 to 27, so Audio_Combo1 + (n
    /// - 1) yields the nth combo sound for n from 1 to 8.
    /// </summary>
    Audio_Combo1,
    Audio_Combo2,
    Audio_Combo3,
    Audio_Combo4,
    Audio_Combo5,
    Audio_Combo6,
    Audio_Combo7,
    Audio_Combo8,
}

public enum BlockAnimState
{
    None,
    Still,
    Pressed,
    DropDown,
    Dropping,
    Eat,
    Help,
    ToLeft,
    ToRight,
    ToUp,
    ToDown,
    ToLeftFailed,
    ToRightFailed,
    ToUpFailed,
    ToDownFailed,
    HitFromLeft,
    HitFromRight,
    HitFromUp,
    HitFromDown,
    SlipDropingDown,
    RestortOut,
    RestortIn,
    HelpLock,
    /// <summary>
    /// idle (value 23) is a member separate from None (0) and Still (1); enum names are
    /// case-sensitive, so a lookup by "Idle" would not find it.
    /// </summary>
    idle,
    ChangeReady,
    ChangeStart,
    ChangeOut,
    ChangeIn,
    RainbowEatAnim,
    /// <summary>
    /// Max is 29, the count of animation states declared before it.
    /// </summary>
    Max,
}

public enum BlockState
{
    /// <summary>
    /// None is 0, so a BlockState field left unset reads as None.
    /// </summary>
    None,
    Normal,
    Locked,
    Moving,
    MovingEnd,
    AutoMoveEnd,
    Eating,
}

public enum BossSkillType
{
    None,
    DestoryBlock,
    ChangToPowerDown,
    ChangeToBlock,
}

public enum BossState
{
    Normal,
    Megrim,
    Skilling,
    UseSkill,
    Dead,
    Hitting,
}

public enum BucketOpt
{
    Add,
    Edit,
    Query,
    Delete,
}

public enum BucketScope
{
    Application,
    Group,
    User,
}

internal enum ByPackageEnum
{
    ByPackage_UI,
    ByPackage_Icon,
    ByPackage_Model,
    ByPackage_Character,
}

public enum Channel
{
    None,
    GooglePlay,
    应用宝,
    oppo_India,
    vivo,
    RalsaVio,
}

public enum CloudServerType
{
    None,
    Kii,
    LandeTro,
}

public enum CloudSyncMode
{
    UseBetter,
    UseLower,
    UseServer,
    UseClient,
    Customer,
    Mix,
}

public enum CollectState
{
    Collecting,
    Collected,
}

public enum CurveFlyCase
{
    Straight,
    XY,
    Arc,
}

public enum DialogType
{
    Text,
    Button,
}

public enum EBuildingGroup
{
    Stage,
    WellBarrier,
    Ground2Grass,
    StreetLight,
    Ground1Table,
    Chair,
    Statue,
    FlowerStatue,
    StageBackground,
    Ground1Grass,
    StagePost,
    CatTree,
    CatToy,
    FlowerWell,
    CatDrink,
    CatHouse,
    WellCover,
    WellPattern,
    Light,
    FlowerDoor,
    StageSoundBox,
    StagePiano,
    StageCarpet,
    StageLight,
    StageSpeaker,
    StageFlower,
    Ground3Flower,
    Ground3Carpet,
    Ground3Chair,
    Ground3Tree,
    Ground4Table,
    StagePostSurface,
    /// <summary>
    /// Max is 32, the number of building groups above it.
    /// </summary>
    Max,
}

public enum ECatAnimation
{
    idle,
    eat,
    shake,
    sit,
    sit_lick_claw,
    sit_wag_tail,
    sit_yawn,
    lie_stomach,
    lie_stomach_lick_claw,
    lie_stomach_yawn,
    lie,
    walk,
    jump,
}

public enum ECatState
{
    idle,
    sit,
    lie_stomach,
    lie,
}

public enum EMainRoleAnimation
{
    idle,
    sit,
    read_book,
    greeting,
    walk,
    read_letter,
    clean,
    dig,
    phone_call,
    nod,
    shake_head,
    watch_step,
    think,
    celebrate,
    eat_cake,
    watch_grass,
    watering,
    drink,
    play_piano,
    hair,
    photo_self,
    paint,
    write,
    music,
    play_phone,
    stretch,
    open_box,
    mini_piano,
    look_screen,
    greeting_look_screen,
    stop_watch_grass,
}

public enum ERoleAnimCommon
{
    /// <summary>
    /// Values are explicit: idle (0) and walk (4) equal the EMainRoleAnimation members with the
    /// same names, so casting those two values between the enums keeps their names.
    /// </summary>
    idle = 0,
    watch_grass = 1,
    walk = 4,
}

public enum EditStageLoadMode
{
    Normal,
    TestB,
    TestC,
    Easy,
    Hard,
}

public enum EffectCase
{
    Attractor,
    TweenerFly,
    TweenerAttach,
    Straight,
    AttractorReverse,
}

public enum EffectSprite
{
    GameElemSprite,
    UISIngleSprite,
    UIBoardSpriteOnUI,
    UISingleSpriteOnUI,
    Particle,
    GameElemSprite1,
}

public enum EffectState
{
    Showing,
    ShowOver,
    HideOver,
    Delay,
    Idle,
    Hiding,
}

public enum FtueType
{
    /// <summary>
    /// Game and Map take the implicit values 0 and 1, the same numbers that MsgBox_Open and
    /// MsgBox_Close declare, so an int or a FtueType value alone cannot tell the pairs apart and
    /// ToString may return either name.
    /// </summary>
    Game,
    Map,
    // Window hint phases: when the window opens (0) and after it hides (1).
    MsgBox_Open = 0,
    MsgBox_Close = 1,
}

public enum FullScreenADPos
{
    Failed,
    Win,
    Pause,
    Main,
    SwithIn,
}

public enum GameEditState
{
    None,
    ChangeColor,
    ChangeSpecial,
    EditStageGrid,
    EditPowerDown,
    EditBigGrid,
    Eat,
    EditPortal,
    EditPortalInvisible,
    EditPortalTransporter,
    DelPortal,
    EditBear,
    DeleteBear,
    EditBlockStatic,
    EditBlockDynamicStaticNone,
    EditIce,
    EditTerrain,
    EditRope,
    DeleteRope,
    DeleteSpecialLayer,
    EditSpecialLayerBox,
    EditSpecialLayerCage,
    EditSpecialLayerCageIce,
    EditSpecialLayerSand,
    EditSpecialLayerCream,
    EditSpecialLayerCreamEmpty,
}

public enum GameRewardType
{
    None,
    Gold,
    PetPoint,
    Item,
    Gift,
    Star,
}

/// <summary>
/// Each member is a distinct power of two, so flags combine with | and are tested with &amp;; for
/// example, Ice | Birth is 2 + 8 = 10, and (10 &amp; Ice) != 0. The enum is not marked [Flags], so
/// a combined value such as 10 prints as its number.
/// </summary>
public enum GridFlag
{
    None = 0,
    GenerateCap = 1,
    Ice = 2,
    IceDouble = 4,
    Birth = 8,
    NotGenerateCap = 16,
    /// <summary>
    /// No member here takes the bits 32, 64, 128, 4096, 8192 or 65536; a new flag must use a bit
    /// that no other member holds.
    /// </summary>
    GiftExit = 256,
    Portal = 512,
    PortalStart = 1024,
    PortalEnd = 2048,
    GiftBirth = 16384,
    TimeBombBirth = 32768,
    NutBirth = 131072,
    RandomBoxBirth = 262144,
    RuneBirth = 524288,
}

public enum HardLevel
{
    Easy,
    Normal,
    Hard,
    Master,
}

public enum HardScores
{
    EasyScore,
    HardScore,
    WrongCollectColor,
    WrongCollectIce,
    WrongCollectNut,
    WrongMove,
    NoBomb,
    WrongClick,
    NoMoreMove,
    SlowAct1,
    SlowAct2,
    MissBomb,
    WrongMoves,
    SkipFTUE,
    FastPassLevel,
    FoundBombs,
    KeepGettingBombs,
    FastAct1,
    FastAct2,
    PassLevelUp,
    PassLevelDown,
    Challenge20,
    Challenge100,
    HaveyUser,
    LightUser,
}

public enum HudFlyEffect
{
    Coin,
    Star,
    Heart,
}

public enum KiiFriendEnterMode
{
    SelfJoin,
    Invite,
}

public enum KiiLoginFlow
{
    None,
    TryRegisterUser,
    TryLoginAccount,
    TryLoginWithToken,
    TryGetShareData,
    EndLogin,
}

public enum KiiLoginState
{
    UnLogin,
    LoginFailed,
    Logining,
    LoginSuccess,
    OffLine,
    LogOut,
}

public enum KiiMsgType
{
    None,
    AskUnLockHelp,
    AskHeart,
    SendAskHeart,
    SendGiftHeart,
    AgreeUnLockHelp,
    SendFriendRequest,
    AskReduceRiddleTime,
    SendReduceRiddleTime,
    MAX,
}

public enum KiiUserType
{
    NewAnonymousUser,
    NameChangedUser,
    SocialUser,
}

public enum Language
{
    Chinese,
    English,
    Thailand,
    German,
    Russian,
    French,
    Portuguese,
    Spanish,
    Japanese,
    Korean,
    ChineseTraditional,
    Turkish,
}

internal enum LoadingProgress
{
    Start,
    NeedReload,
    Loading,
    Finished,
}

public enum LoginType
{
    Manual,
    Auto,
}

public enum NumberAlign
{
    Left,
    Right,
    Center,
}

/// <summary>
/// default(PayImplementState) is None (0), which is distinct from every init stage.
/// </summary>
public enum PayImplementState
{
    None,
    Initing,
    InitSuccess,
    InitFailue,
}

public enum PayIndex
{
    Pay_Coin099,
    Pay_Coin499,
    Pay_Coin999,
    Pay_Coin1999,
    Pay_Coin4999,
    Pay_Coin9999,
}

public enum PayLevel
{
    Miser,
    Normal,
    PayTrender,
    Payer,
}

public enum PayPriority
{
    None,
    SmsFirst,
}

public enum PayScores
{
    MiserScore,
    NormalScore,
    PayTrendScore,
    CloseMallIn2Sec,
    CloseGiftIn2Sec,
    WatchGiftVideo,
    WatchRewardedVideo,
    NoHeartQuit,
    StayInGift5Sec,
    ClickGiftInStore,
    OpenMall,
    TryToBuy,
    Challenger,
    PetUser,
    Buy,
}

public enum PetEnum
{
    None,
    Pet_Goat,
    Pet_Bear,
    Pet_Joke,
    Pet_Rabbit,
    Pet_Octopus,
    Pet_Pirate,
    Pet_Duck,
    Pet_Crocodile,
    Pet_Anole1,
    Pet_Anole2,
    Pet_Anole3,
    Pet_Anole4,
    Pet_Anole5,
    Pet_ChallengeScore,
    Pet_StepScore,
}

public enum PetType
{
    PetType_UseInCampaign,
    PetType_PassiveInCampaign,
    PetType_Passive,
}

public enum PortalFlag
{
    Invisible,
    Normal,
    Transporter,
}

/// <summary>
/// Families occupy fixed runs. Stone1–6 are 1–6, Nest1–6 are 10–15, Nut1–2 are 27–28 and Box1–5 are
/// 30–34, so Box n equals 29 + n and Nest n equals 9 + n.
/// </summary>
public enum PowerDownEnum
{
    None = 0,
    Stone1 = 1,
    Stone2 = 2,
    Stone3 = 3,
    Stone4 = 4,
    Stone5 = 5,
    Stone6 = 6,
    Flower = 7,
    CreamOld = 8,
    CageOld = 9,
    Nest1 = 10,
    Nest2 = 11,
    Nest3 = 12,
    Nest4 = 13,
    Nest5 = 14,
    Nest6 = 15,
    Empty = 20,
    CageDoubleOld = 21,
    MultiColor = 24,
    CreamCreator = 25,
    Nut1 = 27,
    Nut2 = 28,
    TimeBomb = 29,
    Box1 = 30,
    Box2 = 31,
    Box3 = 32,
    Box4 = 33,
    Box5 = 34,
    RoundStone1 = 51,
    RoundStone2 = 52,
    Max = 53,
    // Codes the board rules test for, after Max so the stored level codes above keep their numbers.
    Color1,
    Color2,
    Color3,
    Color4,
    Color5,
    Color6,
    /// <summary>
    /// Counting on from Max (53), Color1–6 take 54–59, CoverPower1–6 60–65, Lock1–6 69–74 and
    /// Super1–6 75–80, ending with Transporter_In at 87; inside each run, member n is the run's
    /// first value plus n − 1.
    /// </summary>
    CoverPower1,
    CoverPower2,
    CoverPower3,
    CoverPower4,
    CoverPower5,
    CoverPower6,
    WildBeastStrong1,
    WildBeastStrong2,
    Special_ChameleonCover,
    Lock1,
    Lock2,
    Lock3,
    Lock4,
    Lock5,
    Lock6,
    Super1,
    Super2,
    Super3,
    Super4,
    Super5,
    Super6,
    Start,
    Mouse,
    MouseMulti,
    Portal_Out,
    Portal_In,
    Transporter_Out,
    Transporter_In,
}

public enum PurchaseMethod
{
    None,
    WP_AE,
    Unibill,
    Ledou_SDK,
    Apus_SDK,
    WP_MG,
    Unity_IAP,
    LianZhong_SDK_SMS,
    LianZhong_SDK_AliPay,
    LianZhong_SDK_Wechat,
    WuliFunSDK_Third,
    WuliFunSDK_Sms,
}

public enum PurchasedItem
{
    ItemPreGame_PlusStep,
    ItemPreGame_AddEatColor,
    ItemPreGame_PlusTime,
    ItemPreGame_ExtraScore,
    ItemInGame_Resort,
    ItemInGame_Hammer,
    ItemInGame_ChocoStoper,
    ItemInGame_TimeStoper,
    ItemAfterGame_PlusStep,
    ItemAfterGame_PlusBombTime,
    Item_Hearts,
    Item_Challenge,
    ItemPreGame_AddBomb,
    ItemInGame_Exchange,
    ItemInGame_Rainbow,
    ItemPreGame_UnlockLevel,
    ItemAfterGame_PlusBombTimeAndStep,
    Item_PetPosition1,
    Item_PetPosition2,
    Item_GetPet,
    ItemInGame_BuyStep,
    Item_AddOneHeart,
    Item_PetUpdate,
    Item_OpenRiddle,
    Item_Egg,
    ItemAfterGame_PlusStep10,
    ItemAfterGame_PlusStep20,
    ItemPhoneFare,
    ItemDrawChance,
    Item_InfiniteHeart,
    ItemAfterGame_PlusColorbombNum,
    /// <summary>
    /// None sits last at 31, so default(PurchasedItem) is ItemPreGame_PlusStep rather than None.
    /// </summary>
    None,
}

public enum PurchasedItemPack
{
    ItemAfterGame_PlusStep1,
    ItemAfterGame_PlusStep2,
    ItemAfterGame_PlusStep3,
    ItemAfterGame_PlusStep4,
    ItemAfterGame_PlusBombTime,
    None,
}

public enum RewardCodeGives
{
    Gold,
    Heart,
    Prop,
    JumpStage,
    CP,
    OpenDev,
}

public enum RewardCodeType
{
    EverybodyCanGet,
    GetOneTime,
}

public enum RewardState
{
    CodeHasBeenUsed,
    GetRewardSuccess,
    CodeNotExist,
    SeverError,
    UnLogin,
}

public enum SkinName
{
    CookieCrush,
    CandyWorld,
    CookieBlast,
    FishCrush,
    DessertCrush,
    JewelMania,
    CandyMania,
    FarmCrush,
    JellyCrush,
    JellyJam,
    Max,
}

public enum SocialLogOutState
{
    None,
    LogOutWithUpload,
    LogOutForAccountError,
    LogOutByUserCancel,
    LogOutForTokenTimeOut,
    LogOutForSocialManager,
}

public enum SocialLoginState
{
    UnLogin,
    Failed,
    LoginingToSDK,
    LoginingToKii,
    Success,
}

public enum SocialLoginingState
{
    UnLogin,
    LoginingToSocial,
    LoginingToSocialFailed,
    LoginingToSocialSuc,
    GettingSocialData,
    EndLogin,
    LogOut,
}

public enum SocialPlatformEnum
{
    Default,
    Facebook,
    Wechat,
    Twitter,
    Weibo,
}

/// <summary>
/// Depths rise from Grid (0) to Box (24) with no member between 12 and 20, so a new layer fits
/// between BlockHp (11) and Cage (21) without renumbering the others.
/// </summary>
internal enum SpritesDepth
{
    Grid = 0,
    PowerDown = 5,
    CageIce2 = 6,
    BlockNestBase = 7,
    BlockBody = 8,
    BlockLight = 9,
    BlockSpecial = 10,
    BlockHp = 11,
    Cage = 21,
    Sand = 22,
    Cream = 23,
    Box = 24,
}

public enum StageType
{
    Normal,
    Boss,
}

public enum StarterStep
{
    GameInited,
    ShowLogin,
    ClickPlayBtn,
    FinishComic,
    Stage1Started,
    Stage1UseStep1,
    Stage1UseStep2,
    Stage1UseStep3,
    Stage1Win,
    SawMap,
    Stage2Clicked,
    Stage2Started,
    ShowChallengeNotice,
    ClickNoticeBtn,
    ShowChallengeUI,
    ClickStartBtn,
    StartChallenge,
}

public enum StateEnum
{
    Login,
    Game,
}

public enum TAppFlow
{
    LoginScreen,
    Map,
    ChallengeScreen,
    GameMode_Challenge,
    GameMode_Normal,
    GameMode_Riddle,
    RiddleScreen,
    TreeScreen,
    GameMenu,
    MainMenu,
    /// <summary>
    /// None is last (10), so default(TAppFlow) is LoginScreen.
    /// </summary>
    None,
}

public enum TBlockColor
{
    /// <summary>
    /// Block1–Block6 take 1–6 and MaxColor is 7, so a loop from Block1 while below MaxColor visits
    /// exactly the six Block members; MaxCount, declared last, is 45.
    /// </summary>
    None,
    Block1,
    Block2,
    Block3,
    Block4,
    Block5,
    Block6,
    MaxColor,
    Fruit,
    Ice,
    SelfGrow,
    SelfGrow2,
    TimeBomb,
    Bomb1,
    Bomb2,
    Bomb3,
    Bomb4,
    EatAColor,
    RandomBox,
    Flower,
    Fish,
    Nest,
    NotInUse,
    Rune1,
    Rune2,
    Rune3,
    Rune4,
    Rune5,
    Rune6,
    MultiColor,
    Stone1,
    Stone2,
    Stone3,
    Stone4,
    Nut1,
    Nut2,
    Nest1,
    Nest2,
    Nest3,
    Nest4,
    Nest5,
    Nest6,
    SandJewel,
    SandBlock,
    Step,
    MaxCount,
}

public enum TCageIce
{
    None,
    CageIce1,
    CageIce2,
}

public enum TDirection
{
    /// <summary>
    /// The four straight directions come first in clockwise order, Up 0, Right 1, Down 2, Left 3,
    /// so (d + 2) % 4 gives the opposite one, for example Right 1 → 3 Left. The diagonals follow as
    /// 4–7, also clockwise from up-right.
    /// </summary>
    EDir_Up,
    EDir_Right,
    EDir_Down,
    EDir_Left,
    EDir_UpRight,
    EDir_DownRight,
    EDir_LeftDown,
    EDir_LeftUp,
}

public enum TEditState
{
    None,
    ChangeColor,
    ChangeSpecial,
    EditStageGrid,
    EditPowerDown,
    EditBigGrid,
    Eat,
    EditPortal,
    /// <summary>
    /// The names match GameEditState, and so do the values up to EditPortal (7). From here they
    /// differ: EditPortalTransporter is 8 here but 9 there, so a cast between the two enums maps by
    /// number, not by name.
    /// </summary>
    EditPortalTransporter,
    DelPortal,
    EditBear,
    DeleteBear,
    EditRope,
}

public enum TGameFailReason
{
    None,
    TimeBombIsBombed,
    StepLimit,
    CanNotResort,
    /// <summary>
    /// Values are sequential, not bits. StepLimit (2) | TimeBombIsBombed (1) gives 3, which is
    /// CanNotResort, so the combined reason needs its own member, 4.
    /// </summary>
    StepLimitAndTimeBombIsBombed,
}

public enum TGameFlow
{
    EGameState_ResortAnim,
    EGameState_StageTarget,
    EGameState_Playing,
    EGameState_EffectTime,
    EGameState_SugarCrushAnim,
    EGameState_EndEatingSpecial,
    EGameState_EndStepRewarding,
    EGameState_EndStepBomb,
    EGameState_End,
    EGameState_UnStart,
    EGameState_FTUE,
}

public enum TSand
{
    None,
    /// <summary>
    /// Sand n has the value n, and None is 0.
    /// </summary>
    Sand1,
    Sand2,
    Sand3,
    Sand4,
    Sand5,
}

public enum TSpecialBlock
{
    Normal,
    TimeBomb,
    RandomBox,
    Rune,
    RandomItemBox,
    Plane,
    Max,
}

public enum TSpecialEffect
{
    ENone,
    EEatAColor,
    EEatAColor2,
    EResortEffect,
    ERestartEffect,
}

public enum TimerEnum
{
    /// <summary>
    /// ERunning is 0, so an unset TimerEnum reads as running rather than stopped.
    /// </summary>
    ERunning,
    EStop,
}

public enum UIWindowStateEnum
{
    Hide,
    PlayingShowEffect,
    Show,
    PlayingHideEffect,
}

public enum UseFilePath
{
    WebBundlePath,
    LocalBundlePath,
    LocalPath,
}
