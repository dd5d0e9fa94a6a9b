/*
 * Save records for heroes, pieces, equipment, materials, chests, map scenes, country features,
 * shops, lucky draws and daily tasks. Each holds public fields set elsewhere, and most have a
 * GetJson that writes those fields with LitJson under fixed keys. Several keep a private cached
 * copy of their table entry from GameManager.localdata and fetch it again when the cached id no
 * longer matches the record's id. Reward works out its display name, quality, descriptions and
 * icon once per instance and builds FairyGUI resource URLs from them. List fields are written as
 * comma-separated strings inside the JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// GetJson writes only ID and Count. isNew is kept in memory only.
/// </summary>
public class HeroPieceSave
{
    /// <summary>
    /// 英雄的ID
    /// </summary>
    public int id;
    public int count;
    public bool isNew;

    public HeroPieceSave()
    {

    }

    /// <summary>
    /// No cache: every call looks the hero up in the table again.
    /// </summary>
    public HeroInfo GetInfo()
    {
        return GameManager.localdata.GetHeroInfo(id);
    }

    public string GetJson()
    {
        JsonData jsonHero = new JsonData();
        jsonHero["ID"] = id;
        jsonHero["Count"] = count;
        return jsonHero.ToJson();
    }
}

public class HeroSave
{
    /// <summary>
    /// 英雄的ID
    /// </summary>
    public int id;
    public int lv;
    public int star;
    public int equip;
    /// <summary>
    /// Filled on the first GetInfo and not fetched again if id changes later.
    /// </summary>
    private HeroInfo heroinfo;

    /// <summary>
    /// Written as comma-joined strings. The step list goes under the key "FixedEquipStar".
    /// </summary>
    public List<int> fixedequiplvlist = new List<int>();
    public List<int> fixedequipsteplist = new List<int>();

    public HeroSave()
    {

    }

    /// <summary>
    /// Copies id, lv and star only. equip and both fixed-equipment lists keep their defaults.
    /// </summary>
    public HeroSave(HeroSave _herosave)
    {
        id = _herosave.id;
        lv = _herosave.lv;
        star = _herosave.star;
    }

    public HeroSave(int id, int lv, int star)
    {
        this.id = id;
        this.lv = lv;
        this.star = star;
    }

    public HeroInfo GetInfo()
    {
        if (heroinfo == null)
        {
            heroinfo = GameManager.localdata.GetHeroInfo(id);
        }
        return heroinfo;
    }

    /// <summary>
    /// 获取JSON
    /// </summary>
    /// <returns></returns>

    public string GetJson()
    {
        JsonData jsonHero = new JsonData();
        jsonHero["ID"] = id;
        jsonHero["Lv"] = lv;
        jsonHero["Star"] = star;

        // Each value is appended with a trailing comma, then the last character is removed, so
        // [3,5] becomes "3,5," and then "3,5". Both lists must hold at least one value, because an
        // empty string makes Remove(-1) throw.
        string strFixed = string.Empty;
        for (int i = 0; i < fixedequiplvlist.Count; i++)
        {
            strFixed += fixedequiplvlist[i] + ",";

        }
        strFixed = strFixed.Remove(strFixed.Length - 1);
        jsonHero["FixedEquipLv"] = strFixed;
        strFixed = string.Empty;
        for (int i = 0; i < fixedequipsteplist.Count; i++)
        {
            strFixed += fixedequipsteplist[i] + ",";

        }
        strFixed = strFixed.Remove(strFixed.Length - 1);
        jsonHero["FixedEquipStar"] = strFixed;
        return jsonHero.ToJson();
    }
}


public class SpecialHeroSave
{
    public int id;
    public int step;
    public int lv;
    public bool on;

    public SpecialHeroSave()
    {

    }

    public string GetJson()
    {
        JsonData jsonHero = new JsonData();
        jsonHero["ID"] = id;
        jsonHero["Step"] = step;
        jsonHero["Lv"] = lv;
        // The bool is written as 1 or 0.
        jsonHero["IsOn"] = on ? 1 : 0;
        return jsonHero.ToJson();
    }
}

/// <summary>
/// A type/id/count triple. The display fields are filled from the tables on the first GetDescribe
/// call.
/// </summary>
public class Reward
{
    public RewardType type;
    public int id;
    public int count;

    private Quality quality;
    private string desSmall;
    private string desBig;
    private string name;
    private string icon;
    /// <summary>
    /// Set on the first GetDescribe call. After that the switch never runs again, so changing type
    /// or id later does not refresh the cached fields.
    /// </summary>
    private bool init;

    public Reward()
    {

    }

    public Reward(RewardType rt, int itemid, int itemcount)
    {
        type = rt;
        id = itemid;
        count = itemcount;
    }

    /// <summary>
    /// Each getter calls GetDescribe first so the cached fields are filled before they are read.
    /// </summary>
    public string GetName()
    {
        GetDescribe();
        return name;
    }

    public string GetDesBig()
    {
        GetDescribe();
        return desBig;
    }

    public string GetCountStr()
    {
        GetDescribe();
        // Returns the count as "x" plus the number inside a FairyGUI UBB color tag.
        return "[color=#FFFFFF,#FFD500]x" + count + "[/color]";
    }

    public string GetDesSmall()
    {
        GetDescribe();
        return desSmall;
    }

    public Quality GetQuality()
    {
        GetDescribe();
        return quality;
    }

    /// <summary>
    /// The returned text is name alone when count is at most 1, and otherwise name + "X" + count,
    /// so a count of 500 gives name + "X500".
    /// </summary>
    public string GetDescribe()
    {
        if (init == true)
        {
            if (count > 1)
            {
                return name + "X" + count;
            }
            return name;
        }
        init = true;
        switch (type)
        {
            case RewardType.Coin:
                name = "铜钱";
                desSmall = "用于购买和升级物品的货币";
                break;

            case RewardType.Diamond:
                name = "元宝";
                desSmall = "用于购买物品的高级货币";
                break;

            case RewardType.Hero:
                HeroInfo hi = GameManager.localdata.GetHeroInfo(id);
                name = hi.name;
                quality = hi.quality;
                // Hero rewards use fixed placeholder text for both descriptions.
                desBig = "应该读取图鉴表才对";
                icon = hi.icon;
                desSmall = "应该读取图鉴表才对";
                break;

            case RewardType.HeroPiece:
            case RewardType.HeroToPiece:
                {
                    HeroInfo hip = GameManager.localdata.GetHeroInfo(id);
                    name = hip.name + "碎片";
                    quality = hip.quality;
                    // For a hero not yet owned, the text uses the star-0 compose count. For an
                    // owned hero it uses the current star and names star+1, so star 2 reads the
                    // count for star 2 and names 3. The text is fixed at the first call even if
                    // the star changes later.
                    if (GameManager.savedata.GetHeroSave(hip.id) == null)
                    {
                        desBig = "集齐" + GameManager.localdata.GetComposeAllCount(hip.quality, 0) + "个碎片可招募武将" + hip.name;
                    }
                    else
                    {
                        int star = GameManager.savedata.GetHeroSave(hip.id).star;
                        desBig = "集齐" + GameManager.localdata.GetComposeAllCount(hip.quality, star) + "个碎片可将武将" + hip.name + "升至" + (star + 1) + "星";
                    }
                    icon = hip.icon;
                    desSmall = "集齐碎片可获得" + hip.name;
                    break;
                }

            case RewardType.Equip:
                EquipInfo ei = GameManager.localdata.GetEquipInfo(id);
                name = ei.name;
                quality = ei.quality;
                desBig = ei.des;
                icon = ei.icon;
                desSmall = ei.des;
                break;

            case RewardType.EquipPiece:
            case RewardType.EquipToPiece:
                {
                    EquipInfo ei2 = GameManager.localdata.GetEquipInfo(id);
                    name = ei2.name + "碎片";
                    quality = ei2.quality;
                    // Same pattern as hero pieces, using the equipment save's star.
                    if (GameManager.savedata.GetEquipSave(ei2.id) == null)
                    {
                        desBig = "集齐" + GameManager.localdata.GetComposeAllCount(ei2.quality, 0) + "个碎片可获得神兵" + ei2.name;
                    }
                    else
                    {
                        int star = GameManager.savedata.GetEquipSave(ei2.id).star;
                        desBig = "集齐" + GameManager.localdata.GetComposeAllCount(ei2.quality, star) + "个碎片可将神兵" + ei2.name + "升至" + (star + 1) + "星";
                    }
                    icon = ei2.icon;
                    desSmall = "集齐碎片可获得" + ei2.name;
                    break;
                }

            case RewardType.Power:
                name = "包子";
                quality = Quality.Blue;
                desBig = "征战所需的消耗品";
                desSmall = "征战所需的消耗品";
                break;

            case RewardType.Material:
                MaterialInfo mi = GameManager.localdata.GetMaterialById(id);
                // When the material id is not in the table, every field stays at its default and
                // name is null.
                if (mi == null) break;
                name = mi.name;
                quality = mi.quality;
                desBig = mi.desDetail;
                icon = mi.icon;
                desSmall = mi.des;
                break;

            case RewardType.Chest:   //神宝箱
                ChestInfo ci = GameManager.localdata.GetChestById(id);
                name = ci.name;
                quality = ci.quality;
                desBig = ci.desDetail;
                icon = ci.icon;
                desSmall = ci.des;
                break;

            case RewardType.Exp:
                // Exp sets only the icon, so its name stays null.
                icon = "exp";
                break;
        }

        if (count > 1)
        {
            return name + "X" + count;
        }
        return name;
    }

    public string GetIconUrl()
    {
        // Coin, diamond and power use fixed Lib URLs, because GetDescribe sets no icon for them.
        // Every other type builds the URL from the icon resolved by GetDescribe.
        switch (type)
        {
            case RewardType.Coin:
                return "ui://Lib/UI_zjm_tqb";

            case RewardType.Diamond:
                return "ui://Lib/UI_zjm_ybb";

            case RewardType.Power:
                return "ui://Lib/UI_zjm_tlb";

            default:
                GetDescribe();
                return "ui://Lib/" + icon;
        }
    }
}

/// <summary>
/// GetJsonDaily writes the challenge count and GetJsonNormal writes the box reward state. Neither
/// writes levelsavelist.
/// </summary>
public class MapSceneSave
{
    public int id;
    public MapSceneRewardStat crewardstat;
    public int challengeTimes;
    public List<LevelSave> levelsavelist = new List<LevelSave>();   //关卡信息

    public MapSceneSave()
    {

    }

    public MapSceneInfo GetInfo()
    {
        return GameManager.localdata.GetMapSceneInfo(id);
    }

    public string GetJsonDaily()
    {
        JsonData saveData = new JsonData();
        saveData["ID"] = id;
        saveData["ChallengeTimes"] = challengeTimes;
        return saveData.ToJson();
    }

    public string GetJsonNormal()
    {
        JsonData saveData = new JsonData();
        saveData["ID"] = id;
        // crewardstat must be set before this call, because it is dereferenced with no check.
        saveData["BoxRewardStat"] = crewardstat.BoxRewardStat;
        return saveData.ToJson();
    }
}

public class LevelSave
{
    public int id;
    public int star;
    public int challengeTimes;

    public LevelSave()
    {

    }

    public LevelInfo GetInfo()
    {
        return GameManager.localdata.GetLevelInfo(id);
    }

    public string GetJson()
    {
        JsonData saveData = new JsonData();
        saveData["ID"] = id;
        saveData["Star"] = star;
        saveData["ChallengeTimes"] = challengeTimes;
        return saveData.ToJson();
    }
}

public class MapSceneRewardStat
{
    public int id;
    public int BoxRewardStat;

    public MapSceneRewardStat()
    {

    }
}

public class TrainSave
{
    public int id;
    public int heroid;
    /// <summary>
    /// The training time is kept and written as an unparsed string.
    /// </summary>
    public string traintime;
    public int targetlv;

    public TrainSave()
    {

    }

    /// <summary>
    /// 获取Json文本
    /// </summary>
    /// <returns></returns>
	public string GetJson()
    {
        JsonData jsonTrain = new JsonData();
        jsonTrain["ID"] = id;
        jsonTrain["HeroID"] = heroid;
        jsonTrain["TrainTime"] = traintime;
        jsonTrain["TargetLv"] = targetlv;
        return jsonTrain.ToJson();
    }
}

/// <summary>
/// A struct, so assigning or passing it copies all four fields. GetJson writes three of them and
/// leaves out hasSendMessage.
/// </summary>
public struct paystrInfo       //充值记录
{
    public string orderid;
    public string propid;
    public int count;
    public bool hasSendMessage;

    /// <summary>
    /// 获得存档文本
    /// </summary>
    /// <returns></returns>
    public string GetJson()
    {
        JsonData saveData = new JsonData();
        saveData["OrderIDStr"] = orderid;
        saveData["PropID"] = propid;
        saveData["Count"] = count;

        return saveData.ToJson();
    }
}

public class MaterialSave
{
    public int id;
    public int count;

    public MaterialSave()
    {

    }

    /// <summary>
    /// Logs and returns null for an id missing from the table, so callers must handle null.
    /// </summary>
    public MaterialInfo GetInfo()
    {
        MaterialInfo mInfo = GameManager.localdata.GetMaterialById(id);
        if (mInfo != null)
        {
            return mInfo;
        }
        else
        {
            Debug.Log("恭喜您发现在id为" + id + "且不在表中的神材料！");
            return null;
        }
    }

    public string GetJson()
    {
        JsonData jsonMaterial = new JsonData();
        jsonMaterial["ID"] = id;
        jsonMaterial["Count"] = count;
        return jsonMaterial.ToJson();
    }
}
public class ChestSave
{
    public int id;
    public int count;

    public ChestSave()
    {

    }

    public ChestInfo GetInfo()
    {
        ChestInfo cInfo = GameManager.localdata.GetChestById(id);
        if (cInfo != null)
        {
            return cInfo;
        }
        else
        {
            Debug.Log("恭喜您发现了在id为" + id + "且不在表中的神宝箱！");
            return null;
        }
    }

    /// <summary>
    /// 获取json
    /// </summary>
    /// <returns></returns>
    public string GetJson()
    {
        JsonData jsonChest = new JsonData();
        // This record uses the lower-case keys "id" and "count", unlike the other records.
        jsonChest["id"] = id;
        jsonChest["count"] = count;
        return jsonChest.ToJson();
    }
}

public class EquipSave
{
    /// <summary>
    /// 神兵的ID
    /// </summary>
    public int id;
    public int lv;
    public int star;
    public int host;
    private EquipInfo equipInfo;

    public EquipSave()
    {

    }

    /// <summary>
    /// Copies all four public fields. The cached EquipInfo is fetched again on first use.
    /// </summary>
    public EquipSave(EquipSave _equipsave)
    {
        id = _equipsave.id;
        lv = _equipsave.lv;
        star = _equipsave.star;
        host = _equipsave.host;
    }

    public EquipInfo GetInfo()
    {
        if (equipInfo == null)
        {
            equipInfo = GameManager.localdata.GetEquipInfo(id);
        }
        return equipInfo;
    }

    /// <summary>
    /// 获取Json
    /// </summary>
    /// <returns></returns>
    public string GetJson()
    {
        JsonData jsonEquip = new JsonData();
        jsonEquip["ID"] = id;
        jsonEquip["Lv"] = lv;
        jsonEquip["Star"] = star;
        jsonEquip["Host"] = host;
        return jsonEquip.ToJson();
    }

}

public class EquipPieceSave
{
    public int id;
    public int count;
    public bool isNew;

    public EquipPieceSave()
    {
    }

    public EquipInfo GetInfo()
    {
        return GameManager.localdata.GetEquipInfo(id);
    }

    public string GetJson()
    {
        JsonData jsonEquipPiece = new JsonData();
        jsonEquipPiece["ID"] = id;
        jsonEquipPiece["Count"] = count;
        return jsonEquipPiece.ToJson();
    }
}

public class ShopSave
{
    public int id;
    public int infoID;
    public int itemID;
    public int count;
    public bool canbuy;

    public ShopSave()
    {

    }

    public string GetJson()
    {
        JsonData shopjsonData = new JsonData();
        shopjsonData["ID"] = id;
        shopjsonData["InfoID"] = infoID;
        shopjsonData["ItemID"] = itemID;
        shopjsonData["Count"] = count;
        // Writes 0 when canbuy is true and 1 when it is false, so the reader must invert it.
        shopjsonData["Buy"] = canbuy == true ? 0 : 1;
        return shopjsonData.ToJson();
    }
}

public class CountrySave
{
    /// <summary>
    /// DateTime fields start at MinValue and are written with ToString, which formats with the
    /// current culture.
    /// </summary>
    public System.DateTime cityRefreshTime = System.DateTime.MinValue;
    public int lv;
    public int exp;
    public string coinMineGetTime;
    public float coinMemory;
    public string powerMineGetTime;
    public float powerMemory;
    public System.DateTime cityRefreshMineTime = System.DateTime.MinValue;
    public System.DateTime dataInitTime = System.DateTime.MinValue;
    public int hasDiamondMission;
    public System.DateTime lastAiFightTime = System.DateTime.MinValue;
    public int boxIndex;
    private CountryMineInfo mineinfo;
    public int robTimes;    

    public CountryMineInfo GetMineInfo()
    {
        // Mine info is looked up by country level, so the cache is refreshed after lv changes.
        if (mineinfo == null || mineinfo.id != lv)
        {
            mineinfo = GameManager.localdata.GetCountryMineInfo(lv);
        }
        return mineinfo;
    }

    public string GetJson()
    {
        JsonData countrypro = new JsonData();
        countrypro["Lv"] = lv;
        countrypro["Exp"] = exp;
        countrypro["coinMineGetTime"] = coinMineGetTime;
        countrypro["coinMineMemory"] = coinMemory;
        countrypro["PowerMineGetTime"] = powerMineGetTime;
        countrypro["PowerMineMemory"] = powerMemory;
        countrypro["CityRefreshTime"] = cityRefreshTime.ToString();
        // Keys are written exactly as spelled here and must match whatever reads them. robTimes is
        // not among them.
        countrypro["CityRefrehMineTime"] = cityRefreshMineTime.ToString();
        countrypro["DataInitTime"] = dataInitTime.ToString();
        countrypro["HasDiamondMission"] = hasDiamondMission;
        countrypro["LastAiFightTime"] = lastAiFightTime.ToString();
        countrypro["BoxIndex"] = boxIndex;
        return countrypro.ToJson();
    }
}

public class CountryMissionSave
{
    public int id;
    /// <summary>
    /// Four hero slots, filled by 1-based slot number, where 0 means an empty slot.
    /// </summary>
    public List<int> heroIdList;
    public System.DateTime beginTime;
    public int state;
    public int index;
    private CountryMissionInfo info;

    public CountryMissionSave()
    {
        List<int> li = new List<int>();
        li.Add(0);
        li.Add(0);
        li.Add(0);
        li.Add(0);
        heroIdList = li;
    }

    public CountryMissionSave(CountryMissionSave _save)
    {
        List<int> li = new List<int>();
        li.Add(0);
        li.Add(0);
        li.Add(0);
        li.Add(0);
        heroIdList = li;
        id = _save.id;
        // The hero list is copied into a new List, so later slot changes do not touch the source
        // record.
        heroIdList = new List<int>(_save.heroIdList);
        beginTime = _save.beginTime;
        state = _save.state;
        index = _save.index;
    }

    public CountryMissionInfo GetInfo()
    {
        if (info == null || info.id != id)
        {
            info = GameManager.localdata.GetCountryMissionInfo(id);
        }
        return info;
    }

    public void SetHeroOff(int index)
    {
        // index is 1-based; 0 or a value past the list end throws.
        heroIdList[index - 1] = 0;
    }

    public void SetHeroId(int index, int heroid)
    {
        // A positive id the player does not own is ignored, and 0 clears the slot. A short list is
        // padded up to four entries: with 2 entries and index 4, the loop adds 0 and then heroid.
        // An index outside 1..4 changes no existing slot.
        if (heroid > 0 && GameManager.savedata.GetHeroSave(heroid) == null) return;
        for (int i = 0; i < 4; i++)
        {
            if (i < heroIdList.Count)
            {
                if (i + 1 == index)
                {
                    heroIdList[i] = heroid;
                }
            }
            else
            {
                if (i + 1 == index)
                {
                    heroIdList.Add(heroid);
                }
                else
                {
                    heroIdList.Add(0);
                }
            }
        }
    }
    public int GetHeroListPower()
    {
        int power = 0;
        for (int i = 0; i < heroIdList.Count; i++)
        {
            if (heroIdList[i] > 0)
            {
                // Only filled slots add their hero's current fight power.
                power += GameManager.GetInstance().GetHeroAttribute(heroIdList[i]).fightpower;
            }
        }
        return power;
    }

    public int GetSuccessRate()
    {
        int result = 0;
        // GetInfo is called for its side effect of refreshing the info field, which the next lines
        // read directly.
        GetInfo();
        int herolistpower = GetHeroListPower();
        // All or nothing: 5 when the team's power is below the mission's requirement, 100
        // otherwise.
        if (herolistpower < info.fightPower)
        {
            result = 5;
        }
        else
        {
            result = 100;
        }
        return result;
    }

    public bool GetQualified()
    {
        GetInfo();
        int num = 0;
        for (int i = 0; i < heroIdList.Count; i++)
        {
            if (heroIdList[i] > 0)
            {
                HeroSave herosave = GameManager.savedata.GetHeroSave(heroIdList[i]);
                // With Country.All every filled slot counts; otherwise only heroes from the
                // mission's camp count. Each filled id needs a hero save, because herosave is
                // dereferenced with no check.
                if (info.heroCamp == Country.All)
                {
                    num++;
                }
                else
                {
                    if (herosave.GetInfo().country == info.heroCamp)
                    {
                        num++;
                    }
                }
            }
        }
        // Qualified when the counted heroes reach heroCount, for example 2 of the camp with
        // heroCount 2.
        if (num >= info.heroCount)
        {
            return true;
        }
        return false;
    }

    public string GetJson()
    {
        JsonData jsonMission = new JsonData();
        jsonMission["ID"] = id;
        string strHero = string.Empty;
        for (int i = 0; i < heroIdList.Count; i++)
        {
            strHero += heroIdList[i] + ",";

        }
        // Both constructors give the list four entries, so the trailing-comma removal always has a
        // character to remove.
        strHero = strHero.Remove(strHero.Length - 1);
        jsonMission["HeroId"] = strHero;
        jsonMission["BeginTime"] = beginTime.ToString();
        // state is written under "HadGet" and index under "Inde".
        jsonMission["HadGet"] = state;
        jsonMission["Inde"] = index;
        return jsonMission.ToJson();
    }
}

public class CountryFightSave
{
    public int id;
    public int playerid;
    public int city;
    public int lv;
    public int exp;
    public float coin;
    public System.DateTime coinGetTime = System.DateTime.MinValue;
    public float power;
    public System.DateTime powerGetTime = System.DateTime.MinValue;
    public int bad;
    public int strengthlv;
    public float robRate;
    private AiInfo aiinfo;

    public AiInfo GetAiInfo()
    {
        if (aiinfo == null || aiinfo.id != playerid)
        {
            aiinfo = GameManager.localdata.GetAiInfo(playerid);
            // Shuffle runs only when the cache is filled or refilled, not on every call.
            aiinfo.Shuffle();
        }
        return aiinfo;
    }
    public string GetJson()
    {
        JsonData countryfightjsonData = new JsonData();
        countryfightjsonData["ID"] = id;
        countryfightjsonData["PlayerId"] = playerid;
        countryfightjsonData["City"] = city;
        countryfightjsonData["Lv"] = lv;
        countryfightjsonData["Exp"] = exp;
        countryfightjsonData["Coin"] = coin;
        countryfightjsonData["Power"] = power;
        countryfightjsonData["Bad"] = bad;
        countryfightjsonData["CoinGetTime"] = coinGetTime.ToString();
        countryfightjsonData["PowerGetTime"] = powerGetTime.ToString();
        countryfightjsonData["StrenthLv"] = strengthlv;
        return countryfightjsonData.ToJson();
    }
}

public class CountrySpecialFightSave
{
    public int id;
    public int specialid;
    public int specialcityPositionID;
    public int bad;
    public bool isNew;
    private CountrySpecialFightInfo info;

    public CountrySpecialFightInfo GetInfo()
    {
        if (info == null || info.id != specialid)
        {
            info = GameManager.localdata.GetCountrySpecialFightInfo(specialid);
        }
        return info;
    }

    public string GetJson()
    {
        JsonData countryspecialdata = new JsonData();
        countryspecialdata["ID"] = id;
        countryspecialdata["SpecialId"] = specialid;
        countryspecialdata["SpecialCity"] = specialcityPositionID;
        countryspecialdata["Bad"] = bad;
        return countryspecialdata.ToJson();
    }
}

public class CountryFightRecordSave
{
    public int id;
    public int playerid;
    public int recordType;
    public System.DateTime fightTime = System.DateTime.MinValue;
    public int robbedCoin;
    public int robbedPower;
    public bool isNew;
    private AiInfo aiinfo;

    public AiInfo GetAiInfo()
    {
        if (aiinfo == null || aiinfo.id != playerid)
        {
            aiinfo = GameManager.localdata.GetAiInfo(playerid);
            aiinfo.Shuffle();
        }
        return aiinfo;
    }

    public string GetJson()
    {
        JsonData countryfightrecorddata = new JsonData();
        countryfightrecorddata["ID"] = id;
        countryfightrecorddata["PlayerId"] = playerid;
        countryfightrecorddata["RecordType"] = recordType;
        countryfightrecorddata["FightTime"] = fightTime.ToString();
        countryfightrecorddata["RobbedCoin"] = robbedCoin;
        countryfightrecorddata["RobbedPower"] = robbedPower;
        return countryfightrecorddata.ToJson();
    }
}

public class LuckDrawSave
{
    public int id;
    public int infoid;
    private LuckDrawInfo info;
    public List<int> stat = new List<int>();

    public LuckDrawInfo GetInfo()
    {
        if (info == null || infoid != info.id)
        {
            info = GameManager.localdata.GetLuckDrawInfo(infoid);
        }
        return info;
    }

    public string GetJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["ID"] = id;
        jsonData["InfoId"] = infoid;
        string strstat = string.Empty;
        // Comma-joined like the other lists; stat must hold at least one value for the Remove call
        // to succeed.
        for (int i = 0; i < stat.Count; i++)
        {
            strstat += stat[i] + ",";

        }
        strstat = strstat.Remove(strstat.Length - 1);
        jsonData["Stat"] = strstat;
        return jsonData.ToJson();
    }

}

public class DailyTaskSave
{
    public int id;
    public int state;   //0:正在进行    1：可领取但未领取    2：已领取
    private DailyTaskInfo info;
    public System.DateTime begintime = System.DateTime.MinValue;

    public DailyTaskInfo GetInfo()
    {
        if (info == null || info.id != id)
        {
            info = GameManager.localdata.GetDailyTaskInfo(id);
        }
        return info;
    }

    public int GetProgress()   // 返回的结果是 进行的次数  或者 任务考核的条件 
    {
        int progressget = 0;
        // Each task type reads its own counter from the shared daily progress; a type not listed
        // here returns 0.
        switch (GetInfo().type)
        {
            case DailyTaskType.ArenaFight:
                progressget = GameManager.savedata.dailytaskprogress.arenafight;
                break;
            case DailyTaskType.ArenaVictory:
                progressget = GameManager.savedata.dailytaskprogress.arenavictory;
                break;
            case DailyTaskType.CountryVictory:
                progressget = GameManager.savedata.dailytaskprogress.countryvictory;
                break;
            case DailyTaskType.MysteryBuyTimes:
                progressget = GameManager.savedata.dailytaskprogress.mysterybuytimes;
                break;
            case DailyTaskType.SpecialHeroUpLvTimes:
                progressget = GameManager.savedata.dailytaskprogress.specialherouplvtimes;
                break;
            case DailyTaskType.TrainTimes:
                progressget = GameManager.savedata.dailytaskprogress.traintimes;
                break;
            case DailyTaskType.CountryMissionSuccessTimes:
                progressget = GameManager.savedata.dailytaskprogress.countrymissionsuccesstimes;
                break;
            case DailyTaskType.CountryMissionSendTimes:
                progressget = GameManager.savedata.dailytaskprogress.countrymissionsendtimes;
                break;
            case DailyTaskType.TreasureTimes:
                progressget = GameManager.savedata.dailytaskprogress.treasuretimes;
                break;
            case DailyTaskType.PubTimes:
                progressget = GameManager.savedata.dailytaskprogress.pubtimes;
                break;
            case DailyTaskType.BattleMopUpTimes:
                progressget = GameManager.savedata.dailytaskprogress.battlemopuptimes;
                break;
            case DailyTaskType.RankShopBuyTimes:
                progressget = GameManager.savedata.dailytaskprogress.rankshopbuytimes;
                break;
            case DailyTaskType.ChallengeDiffOnce:
                // Adds the entries from index condition-1 onward. Condition 3 over [1,0,2,4] adds
                // 2 and 4 for a total of 6, and a condition of 1 or less adds every entry.
                int conditionget = GetInfo().condition;
                progressget = 0;
                for (int i = 0; i < GameManager.savedata.dailytaskprogress.challengediffonce.Count; i++)
                {
                    if (i >= conditionget - 1)
                    {
                        progressget += GameManager.savedata.dailytaskprogress.challengediffonce[i];
                    }
                }
                break;
            case DailyTaskType.GodEquipUpLvTimes:
                progressget = GameManager.savedata.dailytaskprogress.godequipuplvtimes;
                break;
            case DailyTaskType.EquipUpLvTimes:  
                progressget = GameManager.savedata.dailytaskprogress.equipuplvtimes;
                break;
        }
        return progressget;
    }

    public string GetJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["ID"] = id;
        jsonData["state"] = state;
        jsonData["BeginTime"] = begintime.ToString();
        return jsonData.ToJson();
    }
}

public class DailyTaskProgress
{
    public int activecount;
    public int arenafight;
    public int arenavictory;
    public int countryvictory;
    public int mysterybuytimes;
    public int specialherouplvtimes;
    public int traintimes;
    public int countrymissionsuccesstimes;
    public int countrymissionsendtimes;
    public int treasuretimes;
    public int pubtimes;
    public int battlemopuptimes;
    public int rankshopbuytimes;
    public List<int> challengediffonce = new List<int>();
    public int godequipuplvtimes;
    public int equipuplvtimes;
    public int drawboxstat1;
    public int drawboxstat2;
    public int drawboxstat3;
    
    public string GetJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["ActiveCount"] = activecount;
        jsonData["ArenaFight"] = arenafight;
        jsonData["ArenaVictory"] = arenavictory;
        jsonData["CountryVictory"] = countryvictory;
        jsonData["MysteryBuyTimes"] = mysterybuytimes;
        jsonData["SpecialHeroUpLvTimes"] = specialherouplvtimes;
        jsonData["TrainTimes"] = traintimes;
        jsonData["CountryMissionSuccess"] = countrymissionsuccesstimes;
        jsonData["CountryMissionSendTimes"] = countrymissionsendtimes;
        jsonData["TreasureTimes"] = treasuretimes;
        jsonData["PubTimes"] = pubtimes;
        jsonData["BattleMopUpTimes"] = battlemopuptimes;
        jsonData["RankShopBuyTimes"] = rankshopbuytimes;
        // challengediffonce must hold at least one value here. countrymissionsuccesstimes is
        // written under "CountryMissionSuccess".
        string strroom = string.Empty;
        for (int i = 0; i <challengediffonce.Count; i++)
        {
            strroom += challengediffonce[i] + ",";
        }
        strroom = strroom.Remove(strroom.Length - 1);
        jsonData["ChallengeDiffOnce"] = strroom;
        jsonData["GodEquipUpLvTimes"] = godequipuplvtimes;
        jsonData["EquipUpLvTimes"] = equipuplvtimes;
        jsonData["DrawBoxStat1"] = drawboxstat1;
        jsonData["DrawBoxStat2"] = drawboxstat2;
        jsonData["DrawBoxStat3"] = drawboxstat3;
        return jsonData.ToJson();
    }

}
