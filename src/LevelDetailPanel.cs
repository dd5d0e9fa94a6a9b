/*
 * Stage detail before a campaign or daily battle: name, description, stars, possible rewards,
 * stamina cost and today's attempts. Fight checks attempts, stamina and team and opens
 * BattlePreviewPanel; sweep (three stars, a free sweep or stamina) grants one run's rewards
 * through MopUpPanel.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class LevelDetailPanel : GPanelBase
{
    private static LevelDetailPanel _instance;
    private ControlUITVG control;
    private LevelInfo levelinfo;
    private LevelSave levelsave;
    private List<RewardItem> rewarditemlist = new List<RewardItem>();
    public GObject fightBtn;

    public static LevelDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LevelDetailPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        fightBtn = c.GetChild("fightBtn");
        GObject mopupbtn = c.GetChild("mopUpBtn");
        GObject teambtn = c.GetChild("TeamBtn");
        fightBtn.onClick.Add(Fight);
        mopupbtn.onClick.Add(MopUp);
        teambtn.onClick.Add(() => TeamPanel.GetInstance().Show(true));
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(teambtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(mopupbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));
        // Buttons are registered in the order team, sweep, fight.
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 2, 0);

        GList rewardList = c.GetChild("rewardList").asList;
        // Lets Refresh hide unused reward slots without leaving gaps in the list.
        rewardList.foldInvisibleItems = true;
        rewarditemlist.Clear();
        // One RewardItem is made per child in the layout. That count caps the rewards shown:
        // entries of rewardChanceList past it are not displayed.
        for (int i = 0; i < rewardList.GetChildren().Length; i++)
        {
            RewardItem item = new RewardItem();
            item.Init(rewardList.GetChildAt(i).asCom);
            rewarditemlist.Add(item);
        }

        AccountUI account = new AccountUI();
        account.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
    }

    public void Refresh(LevelInfo _levelinfo, LevelSave _levelsave, OpenType _opentype)
    {
        levelinfo = _levelinfo;
        levelsave = _levelsave;
        // Show(true) runs before the texts are set because it builds the component when there is
        // none; gcom is not usable before that.
        Show(true);
        gcom.GetChild("title").text = levelinfo.name;
        gcom.GetChild("des").text = levelinfo.des;
        // The saved star count selects the star controller page directly.
        gcom.GetChild("star").asCom.GetController("star").selectedIndex = levelsave.star;
        gcom.GetChild("PowerUse").text = "" + PowerCost();
        for (int i = 0; i < rewarditemlist.Count; i++)
        {
            if (i < levelinfo.rewardChanceList.Count)
            {
                rewarditemlist[i].gcom.visible = true;
                rewarditemlist[i].Refresh(levelinfo.rewardChanceList[i].reward, 1);
            }
            else
            {
                // Slots beyond rewardChanceList.Count are hidden and, through foldInvisibleItems,
                // take no space.
                rewarditemlist[i].gcom.visible = false;
            }
        }
        RefreshChallengeTimes();
        UIManager.GetInstance().RefreshAccount();
        if (!Guide01.GetInstance().guideOver)
        {
            Guide01.GetInstance().Show(true);
        }
    }

    private int PowerCost()
    {
        // Daily stages cost their map scene's usePower. Campaign stages cost 10 when isBig and
        // powerOnce otherwise.
        if (levelinfo.isDaily)
        {
            return GameManager.localdata.GetMapSceneInfo(levelinfo.mapID).usePower;
        }
        return levelinfo.isBig ? 10 : GameManager.GetInstance().powerOnce;
    }

    /// <summary>
    /// 今日已挑战次数（过关斩将按场景计）
    /// </summary>
    private int UsedTimes()
    {
        // Daily stages count attempts per map scene, so every difficulty of one scene shares the
        // limit. Campaign stages count per level.
        if (levelinfo.isDaily)
        {
            return GameManager.savedata.GetMapSceneSave(levelinfo.mapID).challengeTimes;
        }
        return levelsave.challengeTimes;
    }

    public void RefreshChallengeTimes()
    {
        int max = GameManager.GetInstance().MaxLevelChallengeTimes;
        // left can fall below 0 when used attempts pass max; any value of 0 or less shows a red 0.
        int left = max - UsedTimes();
        if (left <= 0)
        {
            gcom.GetChild("challengeTimes").text = "今日挑战次数：[color=#FF0000]0[/color]/" + max;
        }
        else
        {
            gcom.GetChild("challengeTimes").text = "今日剩余次数：" + left + "/" + max;
        }
    }

    private bool HasTimes()
    {
        if (UsedTimes() >= GameManager.GetInstance().MaxLevelChallengeTimes)
        {
            NoticePanel.GetInstance().Refresh("今日次数已用完", false);
            return false;
        }
        return true;
    }

    // 引导前期(guide[0]<=3)的战斗体力不足也能打，BattlePreviewPanel此时不扣体力
    private bool HasPower(bool fight)
    {
        // A fight with guide[0] <= 3 skips the stamina check, while a sweep always checks.
        // Example: guide[0] = 2, power 3, cost 6 lets the fight through; with guide[0] = 4 the
        // notice shows and false is returned.
        if ((!fight || GameManager.savedata.account.guide[0] > 3) && GameManager.savedata.account.power < PowerCost())
        {
            NoticePanel.GetInstance().Refresh("体力不足", false);
            return false;
        }
        return true;
    }

    public void Fight()
    {
        if (!HasTimes() || !HasPower(true))
        {
            return;
        }
        // Attempts and stamina are checked first, so their notices take precedence over the
        // empty-team notice.
        if (GameManager.savedata.GetTeamCount() == 0)
        {
            NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n参加战斗！", false);
            return;
        }
        BattlePreviewPanel.GetInstance().Refresh(levelinfo);
        if (!Guide01.GetInstance().guideOver)
        {
            Guide01.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 扫荡一次：三星通关才能扫荡，占一次挑战次数；有免费扫荡次数时先用免费的，否则扣体力
    /// </summary>
    private void MopUp()
    {
        if (levelsave.star < 3)
        {
            NoticePanel.GetInstance().Refresh("三星通关后才能扫荡", false);
            return;
        }
        // free is read before mopUpLevel runs, and it decides whether stamina is checked and
        // charged.
        bool free = GameManager.savedata.account.freemopupcount > 0;
        if (!HasTimes() || (!free && !HasPower(false)))
        {
            return;
        }
        // One run is requested; only the first reward list is used below.
        List<List<Reward>> rewardss = GameManager.savedata.mopUpLevel(levelinfo.id, 1);
        if (free)
        {
            GameManager.savedata.SetFreeMopUpCount(GameManager.savedata.account.freemopupcount - 1, false, false);
        }
        else
        {
            GameManager.savedata.UsePower(PowerCost());
        }
        // Each sweep adds one to the daily task counter, which is saved right away.
        GameManager.savedata.dailytaskprogress.battlemopuptimes++;
        GameManager.savedata.SaveDailyTaskProgress();
        List<RewardProcess> prolist = GameManager.GetInstance().ToGetReward(rewardss[0]);
        MopUpPanel.GetInstance().Refresh(rewardss[0], prolist, 1, free);
        // The attempts text is redrawn after the sweep.
        RefreshChallengeTimes();
        // 过关斩将的场景列表和难度列表也显示今日次数
        if (levelinfo.isDaily)
        {
            if (DailyLevelDetailPanel.GetInstance().IsShow())
            {
                DailyLevelDetailPanel.GetInstance().Refresh();
            }
            if (ChooseDailyPanel.GetInstance().IsShow())
            {
                ChooseDailyPanel.GetInstance().Refresh();
            }
        }
        UIManager.GetInstance().RefreshAccount();
    }

    /// <summary>
    /// Builds the component from the leveldetail package when there is none. Show(false) disposes
    /// it, so each Refresh after a close rebuilds the panel and runs Init again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("leveldetail") == null)
            {
                UIPackage.AddPackage("ui/leveldetail");
            }
            GComponent c = UIPackage.CreateObject("leveldetail", "LevelDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
