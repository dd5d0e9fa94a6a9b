//武将、神兵、战车、战力和图鉴的计算
using System;
using System.Collections.Generic;

public partial class GameManager
{
    public Attribute GetHeroAttribute(HeroSave save)
    {
        throw new NotImplementedException();
    }

    public Attribute GetHeroAttribute(int id)
    {
        throw new NotImplementedException();
    }

    public Attribute GetHeroAttribute(int id, int lv, int star, bool b, List<int> addlist, int value = 0)
    {
        throw new NotImplementedException();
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

    public int GetSpecialPower(int lv, int step)
    {
        throw new NotImplementedException();
    }

    public float GetSpecialHeroAtt(int lv, int step, bool b)
    {
        throw new NotImplementedException();
    }

    //3辆战车都已解锁并进阶到step
    public bool IsFullSpecialHero(int step)
    {
        return savedata.specialherolist.Count >= 3 && savedata.specialherolist.TrueForAll(p => p.step >= step);
    }

    public AddtionInfo GetFixedEquipAddition(FixedEquip info, int lv, int step)
    {
        throw new NotImplementedException();
    }

    //从lv升到下一个10级的铜钱
    public FixedEquipLevelCost GetFixedEquipAddLevel(int lv, Quality quality)
    {
        FixedEquipLevelCost cost = new FixedEquipLevelCost();
        for (int i = lv; i < lv / 10 * 10 + 10; i++)
        {
            cost.toMaxCoin += localdata.GetFixedEquipPrice(i, quality);
        }
        return cost;
    }

    public List<AddtionInfo> GetEquipAddition(EquipSave save)
    {
        throw new NotImplementedException();
    }

    public List<AddtionInfo> GetEquipAddition(int id, int lv, int star)
    {
        throw new NotImplementedException();
    }

    public int GetUnlockStar(int skillindex, Quality quality)
    {
        throw new NotImplementedException();
    }

    public int GetUnlockLv(int talentindex)
    {
        throw new NotImplementedException();
    }

    public List<bool> GetHeroTalentOpenStat(int heroid, int lv)
    {
        throw new NotImplementedException();
    }

    //缘分:神兵缘分要武将装备该神兵,武将缘分要拥有所有相关武将
    public bool ActiveFate(int heroid, FateInfo info)
    {
        if (info.equip != 0)
        {
            HeroSave save = savedata.GetHeroSave(heroid);
            return save != null && save.equip == info.equip;
        }
        return info.herolist.TrueForAll(id => savedata.GetHeroSave(id) != null);
    }

    public bool CheckCanUpHero()
    {
        throw new NotImplementedException();
    }

    //图鉴:已拥有的武将数和全部武将数(战车不算)
    public int GetDicHave()
    {
        return savedata.herolist.FindAll(p => p.GetInfo().canuse).Count;
    }

    public int GetDicAll()
    {
        return localdata.herolist.FindAll(p => p.canuse && p.id < GetSpecialHeroID(1)).Count;
    }

    //加载界面可以展示的武将
    public List<HeroInfo> GetHeroLoading()
    {
        return localdata.herolist.FindAll(p => p.canuse && p.id < GetSpecialHeroID(1));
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
        return string.Empty;
    }
}
