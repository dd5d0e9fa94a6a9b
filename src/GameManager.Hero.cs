//武将、神兵、战车、战力和图鉴的计算
using System;
using System.Collections.Generic;

public partial class GameManager
{
    //玩家自己的武将按存档算固定装备、神兵和缘分;不在玩家武将列表里的存档只算固定装备
    public Attribute GetHeroAttribute(HeroSave save)
    {
        // List.Contains uses the type's default equality, so a save that is not found in herolist
        // is rated with fixed equipment only, without a divine weapon or fates.
        bool own = savedata.herolist.Contains(save);
        // The last argument is the talent level, which here is the hero's own level.
        return GetHeroAttribute(save.id, save.lv, save.star, save.fixedequiplvlist, save.fixedequipsteplist, own ? savedata.GetEquipSaveByHero(save.id) : null, own, save.lv);
    }

    public Attribute GetHeroAttribute(int id)
    {
        HeroSave save = savedata.GetHeroSave(id);
        // A hero with no save is rated at level 1 and star 1, with no fixed equipment, divine
        // weapon or fate.
        return save != null ? GetHeroAttribute(save) : GetHeroAttribute(id, 1, 1, false, null);
    }

    //b为true时固定装备、神兵和缘分取玩家存档里该武将的;否则addlist是各固定装备的等级(阶按等级算,没有为不加)
    //value不为0时天赋按value级开启(升级界面先不算新开的天赋)
    public Attribute GetHeroAttribute(int id, int lv, int star, bool b, List<int> addlist, int value = 0)
    {
        List<int> steplist = null;
        EquipSave equip = null;
        if (b)
        {
            HeroSave save = savedata.GetHeroSave(id);
            // When b is true, the addlist argument is ignored; levels and steps come from the
            // save, or are null if there is no save.
            addlist = save == null ? null : save.fixedequiplvlist;
            steplist = save == null ? null : save.fixedequipsteplist;
            equip = savedata.GetEquipSaveByHero(id);
        }
        else if (addlist != null)
        {
            // Step from level: levels 1 to 10 give step 1, 11 to 20 give step 2, capped at 5.
            // Example: level 25 gives (24 / 10) + 1 = 3.
            steplist = addlist.ConvertAll(l => Math.Min(5, (l - 1) / 10 + 1));
        }
        // value above 0 replaces lv only for talent unlocks; every other stat still uses lv.
        return GetHeroAttribute(id, lv, star, addlist, steplist, equip, b, value > 0 ? value : lv);
    }

    //基础+每级成长+星级加成,加上固定装备、神兵、天赋的数值,再按缘分加百分比(同类百分比相加)
    private Attribute GetHeroAttribute(int id, int lv, int star, List<int> fixedlv, List<int> fixedstep, EquipSave equip, bool fate, int talentlv)
    {
        HeroInfo info = localdata.GetHeroInfo(id);
        Attribute att = new Attribute();
        att.lv = lv;
        att.star = star;
        att.speed = info.speed;
        att.attackcd = info.attackcd;
        // star indexes the step tables, so it must be 1 or more and within the table. Example: hp
        // 100, lvhp 10, stephp[1] 20 at lv 5, star 2 gives 100 + 40 + 20 = 160.
        att.maxhp = info.hp + info.lvhp * (lv - 1) + info.stephp[star - 1];
        att.att = info.att + info.lvatt * (lv - 1) + info.stepatt[star - 1];
        att.def = info.def + info.lvdef * (lv - 1) + info.stepdef[star - 1];
        att.def2 = info.def2 + info.lvdef2 * (lv - 1) + info.stepdef2[star - 1];
        // Stops at the shorter of the table's list and fixedlv, and skips everything when fixedlv
        // is null; fixedstep must be at least as long as fixedlv.
        for (int i = 0; fixedlv != null && i < info.fixedequiplist.Count && i < fixedlv.Count; i++)
        {
            AddtionInfo add = GetFixedEquipAddition(localdata.GetFixedEquip(info.fixedequiplist[i]), fixedlv[i], fixedstep[i]);
            att.AddTypeValue(add.addtype, add.addvalue);
        }
        if (equip != null)
        {
            foreach (AddtionInfo add in GetEquipAddition(equip))
            {
                att.AddTypeValue(add.addtype, add.addvalue);
            }
        }
        // Talents are opened by talentlv, which may differ from lv; the flags are in the same
        // order as info.talentlist.
        List<bool> talentopen = GetHeroTalentOpenStat(id, talentlv);
        for (int i = 0; i < talentopen.Count; i++)
        {
            if (talentopen[i])
            {
                TalentInfo talent = localdata.GetTalentInfo(info.talentlist[i]);
                att.AddTypeValue(talent.type, talent.value);
            }
        }
        if (fate)
        {
            // Percent bonuses of the same type are summed and applied once per type. Example: two
            // active fates giving ATT 5 and ATT 10 pass 15 to AddTypeValuePercent.
            Dictionary<AddType, int> percent = new Dictionary<AddType, int>();
            foreach (int fateid in info.fatelist)
            {
                FateInfo fateinfo = localdata.GetFateInfo(fateid);
                if (!ActiveFate(id, fateinfo))
                {
                    continue;
                }
                for (int i = 0; i < fateinfo.addtypelist.Count; i++)
                {
                    percent.TryGetValue(fateinfo.addtypelist[i], out int sum);
                    percent[fateinfo.addtypelist[i]] = sum + fateinfo.addlist[i];
                }
            }
            foreach (KeyValuePair<AddType, int> pair in percent)
            {
                att.AddTypeValuePercent(pair.Key, pair.Value);
            }
        }
        // hp is set only after every bonus is added, so the hero starts at its final maximum.
        att.hp = att.maxhp;
        for (int i = 0; i < info.skilllist.Count; i++)
        {
            // Skills are listed in table order, and each is kept once the star reaches its unlock
            // star.
            if (star >= GetUnlockStar(i, info.quality))
            {
                att.skillist.Add(new SkillInfo(localdata.GetSkillInfo(info.skilllist[i])));
            }
        }
        // Example: maxhp 1600, att 200, def 50 and def2 30 give 160 + 200 + 50 + 30 = 440.
        att.fightpower = att.maxhp / 10 + att.att + att.def + att.def2;
        return att;
    }

    public int GetFightPower()
    {
        return GetFightPower(savedata);
    }

    //上阵武将与出战战车的战力之和
    public int GetFightPower(SaveData save)
    {
        int power = 0;
        for (int i = 0; i < save.account.teamlist.Count; i++)
        {
            // Slots of 0 or less are empty; any other id must have a save, because the save is
            // passed straight to GetHeroAttribute.
            if (save.account.teamlist[i] > 0)
            {
                power += GetHeroAttribute(save.GetHeroSave(save.account.teamlist[i])).fightpower;
            }
        }
        for (int i = 0; i < save.specialherolist.Count; i++)
        {
            if (save.specialherolist[i].on)
            {
                power += GetSpecialPower(save.specialherolist[i].lv, save.specialherolist[i].step);
            }
        }
        return power;
    }

    //战车每一阶是一个武将:1阶1001,2阶1002,3阶1003
    public int GetSpecialHeroID(int step)
    {
        return 1000 + step;
    }

    //战车战力:攻击乘每次攻击的发数
    public int GetSpecialPower(int lv, int step)
    {
        // attNum is indexed by step - 1, and the product is truncated. Example: attack 120.5 with
        // 3 shots gives 361.
        return (int)(GetSpecialHeroAtt(lv, step, false) * localdata.specialherolist[0].attNum[step - 1]);
    }

    //战车攻击:基础+每级成长+每阶加成;b为true时算进阶后的攻击
    public float GetSpecialHeroAtt(int lv, int step, bool b)
    {
        SpecialHeroInfo info = localdata.specialherolist[0];
        // Example: att 100, attLv 5, attStep 20 at lv 3, step 2 gives 100 + 10 + 20 = 130, or 150
        // when b is true.
        return info.att + info.attLv * (lv - 1) + info.attStep * (step - 1 + (b ? 1 : 0));
    }

    //3辆战车都已解锁并进阶到step
    public bool IsFullSpecialHero(int step)
    {
        // TrueForAll is true on an empty list, so the Count check is what requires all three
        // chariots.
        return savedata.specialherolist.Count >= 3 && savedata.specialherolist.TrueForAll(p => p.step >= step);
    }

    //固定装备加成:基础+当前阶每级成长+阶加成
    public AddtionInfo GetFixedEquipAddition(FixedEquip info, int lv, int step)
    {
        AddtionInfo add = new AddtionInfo();
        add.addtype = info.addtype;
        // addLv and addStep are indexed by step - 1. Example: add 10, addLv[1] 3, addStep[1] 15 at
        // lv 12, step 2 gives 10 + 33 + 15 = 58.
        add.addvalue = info.add + info.addLv[step - 1] * (lv - 1) + info.addStep[step - 1];
        return add;
    }

    //从lv升到下一个10级的铜钱
    public FixedEquipLevelCost GetFixedEquipAddLevel(int lv, Quality quality)
    {
        FixedEquipLevelCost cost = new FixedEquipLevelCost();
        // Sums the prices from lv up to just below the next multiple of 10. Example: lv 23 sums
        // levels 23 to 29, and lv 30 sums 30 to 39.
        for (int i = lv; i < lv / 10 * 10 + 10; i++)
        {
            cost.toMaxCoin += localdata.GetFixedEquipPrice(i, quality);
        }
        return cost;
    }

    public List<AddtionInfo> GetEquipAddition(EquipSave save)
    {
        return GetEquipAddition(save.id, save.lv, save.star);
    }

    //神兵每种属性:基础+每级成长+每星成长
    public List<AddtionInfo> GetEquipAddition(int id, int lv, int star)
    {
        EquipInfo info = localdata.GetEquipInfo(id);
        List<AddtionInfo> list = new List<AddtionInfo>();
        for (int i = 0; i < info.addTypes.Count; i++)
        {
            AddtionInfo add = new AddtionInfo();
            add.addtype = info.addTypes[i];
            // Example: addValue 50, lvValue 4, starValue 10 at lv 6, star 3 gives 50 + 20 + 20 =
            // 90.
            add.addvalue = info.addValue[i] + info.lvValue[i] * (lv - 1) + info.starValue[i] * (star - 1);
            list.Add(add);
        }
        return list;
    }

    //第一个技能1星就有,其余技能品质越高开启越早
    public int GetUnlockStar(int skillindex, Quality quality)
    {
        if (skillindex == 0)
        {
            return 1;
        }
        // Orange - quality is 0 for Orange, 1 for Purple and 2 for Blue. Example: the third skill
        // (index 2) opens at star 3 for Orange, 4 for Purple and 5 for Blue, with every result
        // capped at 5.
        return Math.Min(5, skillindex + 1 + Quality.Orange - quality);
    }

    //天赋每10级开启一个
    public int GetUnlockLv(int talentindex)
    {
        // Index 0 opens at level 10, index 1 at level 20, and so on.
        return (talentindex + 1) * 10;
    }

    public List<bool> GetHeroTalentOpenStat(int heroid, int lv)
    {
        List<bool> list = new List<bool>();
        for (int i = 0; i < localdata.GetHeroInfo(heroid).talentlist.Count; i++)
        {
            list.Add(lv >= GetUnlockLv(i));
        }
        return list;
    }

    //缘分:神兵缘分要武将装备该神兵,武将缘分要拥有所有相关武将
    public bool ActiveFate(int heroid, FateInfo info)
    {
        if (info.equip != 0)
        {
            EquipSave equip = savedata.GetEquipSaveByHero(heroid);
            // A weapon fate is active only while the hero holds that exact equipment id.
            return equip != null && equip.id == info.equip;
        }
        // A hero fate needs a save for every listed hero; a fate with an empty list counts as
        // active.
        return info.herolist.TrueForAll(id => savedata.GetHeroSave(id) != null);
    }

    //有不在阵上、也不在执行任务的武将可以上阵
    public bool CheckCanUpHero()
    {
        // A hero qualifies when IsOnBattle returns 0 and it is not on a country mission.
        return savedata.herolist.Exists(p => savedata.IsOnBattle(p.id) == 0 && !savedata.IsOnCountryMission(p.id));
    }

    //图鉴:已拥有的武将数和全部武将数(战车canuse为false,不算)
    public int GetDicHave()
    {
        // Only owned heroes whose table entry has canuse are counted, so chariots are left out.
        return savedata.herolist.FindAll(p => p.GetInfo().canuse).Count;
    }

    public int GetDicAll()
    {
        return localdata.herolist.FindAll(p => p.canuse).Count;
    }

    //加载界面可以展示的武将
    public List<HeroInfo> GetHeroLoading()
    {
        return localdata.herolist.FindAll(p => p.canuse);
    }

    public string GetAddTypeName(AddType type)
    {
        switch (type)
        {
            case AddType.HP:
                return "生命";
            case AddType.ATT:
                return "攻击";
            case AddType.DEF1:
                return "防御";
            case AddType.DEF2:
                return "技能抗性";
            case AddType.LOSEHPDOWN:
                return "伤害减免";
            case AddType.DMGUP:
                return "最终伤害";
            case AddType.CRITALUP:
                return "暴击概率";
            case AddType.CRITALDMGUP:
                return "暴击伤害";
        }
        // AddType values that have no case give string.Empty.
        return string.Empty;
    }
}
