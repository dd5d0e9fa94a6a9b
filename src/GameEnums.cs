/*
 * The game's data and config enums, with the numbers the saves, tables and views use: RewardType
 * numbers travel in mail awards (Coin 1 and Diamond 2 as in IsMoneyEnough), LoginType is kept in
 * PlayerPrefs (above 0), HardLevel indexes ChallengeDiffOnce, Quality/Country/SoldierType pick
 * controller pages, and the offline GameNetType shares its number with NetType.Normal.
 */
using System;
using System.ComponentModel;
using System.Reflection;

public enum RewardType
{
    Coin = 1,
    Diamond = 2,
    Hero = 3,
    Power = 4,
    HeroPiece = 5,
    Equip = 6,
    EquipPiece = 7,
    Material = 8,
    Chest = 9,
    Exp = 10,
    HeroToPiece = 11,
    EquipToPiece = 12,
}

/// <summary>
/// GetUnlockStar subtracts the quality from Orange (3), so adding a quality above Orange or
/// changing these numbers shifts the stars at which skills unlock.
/// </summary>
public enum Quality
{
    NULL = 0,
    /// <summary>
    /// EnumDemo.GetDescription returns these texts; a member without a Description returns its own
    /// name.
    /// </summary>
    [Description("蓝")]
    Blue = 1,
    [Description("紫")]
    Purple = 2,
    [Description("橙")]
    Orange = 3,
}

public enum AddType
{
    //1到4加数值，其余加百分比
    HP = 1,
    ATT = 2,
    DEF1 = 3,
    DEF2 = 4,
    LOSEHPDOWN = 5,
    DMGUP = 6,
    CRITALUP = 7,
    CRITALDMGUP = 8,
}

public enum SoldierType
{
    NULL = 0,
    [Description("刀兵")]
    SWORD = 1,
    [Description("枪兵")]
    SPEAR = 2,
    [Description("骑兵")]
    HORSE = 3,
    [Description("弓兵")]
    BOW = 4,
    [Description("谋士")]
    MAGIC = 5,
    /// <summary>
    /// All has no Description, so GetDescription returns "All".
    /// </summary>
    All = 6,
}

//图鉴的页签1到4
public enum Country
{
    All = 0,
    /// <summary>
    /// GetCountryDes gives a name only for 1 to 4; All gets an empty string.
    /// </summary>
    Shu = 1,
    Wei = 2,
    Wu = 3,
    Qun = 4,
}

public enum Gender
{
    ALL = 0,
    [Description("男")]
    Male = 1,
    [Description("女")]
    Female = 2,
}

/// <summary>
/// Values are implicit from 0 in order, so inserting a member changes the number of every member
/// after it.
/// </summary>
public enum RewardActionType
{
    Get,
    GetNew,
    HeroToPiece,
    EquipToPiece,
    HeroPieceCompose,
    HeroPieceComposeHave,
    EquipPieceCompose,
    EquipPieceComposeHave,
    HeroUpStar,
    EquipUpStar,
    NewHeroSkill,
    Fate,
    ShowExtraHero,
    ShowExtraEquip,
}

public enum DailyTaskType
{
    ArenaFight = 1,
    ArenaVictory = 2,
    CountryVictory = 3,
    MysteryBuyTimes = 4,
    SpecialHeroUpLvTimes = 5,
    TrainTimes = 6,
    CountryMissionSuccessTimes = 7,
    CountryMissionSendTimes = 8,
    TreasureTimes = 9,
    PubTimes = 10,
    BattleMopUpTimes = 11,
    RankShopBuyTimes = 12,
    ChallengeDiffOnce = 13,
    GodEquipUpLvTimes = 14,
    EquipUpLvTimes = 15,
}

//存档DailyTasks.State：0进行中 1已领取
public enum DailyTaskState
{
    Normal = 0,
    Completed = 1,
}

public enum ShopType
{
    /// <summary>
    /// Implicit numbering: RankShop is 0 and MysteryShop is 1.
    /// </summary>
    RankShop,
    MysteryShop,
}

//1到3号宝箱是铜钱宝箱
public enum ChestType
{
    Coin = 0,
    EquipPiece = 1,
    Material = 2,
}

//ChallengeDiffOnce的下标
public enum HardLevel
{
    Easy = 0,
    Normal = 1,
    Hard = 2,
    Marster = 3,
    NightMare = 4,
}

public enum GameType
{
    NormalPlay = 0,
    GardeRel = 1,
    PVP = 2,
}

public enum OpenType
{
    ChooseLevel,
    DailyLevel,
}

public enum BackMainType
{
    ROOT,
    LEVELWIN,
    DailyWin,
    AILOSE,
    AiCountryWin,
    Equip,
    SpecialHero,
}

public enum DirChooseType
{
    HERO,
    SPECIALHERO,
}

public enum ChooseHeroType
{
    TEAM,
    MISSION,
    TRAIN,
}

//ShowPubPanel的c5
public enum ShowRewardType
{
    Pub = 0,
    Treasure = 1,
}

public enum UnlockBtnType
{
    Auto,
    Speed,
}

//UnlockModelPanel的c1
public enum UnlockModelType
{
    SpecialHero = 0,
}

//UnlockBuildingPanel的c1和MainMenu.unlockBuildingList的下标
public enum UnlockBuildingType
{
    Daily = 0,
}

//存档CountryFightRecord.RecordType：0自己掠夺 1被AI掠夺 2已复仇
public enum RecordType
{
    /// <summary>
    /// Own raids (0) have no member, so the enum starts at AI.
    /// </summary>
    AI = 1,
    Revenge = 2,
}

/// <summary>
/// Has no members; only its default value 0 exists.
/// </summary>
public enum DialogStep
{
}

public enum MainHeroType
{
    /// <summary>
    /// Implicit numbering from STAND = 0.
    /// </summary>
    STAND,
    RUNHERO,
    RUNSOLDIER,
    RUNSPECIAL,
}

//单机的NONE与NetType.Normal同值
public enum GameNetType
{
    NONE = 0,
    INTERNET = 1,
}

public enum NetType
{
    Normal = 0,
}

public enum RollMessageStatus
{
    /// <summary>
    /// Implicit numbering: READY is 0, which is also the default of a new value.
    /// </summary>
    READY,
    ROLLING,
}

//存在PlayerPrefs的LastLogin里，0表示没有登录过
public enum LoginType
{
    Vistor = 1,
    Phone = 2,
    WX = 3,
}

//云存档服务器返回的status
public enum GameDataCloudRequestStatus
{
    /// <summary>
    /// Values are compared with the status the server sends, so they must match its numbers
    /// exactly.
    /// </summary>
    EmptyParam = 4000,
    DeviceError = 4001,
    AccessTimesLimit = 4002,
    InvalidAction = 4003,
    InvalidToken = 4004,
    TokenExpired = 4005,
    InternalError = 5000,
}

/// <summary>
/// Inside BaseLevel, the nested GameType class hides the global GameType enum, so global:: is
/// needed to reach the enum.
/// </summary>
public class BaseLevel
{
    //与GameManager.gameType比较，所以是全局GameType的值
    public static class GameType
    {
        /// <summary>
        /// Normal is another name for NormalPlay (0), not a separate value.
        /// </summary>
        public const global::GameType Normal = global::GameType.NormalPlay;
    }
}

public static class EnumDemo
{
    /// <summary>
    /// 枚举值的中文描述（Description），没有时返回名字
    /// </summary>
    public static string GetDescription(Type type, object value)
    {
        // Enum.GetName returns null for a number with no named member, and GetField(null) throws
        // ArgumentNullException, so only defined values can be passed.
        FieldInfo field = type.GetField(Enum.GetName(type, value));
        DescriptionAttribute des = field.GetCustomAttribute<DescriptionAttribute>();
        return des != null ? des.Description : field.Name;
    }
}

namespace Tabtoy { }
namespace TbBase { }
namespace GameLogic { }
namespace GameDataEditor { }
