/*
 * The read-only game tables (GameManager.localdata). Init loads each table from
 * Resources/data/<table>.json, a JSON array of the record class of HeroInfo.cs (enums as numbers),
 * links the chapters to their stages, and the Get methods look rows up by id or by rule.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Holds every table loaded by Init and answers lookups by linear search. Each Get call scans its
/// list and returns the first matching row. An absent id gives null from Find or an empty list from
/// FindAll, not an exception.
/// </summary>
public class LocalData
{
    /// <summary>
    /// Other code reads the public tables directly. The private tables below are reached only
    /// through the Get methods of this class.
    /// </summary>
    public List<HeroInfo> herolist;
    public List<SpecialHeroInfo> specialherolist;
    public List<EquipInfo> equiplist;
    public List<MaterialInfo> materials;
    public List<ChestInfo> chests;
    public List<FateInfo> fatelist;
    public List<MapSceneInfo> mapscenes;
    public List<LevelInfo> levellist;
    public List<MapSceneInfo> dailymapscenes;
    public List<LevelInfo> dailylevellist;
    public List<AiInfo> ais;
    public List<RankInfo> ranks;
    public List<CountryMineInfo> countryminelist;
    /// <summary>
    /// Deserialized straight from a JSON array of arrays, so each entry is a whole list of rewards,
    /// addressed by its position rather than by an id.
    /// </summary>
    public List<List<Reward>> countryBoxRewardList;
    public List<LuckDrawInfo> luckdrawlist;

    private List<SkillInfo> skills;
    private List<TalentInfo> talents;
    private List<SoldierInfo> soldiers;
    private List<FixedEquip> fixedequips;
    private List<FixedEquipPrice> fixedequipprices;
    private List<PieceCompose> piececomposes;
    private List<HeroUpdateInfo> heroupdates;
    private List<ShopItemInfo> rankshopitems;
    private List<ShopItemInfo> mysteryitems;
    private List<CountryMissionInfo> countrymissions;
    private List<CountrySpecialFightInfo> countryspecialfights;
    public List<DailyTaskInfo> dailytasks;
    /// <summary>
    /// Keyed by the hero id written as a string, because JSON object keys are strings;
    /// GetDicInfoByHeroID converts the id before looking it up.
    /// </summary>
    private Dictionary<string, DicInfo> dics;
    private List<string> tips;

    /// <summary>
    /// 读取所有表，要在SaveData.Init之前调用
    /// </summary>
    public void Init()
    {
        herolist = Load<List<HeroInfo>>("hero");
        specialherolist = Load<List<SpecialHeroInfo>>("specialhero");
        equiplist = Load<List<EquipInfo>>("equip");
        materials = Load<List<MaterialInfo>>("material");
        chests = Load<List<ChestInfo>>("chest");
        fatelist = Load<List<FateInfo>>("fate");
        mapscenes = Load<List<MapSceneInfo>>("mapscene");
        levellist = Load<List<LevelInfo>>("level");
        dailymapscenes = Load<List<MapSceneInfo>>("dailymapscene");
        dailylevellist = Load<List<LevelInfo>>("dailylevel");
        ais = Load<List<AiInfo>>("ai");
        ranks = Load<List<RankInfo>>("rank");
        countryminelist = Load<List<CountryMineInfo>>("countrymine");
        countryBoxRewardList = Load<List<List<Reward>>>("countrybox");
        luckdrawlist = Load<List<LuckDrawInfo>>("luckdraw");
        skills = Load<List<SkillInfo>>("skill");
        talents = Load<List<TalentInfo>>("talent");
        soldiers = Load<List<SoldierInfo>>("soldier");
        fixedequips = Load<List<FixedEquip>>("fixedequip");
        fixedequipprices = Load<List<FixedEquipPrice>>("fixedequipprice");
        piececomposes = Load<List<PieceCompose>>("piececompose");
        heroupdates = Load<List<HeroUpdateInfo>>("heroupdate");
        rankshopitems = Load<List<ShopItemInfo>>("rankshop");
        mysteryitems = Load<List<ShopItemInfo>>("mystery");
        countrymissions = Load<List<CountryMissionInfo>>("countrymission");
        countryspecialfights = Load<List<CountrySpecialFightInfo>>("countryspecialfight");
        dailytasks = Load<List<DailyTaskInfo>>("dailytask");
        dics = Load<Dictionary<string, DicInfo>>("dic");
        tips = Load<List<string>>("tips");

        //章节的关卡列表按LevelIds填
        foreach (MapSceneInfo scene in mapscenes)
        {
            // The level tables must already be loaded here, because GetLevelInfo reads them.
            // GetLevelInfo picks the main or daily list by id, so a scene's LevelIds resolve only
            // if each id is on the matching side of 1000. An id with no row leaves a null in
            // LevelList at that position.
            scene.LevelList = scene.LevelIds.ConvertAll(GetLevelInfo);
        }
        foreach (MapSceneInfo scene in dailymapscenes)
        {
            // Daily scenes are linked the same way, so their level ids must be above 1000 to be
            // found in dailylevellist.
            scene.LevelList = scene.LevelIds.ConvertAll(GetLevelInfo);
        }
    }

    /// <summary>
    /// Reads Resources/data/&lt;table&gt; as a TextAsset and gives its whole text to LitJson, which
    /// builds T from it. T must mirror the JSON shape: a list of records for an array, or a
    /// Dictionary&lt;string, ...&gt; for an object.
    /// </summary>
    private T Load<T>(string table)
    {
        TextAsset text = Resources.Load<TextAsset>("data/" + table);
        return JsonMapper.ToObject<T>(text.text);
    }

    public HeroInfo GetHeroInfo(int id)
    {
        return herolist.Find(p => p.id == id);
    }

    public List<HeroInfo> GetHeroInfoByQuality(Quality quality)
    {
        // Only heroes flagged canuse are returned; rows with canuse false are still reachable
        // through GetHeroInfo.
        return herolist.FindAll(p => p.canuse && p.quality == quality);
    }

    public List<HeroInfo> GetHeroInfoByQuality(Quality quality, SoldierType type)
    {
        // Looks up each candidate's soldier row to compare its type, so every usable hero of that
        // quality needs a soldierid present in the soldier table.
        return herolist.FindAll(p => p.canuse && p.quality == quality && GetSoldierInfo(p.soldierid).type == type);
    }

    public List<HeroInfo> GetHeroInfoByCountry(Country country)
    {
        return herolist.FindAll(p => p.canuse && p.country == country);
    }

    public EquipInfo GetEquipInfo(int id)
    {
        return equiplist.Find(p => p.id == id);
    }

    public List<EquipInfo> GetEquipInfoListByQuality(Quality quality)
    {
        return equiplist.FindAll(p => p.quality == quality);
    }

    public MaterialInfo GetMaterialById(int id)
    {
        return materials.Find(p => p.id == id);
    }

    public ChestInfo GetChestById(int id)
    {
        return chests.Find(p => p.id == id);
    }

    public SkillInfo GetSkillInfo(int id)
    {
        return skills.Find(p => p.id == id);
    }

    public TalentInfo GetTalentInfo(int id)
    {
        return talents.Find(p => p.id == id);
    }

    public SoldierInfo GetSoldierInfo(int id)
    {
        return soldiers.Find(p => p.id == id);
    }

    public FateInfo GetFateInfo(int id)
    {
        return fatelist.Find(p => p.id == id);
    }

    /// <summary>
    /// 武将缘分里的神兵，没有时为0
    /// </summary>
    public int GetHeroFateEquip(int heroid)
    {
        // Walks the hero's fates in table order and returns the first fate with a non-zero equip,
        // so when several fates name an equip only the first counts.
        foreach (int fateid in GetHeroInfo(heroid).fatelist)
        {
            FateInfo fate = GetFateInfo(fateid);
            if (fate.equip != 0)
            {
                return fate.equip;
            }
        }
        return 0;
    }

    public FixedEquip GetFixedEquip(int id)
    {
        return fixedequips.Find(p => p.id == id);
    }

    /// <summary>
    /// 固定装备从lv升一级的铜钱，每个品质一行
    /// </summary>
    public int GetFixedEquipPrice(int lv, Quality quality)
    {
        // The row is found by the numeric value of the quality, and lv is 1-based: lv 1 reads
        // price[0], the cost of going from level 1 to 2.
        return fixedequipprices.Find(p => p.id == (int)quality).price[lv - 1];
    }

    /// <summary>
    /// 碎片合成（star为0）或从star升星所需的碎片数
    /// </summary>
    public int GetComposeAllCount(Quality quality, int star = 0)
    {
        // count is indexed by star directly: star 0 gives the pieces needed to compose, star 2 the
        // pieces needed to go from 2 stars to 3.
        return piececomposes.Find(p => p.quality == quality).count[star];
    }

    /// <summary>
    /// 训练营从lv练到targetlv的分钟数
    /// </summary>
    public float GetHeroUpdateTime(int lv, int targetlv)
    {
        float time = 0;
        // Each heroupdate row id is the level it upgrades from, so the range runs from lv
        // inclusive to targetlv exclusive. For example, lv 3 to targetlv 5 adds the times of rows
        // 3 and 4; a targetlv not above lv gives 0.
        foreach (HeroUpdateInfo info in heroupdates.FindAll(p => p.id >= lv && p.id < targetlv))
        {
            time += info.time;
        }
        return time;
    }

    /// <summary>
    /// 训练营从lv立即练到targetlv的价格
    /// </summary>
    public int GetTrainPrice(int lv, int targetlv)
    {
        int price = 0;
        // Uses the same half-open range as GetHeroUpdateTime but sums quickprice instead of time,
        // so both results always cover the same rows.
        foreach (HeroUpdateInfo info in heroupdates.FindAll(p => p.id >= lv && p.id < targetlv))
        {
            price += info.quickprice;
        }
        return price;
    }

    /// <summary>
    /// 图鉴，没配置的武将返回空的图鉴
    /// </summary>
    public DicInfo GetDicInfoByHeroID(int heroid)
    {
        DicInfo info;
        if (!dics.TryGetValue(heroid.ToString(), out info))
        {
            // Unknown heroes get a fresh empty DicInfo that is not stored, so each such call
            // returns a new object.
            info = new DicInfo();
        }
        return info;
    }

    /// <summary>
    /// 章节，id大于1000为每日关卡的章节
    /// </summary>
    public MapSceneInfo GetMapSceneInfo(int id)
    {
        // The split is strict: id 1000 still goes to the main scenes, and 1001 goes to the daily
        // ones.
        return (id > 1000 ? dailymapscenes : mapscenes).Find(p => p.id == id);
    }

    /// <summary>
    /// 关卡，id大于1000为每日关卡
    /// </summary>
    public LevelInfo GetLevelInfo(int id)
    {
        return (id > 1000 ? dailylevellist : levellist).Find(p => p.id == id);
    }

    /// <summary>
    /// 已通关的最后一关之后的关卡：[关卡id, 章节id]；全部通关时停在最后一关
    /// </summary>
    public int[] GetNextLevel(int levelid)
    {
        // Tries the level after levelid first. If it has no row, as after the last level, it falls
        // back to levelid itself. Only when both are missing does it return {0, 0}.
        LevelInfo info = GetLevelInfo(levelid + 1);
        if (info == null)
        {
            info = GetLevelInfo(levelid);
        }
        if (info == null)
        {
            return new int[] { 0, 0 };
        }
        return new int[] { info.id, info.mapID };
    }

    /// <summary>
    /// 关卡掉落：每种掉落最多maxCount次，每次chance%
    /// </summary>
    public List<Reward> GetLevelReward(int id)
    {
        List<Reward> rewards = new List<Reward>();
        // Each RewardChance is rolled independently, so one call can drop several kinds of reward.
        foreach (RewardChance rc in GetLevelInfo(id).rewardChanceList)
        {
            int times = 0;
            for (int i = 0; i < rc.maxCount; i++)
            {
                // With ints, Random.Range(0, 100) returns 0 to 99, so chance works as a
                // percentage: chance 30 succeeds on 30 of the 100 values, 0 never succeeds and 100
                // always does.
                if (Random.Range(0, 100) < rc.chance)
                {
                    times++;
                }
            }
            if (times > 0)
            {
                // All hits are merged into one Reward: with count 5, maxCount 3 and two hits, the
                // reward carries count 10. A reward with no hits is left out.
                rewards.Add(new Reward(rc.reward.type, rc.reward.id, rc.reward.count * times));
            }
        }
        return rewards;
    }

    public AiInfo GetAiInfo(int id)
    {
        return ais.Find(p => p.id == id);
    }

    public RankInfo GetRankInfo(int id)
    {
        return ranks.Find(p => p.id == id);
    }

    public ShopItemInfo GetRankShopItemInfo(int id)
    {
        return rankshopitems.Find(p => p.id == id);
    }

    public ShopItemInfo GetRankShopItemInfo(RewardType type, int itemid)
    {
        // Returns the first rank shop row selling this reward type and item id; any duplicate row
        // after it is never reached.
        return rankshopitems.Find(p => p.rewardType == type && p.itemID == itemid);
    }

    public ShopItemInfo GetMysteryItemInfo(int id)
    {
        return mysteryitems.Find(p => p.id == id);
    }

    /// <summary>
    /// 神秘商店的商品：碎片按品质（itemID为0），材料按品质和材料id
    /// </summary>
    public ShopItemInfo GetMysteryItemInfo(RewardType type, Quality quality, int itemid)
    {
        // A row with itemID 0 matches any itemid of that type and quality. Rows are tried in table
        // order, so a specific row placed after a wildcard row of the same type and quality is
        // never returned.
        return mysteryitems.Find(p => p.rewardType == type && p.quality == quality && (p.itemID == 0 || p.itemID == itemid));
    }

    /// <summary>
    /// 主公府等级lv的信息，没有该等级时为null
    /// </summary>
    public CountryMineInfo GetCountryMineInfo(int lv)
    {
        return countryminelist.Find(p => p.id == lv);
    }

    public CountryMissionInfo GetCountryMissionInfo(int id)
    {
        return countrymissions.Find(p => p.id == id);
    }

    /// <summary>
    /// 难度不高于difficulty的主公府任务
    /// </summary>
    public List<CountryMissionInfo> GetCountryMissionInfoByDifficulty(int difficulty)
    {
        // Cumulative: difficulty 3 returns every mission whose difficulty is 3 or less, not only
        // those of exactly 3.
        return countrymissions.FindAll(p => p.difficulty <= difficulty);
    }

    public CountrySpecialFightInfo GetCountrySpecialFightInfo(int id)
    {
        return countryspecialfights.Find(p => p.id == id);
    }

    public List<CountrySpecialFightInfo> GetCountrySpecialFightInfoByType(int type)
    {
        // type is compared as a plain int, and every matching fight is returned in table order.
        return countryspecialfights.FindAll(p => p.type == type);
    }

    public LuckDrawInfo GetLuckDrawInfo(int id)
    {
        return luckdrawlist.Find(p => p.id == id);
    }

    public DailyTaskInfo GetDailyTaskInfo(int id)
    {
        return dailytasks.Find(p => p.id == id);
    }

    public string GetTips()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // tips.Count - 1 and every tip can be picked.
        return tips[Random.Range(0, tips.Count)];
    }
}

/// <summary>
/// One row of the dailytask table. MainMenu compares a DailyTaskSave's progress with GetCondition
/// to light the task red point.
/// </summary>
public class DailyTaskInfo
{
    public int id;
    public string name;
    public string note;
    public DailyTaskType type;
    /// <summary>
    /// For most types this is the count to reach. For ChallengeDiffOnce it holds a difficulty
    /// instead, which is why GetCondition replaces it.
    /// </summary>
    public int condition;
    public int active;
    /// <summary>
    /// Starts as an empty list, so a row whose JSON has no rewardlist still has a usable, empty
    /// list.
    /// </summary>
    public List<Reward> rewardlist = new List<Reward>();

    /// <summary>
    /// 要完成的次数；ChallengeDiffOnce的condition是难度，完成一次即可
    /// </summary>
    public int GetCondition()
    {
        // A ChallengeDiffOnce row with condition 3 needs only 1 completion; any other type needs
        // condition completions.
        return type == DailyTaskType.ChallengeDiffOnce ? 1 : condition;
    }

    public string GetNote()
    {
        return note;
    }
}

/// <summary>
/// 固定装备升到下一个10级的花费（GameManager.GetFixedEquipAddLevel）
/// </summary>
public class FixedEquipLevelCost
{
    public int toMaxCoin;
}
