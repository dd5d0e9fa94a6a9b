/*
 * Holds plain configuration records for heroes, equipment, skills, talents, soldiers, levels, AI
 * opponents, missions and shop items, plus small helpers that turn their values into display text,
 * pick sound names or measure team strength. Display text is built from Chinese labels chosen by
 * switch statements on enum fields. LevelInfo, AiInfo and CountrySpecialFightInfo repeat the same
 * team logic over teamlist and specialherolist. They sum fight power from
 * GameManager.GetInstance(), pick the strongest hero, and turn slots into HeroSave entries. Hero,
 * soldier and equipment lookups go through GameManager.localdata, and ownership checks go through
 * GameManager.savedata. Team entries whose id is 0 act as empty slots.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-hero record with no methods. Other code here reads soldierid (AiInfo.Shuffle uses it to find
/// the soldier type that decides front or back placement) and name (FateInfo.GetDesByTest shows
/// it).
/// </summary>
public class HeroInfo
{
    public int id = 0;
    public Quality quality;
    public Country country;
    public FightType fighttype;
    public string name;
    public Gender gender;
    public int hp = 0;
    public int lvhp = 0;
    public int att = 0;
    public int lvatt = 0;
    public int def = 0;
    public int lvdef = 0;
    public int def2 = 0;
    public int lvdef2 = 0;
    public float speed = 0;

    public string icon;
    public int soldierid = 0;
    public int soldiercount;
    public string weapon;
    public float attackcd = 0;
    public List<int> stephp = new List<int>();
    public List<int> stepatt = new List<int>();
    public List<int> stepdef = new List<int>();
    public List<int> stepdef2 = new List<int>();
    public List<int> fixedequiplist = new List<int>();
    public List<int> fatelist = new List<int>();
    public List<int> skilllist = new List<int>();
    public List<int> talentlist = new List<int>();
    public string sound = string.Empty;
    public string skillsound = string.Empty;
    public float skillSkeleton = 0.5f;
    public bool canuse = true;
}

/// <summary>
/// Record whose advancement materials are kept as two fixed field pairs, one for step 1 and one for
/// step 2. It is read through GetMaterialID and GetMaterialNum rather than by index.
/// </summary>
public class SpecialHeroInfo
{
    public int id = 0;
    public List<string> name = new List<string>();
    public int att = 0;
    public int attLv = 0;
    public int attStep = 0;
    public List<int> attNum = new List<int>();
    public float attackcd = 0;
    public List<int> lvUpPrice = new List<int>();
    public int unlockPrice = 0;
    public int materialID10 = 0;
    public int materialNum10 = 0;
    public int materialID20 = 0;
    public int materialNum20 = 0;

    /// <summary>
    /// Maps step 1 to materialID10 and step 2 to materialID20. Any other step, such as 0 or 3, logs
    /// an error and returns -1, so a caller must test for -1 before using the result as an item id.
    /// </summary>
    public int GetMaterialID(int step)
    {
        if (step == 1)
        {
            return materialID10;
        }
        else if (step == 2)
        {
            return materialID20;
        }
        else
        {
            Debug.LogError("不存在step:" + step + "的车子升阶石");
            return -1;
        }
    }
    /// <summary>
    /// Uses the same step mapping as GetMaterialID, so step 2 returns materialNum20. For an unknown
    /// step it returns -1, which is a failure marker and not a count, so it must not be added into
    /// material totals.
    /// </summary>
    public int GetMaterialNum(int step)
    {
        if (step == 1)
        {
            return materialNum10;
        }
        else if (step == 2)
        {
            return materialNum20;
        }
        else
        {
            Debug.LogError("不存在step:" + step + "的车子升阶石");
            return -1;
        }
    }
}


/// <summary>
/// Links a hero (heroID) either to a set of other heroes in herolist or, when herolist is empty, to
/// one equipment id in equip. The bonuses it grants are kept as parallel lists: addtypelist[i]
/// pairs with addlist[i].
/// </summary>
public class FateInfo
{
    public int heroID = 0;
    public int id;
    public string name;
    public string des;
    public int equip = 0;
    public List<int> herolist = new List<int>();
    public List<AddType> addtypelist = new List<AddType>();
    public List<int> addlist = new List<int>();

    public FateInfo()
    {

    }
    /// <summary>
    /// Sets only the owner hero and the record id. The lists keep their empty defaults until
    /// filled.
    /// </summary>
    public FateInfo(int heroID, int id)
    {
        this.heroID = heroID;
        this.id = id;
    }

    /// <summary>
    /// Walks addtypelist and reads addlist at the same index, so addlist must be at least as long
    /// as addtypelist or the indexer throws. For example, one type whose name is "攻击" with value 10
    /// gives "攻击+10% ", with a trailing space after every entry. Empty lists give an empty string.
    /// </summary>
    public string GetAddText()
    {
        string result = string.Empty;
        for (int i = 0; i < addtypelist.Count; i++)
        {
            result += GameManager.GetInstance().GetAddTypeName(addtypelist[i]) + "+" + addlist[i] + "% ";
        }
        return result;
    }

    /// <summary>
    /// herolist takes priority: when it has entries, equip is ignored. Each hero name is looked up
    /// in localdata. A hero with no save entry (GetHeroSave returns null) is wrapped in a [color]
    /// markup tag so it renders differently from owned heroes. Names are separated by spaces. With
    /// an empty herolist, the result is just the name of the equipment with id equip.
    /// </summary>
    public string GetDesByTest()
    {
        string desc = string.Empty;
        if (herolist.Count > 0)
        {
            for (int i = 0; i < herolist.Count; i++)
            {
                if (GameManager.savedata.GetHeroSave(herolist[i]) == null)
                {
                    desc += "[color=#707070]" + GameManager.localdata.GetHeroInfo(herolist[i]).name + "[/color] ";
                }
                else
                {
                    desc += GameManager.localdata.GetHeroInfo(herolist[i]).name + " ";
                }
            }
        }
        else
        {
            desc += GameManager.localdata.GetEquipInfo(equip).name;
        }
        return desc;
    }
}

/// <summary>
/// Plain record with no methods. Its lists are filled and read by other code.
/// </summary>
public class FixedEquip
{
    public int id = 0;
    public AddType addtype;
    public int add = 0;
    public List<int> addLv = new List<int>();
    public List<int> addStep = new List<int>();
    public List<string> icon = new List<string>();
    public List<string> name = new List<string>();
    public List<int> materialID = new List<int>();
    public List<int> materialCount = new List<int>();
}
public class FixedEquipPrice
{
    public int id = 0;
    public List<int> price = new List<int>();
}
/// <summary>
/// Serializable so Unity can store it inside other serialized objects and show it in the inspector.
/// It pairs one bonus type with its value.
/// </summary>
[System.Serializable]
public class AddtionInfo
{
    public AddType addtype;
    public int addvalue;

    /// <summary>
    /// Gives a label plus value only for HP, ATT, DEF1, DEF2 and CRITALUP. For example, ATT with
    /// addvalue 25 gives "攻击：25". Any other AddType returns an empty string, so the value is not
    /// shown at all.
    /// </summary>
    public string GetDes()
    {
        switch (addtype)
        {
            case AddType.HP:
                return "生命：" + addvalue;
            case AddType.ATT:
                return "攻击：" + addvalue;
            case AddType.DEF1:
                return "防御：" + addvalue;
            case AddType.DEF2:
                return "技能抗性：" + addvalue;
            case AddType.CRITALUP:
                return "暴击：" + addvalue;
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns the same labels as GetDes but without the value, so the caller appends its own
    /// formatted number. Unlisted add types again give an empty string.
    /// </summary>
    public string GetEquipDes()
    {
        switch (addtype)
        {
            case AddType.HP:
                return "生命：";
            case AddType.ATT:
                return "攻击：";
            case AddType.DEF1:
                return "防御：";
            case AddType.DEF2:
                return "技能抗性：";
            case AddType.CRITALUP:
                return "暴击：";
        }
        return string.Empty;
    }
}
/// <summary>
/// Equipment record with parallel bonus lists: addTypes[i] goes with addValue[i], lvValue[i] and
/// starValue[i]. meterialID and meterialNum pair up the same way.
/// </summary>
public class EquipInfo
{
    public int id = 0;
    public string name;
    public Quality quality;
    public string icon;
    public string des;
    public Country country;
    public List<AddType> addTypes = new List<AddType>();
    public List<int> addValue = new List<int>();
    public List<int> lvValue = new List<int>();
    public List<int> starValue = new List<int>();
    public List<int> meterialID = new List<int>();
    public List<int> meterialNum = new List<int>();
}

/// <summary>
/// Serializable skill record that describes damage, targeting, one buff and a trigger condition.
/// The text, sound and classification helpers below all read these enum fields.
/// </summary>
[System.Serializable]
public class SkillInfo
{
    public int id = 0;
    public string name;
    public string icon;
    public string des;
    public string desDetail;
    public DamageType damagetype;
    public int damagevalue = 0;
    public TargetType targetype;
    public float targetvalue = 0;
    public BuffType bufftype;
    public int buffvalue = 0;
    public float bufftime = 0;
    public UseType usetype;
    public int usevalue = 0;
    public string weapon = "0";
    public string hitfx = "0";
    public SkillInfo()
    {

    }

    /// <summary>
    /// Copy constructor that copies id, name, the damage, target, buff and use fields, hitfx and
    /// weapon. icon, des and desDetail are not copied and stay null on the new instance.
    /// </summary>
    public SkillInfo(SkillInfo skill)
    {
        this.id = skill.id;
        this.name = skill.name;
        this.damagetype = skill.damagetype;
        this.damagevalue = skill.damagevalue;
        this.targetype = skill.targetype;
        this.targetvalue = skill.targetvalue;
        this.bufftype = skill.bufftype;
        this.buffvalue = skill.buffvalue;
        this.bufftime = skill.bufftime;
        this.usetype = skill.usetype;
        this.usevalue = skill.usevalue;
        this.hitfx = skill.hitfx;
        this.weapon = skill.weapon;
    }
    /// <summary>
    /// Joins four comma-separated parts: damage, target, buff with value and duration, then the
    /// trigger. For example, DAMAGE 150, SELFHERO, ATTUP with buffvalue 20 and bufftime 3, and CD
    /// with usevalue 5 gives "伤害技能150%,自己,攻击提升20%3秒,CD5". Enum values without a case, such as
    /// TARGETTEAM or RANDSELFTEAMBYSELF, add nothing for their part.
    /// </summary>
    public string GetDesByTest()
    {
        string desc = string.Empty;

        // 伤害类型
        switch (damagetype)
        {
            case DamageType.DAMAGE:
                desc += "伤害技能" + damagevalue + "%,";
                break;
            // NULL and BUFF share one label, so the text cannot tell a pure buff skill from an
            // empty one.
            case DamageType.NULL:
            case DamageType.BUFF:
                desc += "无伤害技能,";
                break;
            case DamageType.RECOVER:
                desc += "回血技能" + damagevalue + "%,";
                break;
        }

        // 作⽤⽬标
        switch (targetype)
        {
            case TargetType.SELFHERO:
                desc += "自己,";
                break;
            case TargetType.SELFTEAM:
                desc += "自己部队,";
                break;
            case TargetType.RANGE:
                desc += "范围" + targetvalue + ",";
                break;
            case TargetType.RANDSELFTEAM:
                desc += "随机己方部队,";
                break;
            case TargetType.RANDENEMYTEAM:
                desc += "随机敌方部队,";
                break;
            case TargetType.FRONTTEAM:
                desc += "前排部队,";
                break;
            case TargetType.BACKTEAM:
                desc += "后排部队,";
                break;
            case TargetType.ROW:
                desc += "直线瞬爆,";
                break;
            case TargetType.RANDENEMYHERO:
                desc += "随机敌将,";
                break;
            case TargetType.TARGETHERO:
                desc += "目标敌将,";
                break;
            case TargetType.LOWHPTEAM:
                desc += "血量最低,";
                break;
        }


        // BUff
        switch (bufftype)
        {
            case BuffType.NULL:
                desc += "无buff";
                break;
            case BuffType.HPUP:
                desc += "血量提升";
                break;
            case BuffType.ATTUP:
                desc += "攻击提升";
                break;
            case BuffType.DEFUP:
                desc += "防御提升";
                break;
            case BuffType.DEF2UP:
                desc += "魔抗提升";
                break;
            case BuffType.SHIELD:
                desc += "伤害减免（护盾）";
                break;
            case BuffType.GOD:
                desc += "无敌";
                break;
            case BuffType.INGOREDODGE:
                desc += "必中";
                break;
            case BuffType.DMGUP:
                desc += "最终伤害提升";
                break;
            case BuffType.ATTSPEEDUP:
                desc += "攻速提升";
                break;
            case BuffType.CRITALUP:
                desc += "暴击率提升";
                break;
            case BuffType.CRITALDMGUP:
                desc += "暴击伤害提升";
                break;
            case BuffType.DODGEUP:
                desc += "命中上升";
                break;
            case BuffType.ATTDOWN:
                desc += "攻击下降";
                break;
            case BuffType.DEFDOWN:
                desc += "防御下降";
                break;
            case BuffType.DEF2DOWN:
                desc += "技能抗性下降";
                break;
            case BuffType.LOSEHPUP:
                desc += "受伤增加";
                break;
            case BuffType.ATTSPEEDDOWN:
                desc += "攻速下降";
                break;
            case BuffType.RECOVERDOWN:
                desc += "回复效果下降";
                break;
            case BuffType.POISON:
                desc += "中毒";
                break;
            case BuffType.MISS:
                desc += "命中率下降";
                break;
            case BuffType.STUN:
                desc += "眩晕";
                break;
            case BuffType.BURN:
                desc += "烧伤";
                break;
            case BuffType.SP:
                desc += "怒气加快";
                break;
            case BuffType.MORETARGER:
                desc += "更多目标";
                break;
            case BuffType.CLEARDEBUFF:
                desc += "清除减益";
                break;
            case BuffType.LOSEHP:
                desc += "真实伤害";
                break;
            case BuffType.STUNPER:
                desc += "增加眩晕概率";
                break;
            case BuffType.ATTLOSEHP:
                desc += "真实伤害b";
                break;
        }
        // This is appended whatever bufftype is, so a skill with no buff still ends its buff part
        // with "0%0秒,".
        desc += buffvalue + "%" + bufftime + "秒,";

        switch (usetype)
        {
            case UseType.NULL:
                desc += "主动";
                break;
            case UseType.CD:
                desc += "CD" + usevalue;
                break;
            case UseType.DEAD:
                desc += "死亡时触发";
                break;
            case UseType.SAMECOUNTRY:
                desc += "有相同国家在场" + usevalue;
                break;
            case UseType.SELFHPLOW:
                desc += "自身血量低于" + usevalue;
                break;
            case UseType.TARGETHPLOW:
                desc += "目标血量低于" + usevalue;
                break;
            case UseType.TARGETHPHIGH:
                desc += "目标血量大于" + usevalue;
                break;
            case UseType.STARTBATTLE:
                desc += "开场时";
                break;
        }
        return desc;
    }

    /// <summary>
    /// Short buff label for display. Among the buff types this file names, NULL, POISON, STUN,
    /// BURN, MORETARGER and LOSEHP have no case and return an empty string. Some labels also differ
    /// in wording from the ones GetDesByTest uses for the same type.
    /// </summary>
    public string GetBuffName()
    {
        switch (bufftype)
        {
            case BuffType.HPUP:
                return "生命提升";
            case BuffType.ATTUP:
                return "攻击提升";
            case BuffType.DEFUP:
                return "物防提升";
            case BuffType.DEF2UP:
                return "技能抗性提升";
            case BuffType.SHIELD:
                return "伤害减免";
            case BuffType.GOD:
                return "无敌";
            case BuffType.INGOREDODGE:
                return "必中";
            case BuffType.DMGUP:
                return "最终伤害提升";
            case BuffType.ATTSPEEDUP:
                return "攻速提升";
            case BuffType.CRITALUP:
                return "暴击率提升";
            case BuffType.CRITALDMGUP:
                return "暴击伤害提升";
            case BuffType.DODGEUP:
                return "闪避率上升";
            case BuffType.ATTDOWN:
                return "攻击下降";
            case BuffType.DEFDOWN:
                return "物防下降";
            case BuffType.DEF2DOWN:
                return "技能抗性下降";
            case BuffType.LOSEHPUP:
                return "受到伤害增加";
            case BuffType.ATTSPEEDDOWN:
                return "攻速下降";
            case BuffType.RECOVERDOWN:
                return "回复效果下降";
            case BuffType.MISS:
                return "命中率下降";
            case BuffType.SP:
                return "怒气加快";
            case BuffType.CLEARDEBUFF:
                return "净化";
            case BuffType.STUNPER:
                return "眩晕概率提升";
            case BuffType.ATTLOSEHP:
                return "附带真实伤害";
        }
        return string.Empty;
    }
    /// <summary>
    /// 判断这个buff好还是坏
    /// </summary>
    /// <returns></returns>
    public bool IsGoodBuff()
    {
        // Returns true only for the listed positive buffs. Everything else returns false,
        // including NULL and any type not named in either list, so false does not by itself mean
        // the buff is harmful.
        switch (bufftype)
        {
            case BuffType.HPUP:
            case BuffType.ATTUP:
            case BuffType.DEFUP:
            case BuffType.DEF2UP:
            case BuffType.SHIELD:
            case BuffType.GOD:
            case BuffType.INGOREDODGE:
            case BuffType.DMGUP:
            case BuffType.ATTSPEEDUP:
            case BuffType.CRITALUP:
            case BuffType.CRITALDMGUP:
            case BuffType.DODGEUP:
            case BuffType.SP:
            case BuffType.MORETARGER:
            case BuffType.CLEARDEBUFF:
            case BuffType.STUNPER:
            case BuffType.ATTLOSEHP:
                return true;
            case BuffType.ATTDOWN:
            case BuffType.DEFDOWN:
            case BuffType.DEF2DOWN:
            case BuffType.LOSEHPUP:
            case BuffType.ATTSPEEDDOWN:
            case BuffType.RECOVERDOWN:
            case BuffType.POISON:
            case BuffType.MISS:
            case BuffType.STUN:
            case BuffType.BURN:
            case BuffType.LOSEHP:
                return false;
        }
        return false;
    }

    /// <summary>
    /// 获取buff的特效音乐
    /// </summary>
    /// <param name="progress">在哪个界面使用此方法</param>
    /// <returns></returns>
    public string GetBuffSound(BattleProgress progress)
    {
        // Positive buffs get a level-up sound, except team-wide targets outside the FIGHTING
        // progress, which get "21-Rain". BURN, STUN and POISON each have their own hit sound.
        // Every other type, including the remaining debuffs and NULL, falls back to yxSkill1010.
        // Sound names are returned as the SoundName member's name string.
        switch (bufftype)
        {
            // This case list matches the true branch of IsGoodBuff. A positive buff added to only
            // one of the two methods would end up at the yxSkill1010 default here.
            case BuffType.HPUP:
            case BuffType.ATTUP:
            case BuffType.DEFUP:
            case BuffType.DEF2UP:
            case BuffType.SHIELD:
            case BuffType.GOD:
            case BuffType.INGOREDODGE:
            case BuffType.DMGUP:
            case BuffType.ATTSPEEDUP:
            case BuffType.CRITALUP:
            case BuffType.CRITALDMGUP:
            case BuffType.DODGEUP:
            case BuffType.SP:
            case BuffType.MORETARGER:
            case BuffType.CLEARDEBUFF:
            case BuffType.STUNPER:
            case BuffType.ATTLOSEHP:
                if (IsTeamTarget() && progress != BattleProgress.FIGHTING)
                {
                    return "21-Rain";
                }
                return SoundName.equip_uplevel.ToString();
            case BuffType.BURN:
                return SoundName.hit_burn.ToString();
            case BuffType.STUN:
                return SoundName.z_effect_xuanyun.ToString();
            case BuffType.POISON:
                return SoundName.hit_poison.ToString();
        }
        return SoundName.yxSkill1010.ToString();
    }

    // 是否是目标是，整个部队的buffTarget
    public bool IsTeamTarget()
    {
        // True for the eight whole-team target types listed. SELFHERO, RANGE, ROW, RANDENEMYHERO,
        // TARGETHERO and any other type return false. GetBuffSound uses this to choose a different
        // sound for team-wide buffs.
        switch (targetype)
        {
            case TargetType.SELFTEAM:
            case TargetType.TARGETTEAM:
            case TargetType.RANDSELFTEAM:
            case TargetType.RANDENEMYTEAM:
            case TargetType.FRONTTEAM:
            case TargetType.BACKTEAM:
            case TargetType.LOWHPTEAM:
            case TargetType.RANDSELFTEAMBYSELF:
                return true;
        }
        return false;
    }
}

/// <summary>
/// Talent record: one AddType with a single value. GetDes renders it as a bonus line.
/// </summary>
public class TalentInfo
{ public int id = 0;
    public string name;
    public string icon;
    public string des;
    public string desSmall;
    public AddType type;
    public int value = 0;

    /// <summary>
    /// Label is chosen for eight add types. Any other type leaves the label empty, but the value is
    /// still appended.
    /// </summary>
    public string GetDes()
    {
        string desc = string.Empty;
        switch (type)
        {
            case AddType.HP:
                desc = "生命+";
                break;
            case AddType.ATT:
                desc = "攻击+";
                break;
            case AddType.DEF1:
                desc = "防御+";
                break;
            case AddType.DEF2:
                desc = "技能抗性+";
                break;

            case AddType.LOSEHPDOWN:
                desc = "伤害减免+";
                break;
            case AddType.DMGUP:
                desc = "最终伤害+";
                break;
            case AddType.CRITALUP:
                desc = "暴击概率+";
                break;
            case AddType.CRITALDMGUP:
                desc = "暴击伤害+";
                break;
            default:
                break;
        }
        // Relies on the numeric order of AddType: members whose underlying value is at most 4 are
        // shown as a flat number, and later ones get a percent sign. For example, a type with
        // value 3 and value 50 appends "50", while one with value 6 and value 5 appends "5%".
        // Reordering the enum changes this formatting.
        if (((int)type) <= 4)
        {
            desc += value + string.Empty;
        }
        else
        {
            desc += value + "%";
        }
        return desc;
    }
}

/// <summary>
/// Plain dialog line record: speaker team, role id, text and the step it belongs to.
/// </summary>
public class DialogInfo
{
    public TeamType teamtype;
    public int roleid;
    public string dialog;
    public DialogStep step;

}

/// <summary>
/// Soldier record. Its type field picks the sound name families returned below, and AiInfo.Shuffle
/// reads it to split ranged from melee.
/// </summary>
public class SoldierInfo
{
    public int id;
    public string name;
    public SoldierType type;
    public string weapon;

    /// <summary>
    /// BOW and MAGIC share one family, and HORSE, SPEAR and SWORD each have their own. Each family
    /// has five names numbered 1 to 5. The int overload of Random.Range excludes its upper bound,
    /// so the index runs from 0 to Count - 1. For example, HORSE returns one of z_qibing_1 to
    /// z_qibing_5. Any other type returns an empty string.
    /// </summary>
    public string RandAttackSound()
    {
        List<string> soundList = new List<string>();
        switch (type)
        {
            case SoldierType.BOW:
            case SoldierType.MAGIC:
                for (int i = 0; i < 5; i++)
                {
                    soundList.Add("z_qongbing_" + (i + 1));
                }
                break;
            case SoldierType.HORSE:
                for (int i = 0; i < 5; i++)
                {
                    soundList.Add("z_qibing_" + (i + 1));
                }
                break;
            case SoldierType.SPEAR:
                for (int i = 0; i < 5; i++)
                {
                    soundList.Add("z_qiangbing_" + (i + 1));
                }
                break;
            case SoldierType.SWORD:
                for (int i = 0; i < 5; i++)
                {
                    soundList.Add("z_daobing_" + (i + 1));
                }
                break;
        }
        if (soundList.Count == 0)
        {
            return string.Empty;
        }
        return soundList[UnityEngine.Random.Range(0, soundList.Count)];
    }

    /// <summary>
    /// Foot soldiers (SWORD, SPEAR, BOW, MAGIC) pick from three z_mandead names, and HORSE picks
    /// from four z_qibingdead names. An unlisted type returns an empty string.
    /// </summary>
    public string RandDeadSound()
    {
        List<string> soundList = new List<string>();
        switch (type)
        {
            case SoldierType.SWORD:
            case SoldierType.SPEAR:
            case SoldierType.BOW:
            case SoldierType.MAGIC:
                for (int i = 0; i < 3; i++)
                {
                    soundList.Add("z_mandead_" + (i + 1));
                }
                break;
            case SoldierType.HORSE:
                for (int i = 0; i < 4; i++)
                {
                    soundList.Add("z_qibingdead_" + (i + 1));
                }
                break;
        }
        if (soundList.Count == 0)
        {
            return string.Empty;
        }
        return soundList[UnityEngine.Random.Range(0, soundList.Count)];
    }

    /// <summary>
    /// Non-horse types always get the single name z_qibingmove_5, while HORSE picks randomly among
    /// z_qibingmove_1 to z_qibingmove_3. Any other type returns an empty string.
    /// </summary>
    public string RandMoveSound()
    {
        List<string> soundList = new List<string>();
        switch (type)
        {
            case SoldierType.SWORD:
            case SoldierType.SPEAR:
            case SoldierType.BOW:
            case SoldierType.MAGIC:
                soundList.Add("z_qibingmove_5");
                break;
            case SoldierType.HORSE:
                for (int i = 0; i < 3; i++)
                {
                    soundList.Add("z_qibingmove_" + (i + 1));
                }
                break;
        }
        if (soundList.Count == 0)
        {
            return string.Empty;
        }
        return soundList[UnityEngine.Random.Range(0, soundList.Count)];
    }
}

public class LevelInfo
{
    #region mapFight
    /// <summary>
    /// 推荐武将
    /// </summary>
    public int bestHero;
    public int mapID;
    public string des;
    #endregion


    #region JingYinFight
    public int id;
    public string name;
    public bool isBig;
    public bool isDaily;
    public bool lookLeft;
    /// <summary>
    /// Slots in teamlist whose id is 0 are empty. Entries in specialherolist count toward power
    /// only when lv is not 0.
    /// </summary>
    public List<HeroIDLV> teamlist = new List<HeroIDLV>();
    public List<HeroIDLV> specialherolist = new List<HeroIDLV>();
    public HardLevel hardLevel;
    public List<RewardChance> rewardChanceList = new List<RewardChance>();
    #endregion


    /// <summary>
    /// Adds the fightpower from GetHeroAttribute for every teamlist entry whose id is not 0, then
    /// GetSpecialPower(lv, star) for each special entry with a nonzero lv. For example, heroes
    /// worth 1200 and 800 plus one special worth 300 total 2300. A negative id would be counted
    /// here, while GetShowHero and GetHerosaveList skip it.
    /// </summary>
    public int GetFightPower()
    {
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id != 0)
            {
                power += GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
            }
        }
        for (int i = 0; i < specialherolist.Count; i++)
        {
            if (specialherolist[i].lv != 0)
            {
                power += GameManager.GetInstance().GetSpecialPower(specialherolist[i].lv, specialherolist[i].star);
            }
        }
        return power;
    }

    /// <summary>
    /// A nonzero bestHero is a 1-based slot index: 2 returns teamlist[1]. If that index is past the
    /// end, it logs and returns null. Otherwise it returns the entry with the highest fightpower
    /// among ids above 0, and a tie keeps the earlier slot because the comparison is strict. With
    /// no positive id it returns teamlist[0], which may be an empty slot, and this throws if
    /// teamlist itself is empty.
    /// </summary>
    public HeroIDLV GetShowHero()
    {
        if (bestHero != 0)
        {
            if (bestHero - 1 >= teamlist.Count)
            {
                Debug.Log(id + "||" + (bestHero - 1) + "||" + teamlist.Count);
                return null;
            }
            else
            {
                return teamlist[bestHero - 1];
            }
        }
        int bestid = -1;
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                int currpower = GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
                if (bestid == -1)
                {
                    bestid = i;
                    power = currpower;
                }
                else
                {
                    if (power < currpower)
                    {
                        bestid = i;
                        power = currpower;
                    }
                }
            }
        }
        return teamlist[bestid < 0 ? 0 : bestid];
    }
    /// <summary>
    /// Keeps one result per slot so indexes line up with the team layout. For example, [hero 5,
    /// empty, hero 9] becomes [save 5, null, save 9]. Only id, lv and star are copied, so
    /// additionList does not reach the HeroSave.
    /// </summary>
    public List<HeroSave> GetHerosaveList()
    {
        List<HeroSave> herolist = new List<HeroSave>();
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                HeroSave hero = new HeroSave();
                hero.id = teamlist[i].id;
                hero.lv = teamlist[i].lv;
                hero.star = teamlist[i].star;
                herolist.Add(hero);
            }
            else
            {
                herolist.Add(null);
            }
        }
        return herolist;
    }
}

/// <summary>
/// Plain reward entry with its draw chance and a cap on how many times it can be given.
/// </summary>
public class RewardChance
{
    public Reward reward;
    public int maxCount;//最大次数
    public int chance;//概率
}


/// <summary>
/// Serializable team slot. The Header attributes label lv, star and additionList in the Unity
/// inspector. GetHeroAttribute receives additionList as a separate argument.
/// </summary>
[System.Serializable]
public class HeroIDLV
{
    public int id;
    [Header("等级")]
    public int lv;
    [Header("星数")]
    public int star;
    [Header("固定装备等级")]
    public List<int> additionList = new List<int>();

    /// <summary>
    /// Parameterless form used by AiInfo.Shuffle to build padding slots with id 0.
    /// </summary>
    public HeroIDLV()
    {

    }
    /// <summary>
    /// Sets id, level and star only. additionList stays empty.
    /// </summary>
    public HeroIDLV(int i, int l, int s)
    {
        id = i;
        lv = l;
        star = s;
    }
}
/// <summary>
/// Plain record of an id, a time and a quick price.
/// </summary>
public class HeroUpdateInfo
{
    public int id;
    public float time;
    public int quickprice;
}
/// <summary>
/// Plain rank record with a reward list and a discount value.
/// </summary>
public class RankInfo
{
    public int id;
    public string name;
    public string icon;
    public List<Reward> rewardList = new List<Reward>();
    public int discount;
}

/// <summary>
/// AI opponent team. It shares the team helpers with LevelInfo, and Shuffle reorders its teamlist
/// into a fixed six-slot layout.
/// </summary>
public class AiInfo
{
    public int id;
    public string name;
    public int rank;
    public int countryLv;
    public List<HeroIDLV> teamlist = new List<HeroIDLV>();
    public List<HeroIDLV> specialherolist = new List<HeroIDLV>();
    public AiInfo()
    {

    }
    /// <summary>
    /// Assigns the source's list references rather than copying them. Shuffle clears and refills
    /// teamlist, so it also rewrites the teamlist of the CountrySpecialFightInfo this was built
    /// from. id, rank and countryLv are left at their defaults.
    /// </summary>
    public AiInfo(CountrySpecialFightInfo specialFightinfo)
    {
        name = specialFightinfo.name;
        teamlist = specialFightinfo.teamlist;
        specialherolist = specialFightinfo.specialherolist;
    }
    /// <summary>
    /// 获取战力最高的目标
    /// </summary>
    /// <returns></returns>
    public HeroInfo GetBestHero()
    {
        int bestid = 0;
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                int currpower = GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
                if (bestid == 0)
                {
                    bestid = teamlist[i].id;
                    power = currpower;
                }
                else
                {
                    if (power < currpower)
                    {
                        bestid = teamlist[i].id;
                        power = currpower;
                    }
                }

            }
        }
        return GameManager.localdata.GetHeroInfo(bestid);
    }

    /// <summary>
    /// Rebuilds teamlist into exactly six slots: three melee slots first, then three ranged slots,
    /// each filled in random order. BOW and MAGIC heroes count as ranged and all others as melee,
    /// and empty slots are dropped before sorting. For example, 4 melee and 1 archer become 3
    /// random melee slots, then the archer, the moved melee hero and one empty slot in random
    /// order. Every positive id must resolve to a hero and a soldier record in localdata.
    /// </summary>
    public void Shuffle()
    {
        List<HeroIDLV> archers = new List<HeroIDLV>();
        List<HeroIDLV> MeleeFighter = new List<HeroIDLV>();

        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                HeroInfo info = GameManager.localdata.GetHeroInfo(teamlist[i].id);
                SoldierInfo soldierInfo = GameManager.localdata.GetSoldierInfo(info.soldierid);
                switch (soldierInfo.type)
                {
                    case SoldierType.BOW:
                    case SoldierType.MAGIC:
                        archers.Add(teamlist[i]);
                        break;
                    default:
                        MeleeFighter.Add(teamlist[i]);
                        break;
                }
            }
        }
        // Safe to clear here because every non-empty entry is already held in one of the two local
        // lists.
        teamlist.Clear();
        // Pads the front with id 0 slots, so a team with fewer than three melee heroes still gets
        // three front slots.
        while (MeleeFighter.Count < 3)
        {
            HeroIDLV lv = new HeroIDLV();
            lv.id = 0;
            MeleeFighter.Add(lv);
        }
        // Extra melee heroes are moved, not discarded, so they can still take back slots.
        while (MeleeFighter.Count > 3)
        {
            int index = Random.Range(0, MeleeFighter.Count);
            archers.Add(MeleeFighter[index]);
            MeleeFighter.RemoveAt(index);
        }
        // Only raises archers to three. If archers hold more than three entries, the loop below
        // takes just three of them and the rest are left out of teamlist.
        while (archers.Count < 3)
        {
            HeroIDLV lv = new HeroIDLV();
            lv.id = 0;
            archers.Add(lv);
        }
        // MeleeFighter holds exactly three entries at this point, so picks 0–2 empty it and picks
        // 3–5 draw from archers, which holds at least three.
        for (int i = 0; i < 6; i++)
        {
            if (MeleeFighter.Count > 0)
            {
                HeroIDLV lv = MeleeFighter[Random.Range(0, MeleeFighter.Count)];
                teamlist.Add(lv);
                MeleeFighter.Remove(lv);
            }
            else
            {
                HeroIDLV lv = archers[Random.Range(0, archers.Count)];
                teamlist.Add(lv);
                archers.Remove(lv);
            }
        }
    }

    /// <summary>
    /// Same summing rule as LevelInfo.GetFightPower: team slots with a nonzero id plus special
    /// entries with a nonzero lv.
    /// </summary>
    public int GetFightPower()
    {
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id != 0)
            {
                power += GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
            }
        }
        for (int i = 0; i < specialherolist.Count; i++)
        {
            if (specialherolist[i].lv != 0)
            {
                power += GameManager.GetInstance().GetSpecialPower(specialherolist[i].lv, specialherolist[i].star);
            }
        }
        return power;
    }
    /// <summary>
    /// One result per slot with null for empty slots, so the list lines up with the shuffled
    /// layout. Only id, lv and star are copied.
    /// </summary>
    public List<HeroSave> GetHerosaveList()
    {
        List<HeroSave> herolist = new List<HeroSave>();
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                HeroSave hero = new HeroSave();
                hero.id = teamlist[i].id;
                hero.lv = teamlist[i].lv;
                hero.star = teamlist[i].star;
                herolist.Add(hero);
            }
            else
            {
                herolist.Add(null);
            }
        }
        return herolist;
    }
}

/// <summary>
/// Map record. It lists the ids of its levels alongside LevelInfo objects, plus a nested reward
/// list.
/// </summary>
public class MapSceneInfo
{
    public int id;
    public string name;
    public string note;
    public List<int> LevelIds = new List<int>();
    public List<LevelInfo> LevelList = new List<LevelInfo>();
    public int isNight;
    public List<List<Reward>> rewardlist = new List<List<Reward>>();
    public int usePower;
}

public class MaterialInfo
{
    public int id;
    public string name;
    public string des;
    public string desDetail;
    public Quality quality;
    public string icon;
}

public class ChestInfo
{
    public int id;
    public string name;
    public string des;
    public string desDetail;
    public Quality quality;
    public ChestType chestType;
    public List<int> count = new List<int>();
    public List<int> equip = new List<int>();
    public string icon;
    public Country country;
}

public class PieceCompose
{
    public int id;
    public Quality quality;
    public List<int> count = new List<int>();
}
/// <summary>
/// Shop entry. count holds amounts, and itemID applies only when the item is a material.
/// </summary>
public class ShopItemInfo
{
    public int id;
    public RewardType rewardType;
    public Quality quality;
    public List<int> count = new List<int>();
    /// <summary>
    /// 这个item是material时的id
    /// </summary>
    public int itemID;
    /// <summary>
    /// 商店里的物品的价格
    /// </summary>
    public float price;
    /// <summary>
    /// 是否展示钻石图片，商店用
    /// </summary>
    public bool isDiamond;
}

/// <summary>
/// Per-level record for a country mine: coin and power output rates, storage caps, icons and
/// rewards.
/// </summary>
public class CountryMineInfo
{
    public int id;
    public int upExp;//升级经验
    public int coinSpeed;//产出率
    public int coinMaxMemory;//最大容量
    public int powerSpeed;
    public int powerMaxMemory;

    public string coinIcon;
    public string powerIcon;
    public int countryIcon;
    public int countryFightIcon;

    public List<Reward> rewardList = new List<Reward>();
}
/// <summary>
/// Country mission record. Its hero requirement fields (camp, count, quality, soldier type, gender)
/// feed GetConditionDes.
/// </summary>
public class CountryMissionInfo
{
    public int id;
    public string name;
    /// <summary>
    /// 任务需要耗费的时间
    /// </summary>
    public int needTime;
    public List<Reward> rewardList = new List<Reward>();
    public int rewardExp;//胜利的奖励经验值
    public int failExp;//失败的奖励经验值
    public int fightPower;
    public Country heroCamp;
    public int heroCount;
    public Quality heroQuality;
    public SoldierType heroSoldierType;
    public Gender heroGender;
    public int difficulty;
    public string win;
    public string lose;
    public string des;

    /// <summary>
    /// 获取除了任务难度之外的内容
    /// </summary>
    /// <returns></returns>
    public string GetConditionDes()
    {
        string result = string.Empty;
        string countryDes = GameManager.GetInstance().GetCountryDes(heroCamp);
        string genderDes = string.Empty;
        string typeDes = "名";
        if (heroGender != Gender.ALL)
        {
            genderDes = EnumDemo.GetDescription(typeof(Gender), heroGender) + "性";
        }
        string qualityDes = string.Empty;
        if (heroQuality != Quality.NULL)
        {
            qualityDes = EnumDemo.GetDescription(typeof(Quality), heroQuality) + "色";
        }
        string soldierDec = "武将";
        if (heroSoldierType != SoldierType.NULL)
        {
            soldierDec = EnumDemo.GetDescription(typeof(SoldierType), heroSoldierType);
            typeDes = "支";
        }
        result = heroCount + typeDes + countryDes + qualityDes + genderDes + soldierDec;
        return result;
    }
}

/// <summary>
/// Country special fight with a fixed enemy team. It shares the team helpers with AiInfo and
/// LevelInfo.
/// </summary>
public class CountrySpecialFightInfo
{
    public int id;
    public int type;//对应CountrySpecialFightType，做hqicon路径区分的
    public int diff;
    public string name;
    public string name2;
    public string des;
    public string win;
    public List<HeroIDLV> teamlist = new List<HeroIDLV>();
    public List<HeroIDLV> specialherolist = new List<HeroIDLV>();
    public List<Reward> rewardList = new List<Reward>();

    /// <summary>
    /// Each call returns a new AiInfo, but all of them share this object's teamlist and
    /// specialherolist. Calling Shuffle on any of them therefore reorders the list seen here.
    /// </summary>
    public AiInfo GetAiInfo()
    {
        AiInfo aiInfo = new AiInfo(this);
        return aiInfo;
    }

    /// <summary>
    /// 获取战力最高的目标
    /// </summary>
    /// <returns></returns>
    public HeroInfo GetBestHero()
    {
        int bestid = 0;
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                int currpower = GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
                if (bestid == 0)
                {
                    bestid = teamlist[i].id;
                    power = currpower;
                }
                else
                {
                    if (power < currpower)
                    {
                        bestid = teamlist[i].id;
                        power = currpower;
                    }
                }

            }
        }
        return GameManager.localdata.GetHeroInfo(bestid);
    }
    /// <summary>
    /// Sums hero fightpower for team slots with a nonzero id and GetSpecialPower for special
    /// entries with a nonzero lv.
    /// </summary>
    public int GetFightPower()
    {
        int power = 0;
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id != 0)
            {
                power += GameManager.GetInstance().GetHeroAttribute(teamlist[i].id, teamlist[i].lv, teamlist[i].star, false, teamlist[i].additionList, 0).fightpower;
            }
        }
        for (int i = 0; i < specialherolist.Count; i++)
        {
            if (specialherolist[i].lv != 0)
            {
                power += GameManager.GetInstance().GetSpecialPower(specialherolist[i].lv, specialherolist[i].star);
            }
        }
        return power;
    }
    /// <summary>
    /// Slot-aligned conversion with null for empty slots. Only id, lv and star are copied.
    /// </summary>
    public List<HeroSave> GetHerosaveList()
    {
        List<HeroSave> herolist = new List<HeroSave>();
        for (int i = 0; i < teamlist.Count; i++)
        {
            if (teamlist[i].id > 0)
            {
                HeroSave hero = new HeroSave();
                hero.id = teamlist[i].id;
                hero.lv = teamlist[i].lv;
                hero.star = teamlist[i].star;
                herolist.Add(hero);
            }
            else
            {
                herolist.Add(null);
            }
        }
        return herolist;
    }
}

/// <summary>
/// Plain text record of a title, attack type, hero type and description.
/// </summary>
public class DicInfo
{
    public string titletext;
    public string attackType;
    public string heroType;
    public string destext;
}

/// <summary>
/// Draw record: an id, a level and the rewards it can give.
/// </summary>
public class LuckDrawInfo
{
    public int id;
    public int lv;
    public List<Reward> rewardlist = new List<Reward>();
}
