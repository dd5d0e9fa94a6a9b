//奖励发放、货币检查和按品质取武将神兵
using System;
using System.Collections.Generic;

public partial class GameManager
{
    //把奖励写进存档,返回给ShowAllRewardManager播放的过程(b由调用方传入,发放规则不因它而变)
    //已有的武将神兵转为碎片,碎片够了合成或升星,满星后多余碎片按神秘商店的价格换成铜钱或元宝
    public List<RewardProcess> ToGetReward(List<Reward> list, bool b = false)
    {
        // Steps are added to result in the order they should play. Coin, Diamond, Power, Material,
        // Chest and Exp rewards break out of the switch and get one plain Get step below. A type
        // with no case also gets a Get step, but nothing is written to the save. Hero, HeroPiece,
        // Equip and EquipPiece use continue instead, because their helpers add their own steps.
        List<RewardProcess> result = new List<RewardProcess>();
        foreach (Reward re in list)
        {
            switch (re.type)
            {
                case RewardType.Coin:
                    savedata.AddCoin(re.count);
                    break;
                case RewardType.Diamond:
                    savedata.AddDiamond(re.count);
                    break;
                case RewardType.Power:
                    savedata.AddPower(re.count, false, false);
                    break;
                case RewardType.Material:
                    savedata.AddMaterialById(re.id, re.count);
                    break;
                case RewardType.Chest:
                    savedata.AddChestById(re.id, re.count);
                    break;
                case RewardType.Exp:
                    //主公府升级时与任务一样弹出升级和升级奖励界面;攻城战的奖励在战斗中发放,等战斗结束回来(MainMenu.OpenByBackType)再弹
                    if (savedata.AddCountryExp(re.count))
                    {
                        // In an attack battle the popup would open over the battle, so only
                        // countryLevelUp is set here and the panels open later.
                        if (backtype == BackMainType.AiCountryWin)
                        {
                            countryLevelUp = true;
                        }
                        else
                        {
                            CountryLevelUpPanel.GetInstance().Open(() => CountryUpRewardPanel.GetInstance().Open());
                        }
                    }
                    // RefreshUi runs only when the country panel is open, which is when its
                    // transform is not null.
                    if (CountryPanel.GetInstance().transform != null)
                    {
                        CountryPanel.GetInstance().RefreshUi();
                    }
                    break;
                case RewardType.Hero:
                    // Each copy is handled on its own. For example, count 2 of a hero the player
                    // doesn't own gives GetNew for the first copy. The second copy finds the hero
                    // already saved and turns into pieces.
                    for (int i = 0; i < re.count; i++)
                    {
                        GetHeroReward(re.id, result);
                    }
                    continue;
                case RewardType.HeroPiece:
                    // The Get step is passed in rather than added here, so AddHeroPieceReward can
                    // leave it out when the hero is already at full star.
                    AddHeroPieceReward(re, new RewardProcess(re, RewardActionType.Get), result);
                    continue;
                case RewardType.Equip:
                    for (int i = 0; i < re.count; i++)
                    {
                        GetEquipReward(re.id, result);
                    }
                    continue;
                case RewardType.EquipPiece:
                    AddEquipPieceReward(re, new RewardProcess(re, RewardActionType.Get), result);
                    continue;
            }
            result.Add(new RewardProcess(re, RewardActionType.Get));
        }
        return result;
    }

    private void GetHeroReward(int id, List<RewardProcess> result)
    {
        // A hero the player doesn't own is added and then checked for fates it completes. An owned
        // hero becomes the piece count from GetComposeAllCount for its quality. Those pieces go
        // through the same path as a piece reward, marked HeroToPiece.
        if (savedata.GetHeroSave(id) == null)
        {
            savedata.GetHeroByID(id, 1);
            result.Add(new RewardProcess(new Reward(RewardType.Hero, id, 1), RewardActionType.GetNew));
            AddFateReward(id, result);
            return;
        }
        Reward piece = new Reward(RewardType.HeroToPiece, id, localdata.GetComposeAllCount(localdata.GetHeroInfo(id).quality, 0));
        AddHeroPieceReward(piece, new RewardProcess(piece, RewardActionType.HeroToPiece), result);
    }

    private void AddHeroPieceReward(Reward re, RewardProcess get, List<RewardProcess> result)
    {
        // At 5 stars or more no pieces are stored and the pieces are paid out as money at once.
        // The Get step is kept only when the pieces came from a whole hero; a plain piece reward
        // shows just the money step.
        HeroSave old = savedata.GetHeroSave(re.id);
        if (old != null && old.star >= 5)
        {
            if (get.actiontype == RewardActionType.HeroToPiece)
            {
                result.Add(get);
            }
            result.Add(new RewardProcess(PieceToMoney(RewardType.HeroPiece, old.GetInfo().quality, re.id, re.count), RewardActionType.ShowExtraHero));
            return;
        }
        // The object built from the saved hero before any pieces are added is what the up-star
        // step and the skill checks use as the "before" state.
        old = old == null ? null : new HeroSave(old);
        savedata.AddHeroPiece(re.id, re.count);
        result.Add(get);
        // A return of 0 means the pieces were not enough to compose or raise a star, so only the
        // Get step is shown.
        int count = savedata.HeroPieceCompose(re.id);
        if (count == 0)
        {
            return;
        }
        Reward hero = new Reward(RewardType.Hero, re.id, 1);
        // When no hero existed before, the pieces composed a new one, so fates are checked as for
        // a new hero. When he did exist, a ComposeHave step and then an up-star step are shown.
        if (old == null)
        {
            result.Add(new RewardProcess(hero, RewardActionType.HeroPieceCompose));
            AddFateReward(re.id, result);
            return;
        }
        result.Add(new RewardProcess(hero, RewardActionType.HeroPieceComposeHave));
        RewardProcess up = new RewardProcess(hero, RewardActionType.HeroUpStar);
        up.SetHeroSave(old);
        result.Add(up);
        HeroSave now = savedata.GetHeroSave(re.id);
        HeroInfo info = now.GetInfo();
        for (int i = 0; i < info.skilllist.Count; i++)
        {
            // A skill is announced only if this compose crossed its unlock star. For example, old
            // star 2, new star 4 and unlock star 3 gives 2 < 3 and 4 >= 3, so it is shown. A skill
            // that unlocks at star 2 was already open and is skipped.
            int star = GetUnlockStar(i, info.quality);
            if (old.star < star && now.star >= star)
            {
                RewardProcess skill = new RewardProcess(hero, RewardActionType.NewHeroSkill);
                skill.SetHeroSave(now);
                skill.unlockid = info.skilllist[i];
                result.Add(skill);
            }
        }
    }

    //新武将让已有武将的缘分凑齐时,播放缘分激活
    private void AddFateReward(int id, List<RewardProcess> result)
    {
        foreach (FateInfo fate in localdata.fatelist)
        {
            // Only fates with equip 0 that list the new hero and whose owner heroID is already
            // saved are tried. Because of the && order, ActiveFate is called only for those fates.
            // Each fate for which it returns true adds one Fate step, with unlockid set to the
            // fate id.
            if (fate.equip == 0 && fate.herolist.Contains(id) && savedata.GetHeroSave(fate.heroID) != null && ActiveFate(fate.heroID, fate))
            {
                RewardProcess rp = new RewardProcess(new Reward(RewardType.Hero, fate.heroID, 1), RewardActionType.Fate);
                rp.unlockid = fate.id;
                result.Add(rp);
            }
        }
    }

    private void GetEquipReward(int id, List<RewardProcess> result)
    {
        // This works like GetHeroReward, but no fate check is made for equipment.
        if (savedata.GetEquipSave(id) == null)
        {
            savedata.AddEquipById(id, 1);
            result.Add(new RewardProcess(new Reward(RewardType.Equip, id, 1), RewardActionType.GetNew));
            return;
        }
        Reward piece = new Reward(RewardType.EquipToPiece, id, localdata.GetComposeAllCount(localdata.GetEquipInfo(id).quality, 0));
        AddEquipPieceReward(piece, new RewardProcess(piece, RewardActionType.EquipToPiece), result);
    }

    private void AddEquipPieceReward(Reward re, RewardProcess get, List<RewardProcess> result)
    {
        EquipSave old = savedata.GetEquipSave(re.id);
        // This is the same flow as AddHeroPieceReward, except that it has no skill steps.
        if (old != null && old.star >= 5)
        {
            if (get.actiontype == RewardActionType.EquipToPiece)
            {
                result.Add(get);
            }
            result.Add(new RewardProcess(PieceToMoney(RewardType.EquipPiece, old.GetInfo().quality, re.id, re.count), RewardActionType.ShowExtraEquip));
            return;
        }
        old = old == null ? null : new EquipSave(old);
        savedata.AddEquipPiece(re.id, re.count);
        result.Add(get);
        int count = savedata.EquipPieceCompose(re.id);
        if (count == 0)
        {
            return;
        }
        Reward equip = new Reward(RewardType.Equip, re.id, 1);
        if (old == null)
        {
            result.Add(new RewardProcess(equip, RewardActionType.EquipPieceCompose));
            return;
        }
        result.Add(new RewardProcess(equip, RewardActionType.EquipPieceComposeHave));
        RewardProcess up = new RewardProcess(equip, RewardActionType.EquipUpStar);
        up.SetEquipSave(old);
        // UpCount keeps the value EquipPieceCompose returned, so the playback has that number.
        up.UpCount = count;
        result.Add(up);
    }

    //满星后多余的碎片:按神秘商店该品质碎片的单价换钱并发放,id留着武将/神兵的id给提示用
    private Reward PieceToMoney(RewardType type, Quality quality, int id, int count)
    {
        // The unit price comes from the mystery shop entry for this piece type and quality, looked
        // up with id 0. The amount is price times count, cast to int; for example, price 100 and
        // count 3 gives 300. It is paid here, and the returned Reward is only for display.
        ShopItemInfo info = localdata.GetMysteryItemInfo(type, quality, 0);
        Reward money = new Reward(info.isDiamond ? RewardType.Diamond : RewardType.Coin, id, (int)(info.price * count));
        if (info.isDiamond)
        {
            savedata.AddDiamond(money.count);
        }
        else
        {
            savedata.AddCoin(money.count);
        }
        return money;
    }

    //type 1铜钱 2元宝;够就扣掉并返回true,不够时showshop提示去充值
    public bool IsMoneyEnough(int type, int num, bool showshop = false)
    {
        // Type 1 reads coin; any other type reads diamond. Having exactly num is enough.
        int have = type == 1 ? savedata.account.coin : savedata.account.diamond;
        if (have >= num)
        {
            if (type == 1)
            {
                savedata.AddCoin(-num);
            }
            else
            {
                savedata.AddDiamond(-num);
            }
            return true;
        }
        if (showshop)
        {
            // The shop notice is given the shortfall. For example, num 500 with 320 held passes
            // 180.
            NoticePanel.GetInstance().Refresh(ShopPanel.GetInstance().GetNoticeWord(type, num - have), true, ShopPanel.GetInstance().GetTargetAct(type, num - have), false, true);
        }
        else
        {
            NoticePanel.GetInstance().Refresh(type == 1 ? "铜钱不足" : "元宝不足");
        }
        return false;
    }

    //文字里的货币图标
    public string GetPictrue(RewardType type)
    {
        // The icon URL comes from a zero-count Reward of the type, and the image is always drawn
        // at 40 by 40.
        return "<img src='" + new Reward(type, 0, 0).GetIconUrl() + "' width='40' height='40'/>";
    }

    //该品质还没满星的武将
    public List<HeroInfo> GetHeroByQuality(Quality quality)
    {
        // A hero is listed if he isn't owned or is below 5 stars, the same limit the reward code
        // treats as full star.
        return localdata.GetHeroInfoByQuality(quality).FindAll(p => savedata.GetHeroSave(p.id) == null || savedata.GetHeroSave(p.id).star < 5);
    }

    //该品质还没满星的神兵
    public List<EquipInfo> GetEquipByQuality(Quality quality)
    {
        return localdata.GetEquipInfoListByQuality(quality).FindAll(p => savedata.GetEquipSave(p.id) == null || savedata.GetEquipSave(p.id).star < 5);
    }

    //可以限时推送的武将:已拥有还没满星的(买下的武将转为碎片升星)
    public List<HeroSave> GetSendHero()
    {
        // Only owned heroes are listed here; heroes the player doesn't have are not included.
        return savedata.herolist.FindAll(p => p.star < 5);
    }
}
