//奖励发放、货币检查和按品质取武将神兵
using System;
using System.Collections.Generic;

public partial class GameManager
{
    //把奖励写进存档,返回给ShowAllRewardManager播放的过程
    public List<RewardProcess> ToGetReward(List<Reward> list, bool b = false)
    {
        throw new NotImplementedException();
    }

    //type 1铜钱 2元宝;够就扣掉并返回true,不够时showshop提示去充值
    public bool IsMoneyEnough(int type, int num, bool showshop = false)
    {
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
        return "<img src='" + new Reward(type, 0, 0).GetIconUrl() + "' width='40' height='40'/>";
    }

    //该品质还没满星的武将
    public List<HeroInfo> GetHeroByQuality(Quality quality)
    {
        return localdata.GetHeroInfoByQuality(quality).FindAll(p => savedata.GetHeroSave(p.id) == null || savedata.GetHeroSave(p.id).star < 5);
    }

    //该品质还没满星的神兵
    public List<EquipInfo> GetEquipByQuality(Quality quality)
    {
        return localdata.GetEquipInfoListByQuality(quality).FindAll(p => savedata.GetEquipSave(p.id) == null || savedata.GetEquipSave(p.id).star < 5);
    }

    //可以限时推送的武将
    public List<HeroSave> GetSendHero()
    {
        throw new NotImplementedException();
    }
}
