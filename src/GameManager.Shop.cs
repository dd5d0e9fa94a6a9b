//段位商店、神秘商店和竞技场队伍
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameManager
{
    //段位商店:随机挑选配了段位商品的宝箱,填满商店格子
    public List<ChestInfo> GetRankShopList()
    {
        // Only chests that have a rank shop entry go into the pool. RandomPick fills shopItemNum
        // slots and repeats chests once the pool runs out. An empty pool gives an empty list.
        List<ChestInfo> pool = localdata.chests.FindAll(p => localdata.GetRankShopItemInfo(RewardType.Chest, p.id) != null);
        return RandomPick(pool, RankShopPanel.GetInstance().shopItemNum);
    }

    //神秘商店:每种商品(同一条配置)机会相同,再从中随机一件;满星武将神兵的碎片不卖
    public List<Reward> GetMysteryList()
    {
        List<Reward> pool = new List<Reward>();
        foreach (HeroInfo info in localdata.herolist)
        {
            // Hero pieces are offered only for heroes marked canuse; every equip, material and
            // chest is offered.
            if (info.canuse)
            {
                pool.Add(new Reward(RewardType.HeroPiece, info.id, 1));
            }
        }
        foreach (EquipInfo info in localdata.equiplist)
        {
            pool.Add(new Reward(RewardType.EquipPiece, info.id, 1));
        }
        foreach (MaterialInfo info in localdata.materials)
        {
            pool.Add(new Reward(RewardType.Material, info.id, 1));
        }
        foreach (ChestInfo info in localdata.chests)
        {
            pool.Add(new Reward(RewardType.Chest, info.id, 1));
        }
        // Candidates are grouped by shop config id, so each config has one equal chance. For
        // example, ten hero pieces sharing one config and a chest with its own config give two
        // groups. A chosen group then yields one random member.
        Dictionary<int, List<Reward>> items = new Dictionary<int, List<Reward>>();
        foreach (Reward re in pool)
        {
            ShopItemInfo info = localdata.GetMysteryItemInfo(re.type, re.GetQuality(), re.id);
            // Entries with no mystery shop config, or whose hero or equip is at full star, are
            // dropped.
            if (info != null && !IsFullStar(re))
            {
                if (!items.ContainsKey(info.id))
                {
                    items[info.id] = new List<Reward>();
                }
                items[info.id].Add(re);
            }
        }
        List<Reward> list = new List<Reward>();
        foreach (List<Reward> item in RandomPick(new List<List<Reward>>(items.Values), MysteryPanel.GetInstance().mysteryItemNum))
        {
            list.Add(item[UnityEngine.Random.Range(0, item.Count)]);
        }
        return list;
    }

    //神秘商店换货:该品质随机一个没满星的武将或神兵的碎片
    public Reward GetMysteryHeroOrEquipID(RewardType type, Quality quality)
    {
        List<int> ids = new List<int>();
        if (type == RewardType.HeroPiece)
        {
            GetHeroByQuality(quality).ForEach(p => ids.Add(p.id));
        }
        else
        {
            GetEquipByQuality(quality).ForEach(p => ids.Add(p.id));
        }
        // One id is picked at random from the heroes or equipment of this quality that are below
        // full star.
        return new Reward(type, ids[UnityEngine.Random.Range(0, ids.Count)], 1);
    }

    /// <summary>
    /// Only piece rewards can be full star; every other type returns false.
    /// </summary>
    private bool IsFullStar(Reward re)
    {
        if (re.type == RewardType.HeroPiece)
        {
            return savedata.GetHeroSave(re.id) != null && savedata.GetHeroSave(re.id).star >= 5;
        }
        if (re.type == RewardType.EquipPiece)
        {
            return savedata.GetEquipSave(re.id) != null && savedata.GetEquipSave(re.id).star >= 5;
        }
        return false;
    }

    //队伍中战力最高的武将;teamlist为空时取save的上阵武将
    public HeroInfo GetTeamBest(List<int> teamlist, SaveData save)
    {
        if (teamlist == null)
        {
            teamlist = save.account.teamlist;
        }
        HeroInfo best = null;
        int power = 0;
        // A teamlist entry of 0 or less is an empty slot and is skipped. On equal fight power the
        // earlier hero stays best. With no saved hero in the list, the result is null.
        for (int i = 0; i < teamlist.Count; i++)
        {
            HeroSave hs = save.GetHeroSave(teamlist[i]);
            if (teamlist[i] > 0 && hs != null)
            {
                int currpower = GetHeroAttribute(hs).fightpower;
                if (best == null || power < currpower)
                {
                    best = hs.GetInfo();
                    power = currpower;
                }
            }
        }
        return best;
    }

    //布阵按钮的红点:有空位且有武将可上阵(引导过后),或有已解锁没出战的战车
    public bool GetTeamRedPoint()
    {
        // The hero part counts only after guide[0] is past 4, with a 0 slot in the team and
        // CheckCanUpHero true. The special hero part needs guide[1] set and any special hero with
        // on false.
        bool hero = savedata.account.guide[0] > 4 && savedata.account.teamlist.Contains(0) && CheckCanUpHero();
        return hero || (savedata.account.guide[1] != 0 && savedata.specialherolist.Exists(p => !p.on));
    }
}
