/*
 * Builds a singleton test panel from the FairyGUI "test" package and wires each named button to
 * two things: a click handler and an entry in a ControlUITVG key-navigation table. It also tracks
 * an AI index typed into a text field. Show(true) creates and initializes the component when none
 * exists, and Show(false) unregisters it, unloads the package and disposes it, so every reopening
 * runs Init again. Most handlers are one-shot actions on GameManager.savedata or on another
 * panel's singleton, often followed by a NoticePanel message. Report instead builds a summary
 * string from save and local data and writes it into recordText.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using System;

public class TestPanel : GPanelBase
{
    /// <summary>
    /// The single shared instance survives Dispose, so fields such as aiIndex keep their values
    /// between openings.
    /// </summary>
    private static TestPanel _instance;
    /// <summary>
    /// Holds the value parsed from the AI text field, where 0 means the field was empty. Show
    /// writes a non-zero value back into the rebuilt field.
    /// </summary>
    public int aiIndex = 0;
    private GTextInput input;
    public static TestPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TestPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);

        // Ordered list of navigation buttons for refreshButtonsTable. Some buttons are added
        // several times, and every entry, repeats included, counts toward tab.Count.
        var tab = new List<TVBtnG>();
        // A new controller is added on each Init, and Init runs every time the panel is rebuilt.
        var control = c.displayObject.gameObject.AddComponent<ControlUITVG>();


        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(CloseOnClick);
        // The close button gets both a click handler and the controller's backBtn slot.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        tab.Clear();

        var AddDiomandTV = UIManager.GetInstance().AddTvBtnG(c.GetChild("Report"));
        tab.Add(AddDiomandTV);
        c.GetChild("Report").onClick.Add(Report);

        var GoNextDayTV = UIManager.GetInstance().AddTvBtnG(c.GetChild("GoNextDay"));
        c.GetChild("GoNextDay").onClick.Add(GoNextDay);
        tab.Add(GoNextDayTV);

        var AddStarTV = UIManager.GetInstance().AddTvBtnG(c.GetChild("Record"));
        c.GetChild("Record").onClick.Add(Record);
        tab.Add(AddStarTV);
        tab.Add(AddStarTV);
        tab.Add(AddStarTV);
        tab.Add(AddStarTV);

        var AddDiomandTVG = UIManager.GetInstance().AddTvBtnG(c.GetChild("diomandBtn"));
        tab.Add(AddDiomandTVG);
        c.GetChild("diomandBtn").onClick.Add(AddDiomand);

        var AddGoldTVG = UIManager.GetInstance().AddTvBtnG(c.GetChild("goldBtn"));
        tab.Add(AddGoldTVG);
        c.GetChild("goldBtn").onClick.Add(AddGold);

        var upstarG = UIManager.GetInstance().AddTvBtnG(c.GetChild("starUp"));
        tab.Add(upstarG);
        c.GetChild("starUp").onClick.Add(StarUp);

        var downstarG = UIManager.GetInstance().AddTvBtnG(c.GetChild("starDown"));
        tab.Add(downstarG);
        c.GetChild("starDown").onClick.Add(StarDown);

        var AddRankTVup = UIManager.GetInstance().AddTvBtnG(c.GetChild("levelUp"));
        tab.Add(AddRankTVup);
        c.GetChild("levelUp").onClick.Add(LevelUp);

        var AddRankTVdown = UIManager.GetInstance().AddTvBtnG(c.GetChild("levelDown"));
        tab.Add(AddRankTVdown);
        c.GetChild("levelDown").onClick.Add(LevelDown);

        var AllEquipTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("GetAllEquip"));
        c.GetChild("GetAllEquip").onClick.Add(GetAllEquip);
        tab.Add(AllEquipTVB);

        var AllEquipmentTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("GetAllEquipPiece"));
        c.GetChild("GetAllEquipPiece").onClick.Add(GetAllEquipPiece);
        tab.Add(AllEquipmentTVB);
        tab.Add(AllEquipmentTVB);

        c.GetChild("AllS").onClick.Add(this.AllS);
        var AllS = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllS"));
        tab.Add(AllS);
        
        c.GetChild("AllA").onClick.Add(this.AllA);
        var AllA = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllA"));
        tab.Add(AllA);
        
        c.GetChild("AllB").onClick.Add(this.AllB);
        var AllB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllB"));
        tab.Add(AllB);
        
        c.GetChild("OneComplete").onClick.Add(this.OneComplete);
        var OneComplete = UIManager.GetInstance().AddTvBtnG(c.GetChild("OneComplete"));
        tab.Add(OneComplete);

        var AllHeroPieceTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllHeroPiece"));
        c.GetChild("AllHeroPiece").onClick.Add(GetAllHeroPiece);
        tab.Add(AllHeroPieceTVB);
        tab.Add(AllHeroPieceTVB);

        c.GetChild("AllMetiarial").onClick.Add(AllMetiarial);
        var AllMetiarialTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllMetiarial"));
        tab.Add(AllMetiarialTVB);

        c.GetChild("AllChest").onClick.Add(AllChest);
        var AllChestTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllChest"));
        tab.Add(AllChestTVB);
        tab.Add(AllChestTVB);

        var AllLevelTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllLevelUp"));
        c.GetChild("AllLevelUp").onClick.Add(AllLevelUp);
        tab.Add(AllLevelTVB);

        var AllLeveldTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AllLevelDown"));
        c.GetChild("AllLevelDown").onClick.Add(AllLevelDown);
        tab.Add(AllLeveldTVB);
        tab.Add(AllLeveldTVB);

        

        var ClearLevelTimesTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("ClearLevelTimes"));
        c.GetChild("ClearLevelTimes").onClick.Add(ClearLevelTimes);
        tab.Add(ClearLevelTimesTVB);

        var SendHeroTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("SendHero"));
        c.GetChild("SendHero").onClick.Add(SendHero);
        tab.Add(SendHeroTVB);
        tab.Add(SendHeroTVB);

        var CountryUpTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("CountryUp"));
        c.GetChild("CountryUp").onClick.Add(CountryUp);
        tab.Add(CountryUpTVB);

        var CountryDownU = UIManager.GetInstance().AddTvBtnG(c.GetChild("CountryDown"));
        c.GetChild("CountryDown").onClick.Add(CountryDown);
        tab.Add(CountryDownU);

        var RefreshdTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("RefreshFight"));
        c.GetChild("RefreshFight").onClick.Add(RefreshFight);
        tab.Add(RefreshdTVB);
        tab.Add(RefreshdTVB);


        var LuckDrawTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("LuckDraw"));
        c.GetChild("LuckDraw").onClick.Add(LuckDraw);
        tab.Add(LuckDrawTVB);
        tab.Add(LuckDrawTVB);

        var watchTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("Watch"));
        c.GetChild("Watch").onClick.Add(Watch);
        tab.Add(watchTVB);

        var watchUpTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("WatchUp"));
        c.GetChild("WatchUp").onClick.Add(WatchUp);
        tab.Add(watchUpTVB);

        var UpAniTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("UpAni"));
        c.GetChild("UpAni").onClick.Add(UpAni);
        tab.Add(UpAniTVB);

        var DownAniTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("DownAni"));
        c.GetChild("DownAni").onClick.Add(DownAni);
        tab.Add(DownAniTVB);

        
        
        //每日任务
        var DailyTaskTVBTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("DailyTask"));
        c.GetChild("DailyTask").onClick.Add(DailyTask);
        tab.Add(DailyTaskTVBTVB);
        tab.Add(DailyTaskTVBTVB);

        //体力

        var PowerTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("Power"));
        c.GetChild("Power").onClick.Add(Power);
        tab.Add(PowerTVB);

        var PowerDownTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("PowerDown"));
        c.GetChild("PowerDown").onClick.Add(PowerDown);
        tab.Add(PowerDownTVB);



        //loading
        var LoadingTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("Loading"));
        c.GetChild("Loading").onClick.Add(Loading);
        tab.Add(LoadingTVB);

        var AddExpTVB = UIManager.GetInstance().AddTvBtnG(c.GetChild("AddExp"));
        c.GetChild("AddExp").onClick.Add(AddExp);
        tab.Add(AddExpTVB);
        tab.Add(AddExpTVB);
        tab.Add(AddExpTVB);


        // Passes the list built above, its full length including repeats, and 6 as the third
        // argument.
        control.refreshButtonsTable(tab, tab.Count, 6);

        input = gcom.GetChild("AI").asTextInput;
        // Every edit reparses the field. Trimmed empty text resets aiIndex to 0; anything else
        // goes through int.TryParse, so " 12 " gives 12 and text that is not an int gives 0.
        input.onChanged.Add(() =>
        {
            string str = input.text.Trim();
            if (!string.IsNullOrEmpty(str))
            {
                int.TryParse(str, out aiIndex);
            }
            else
            {
                aiIndex = 0;
            }

        });
    }

    private void AddExp()
    {
        // Each press adds a fixed 200 country experience.
        GameManager.savedata.AddCountryExp(200);
    }

    private void Loading()
    {
        LoadingPanel.GetInstance().TestOpen();
    }

    private void PowerDown()
    {
        // Sets stamina straight to zero on the account and then asks NetManager to upload the
        // Account data.
        GameManager.savedata.account.power = 0;
        NetManager.autoUploadData("Account");
    }

    private void Power()
    {
        // Tops stamina up to 150 only when it is below that. At 90 it adds 60; at 150 or more
        // nothing changes.
        if (GameManager.savedata.account.power < 150)
        {
            GameManager.savedata.AddPower(150 - GameManager.savedata.account.power, false, false);
        }
    }

    private void Record()
    {
        SettingPanel.GetInstance().Show(true);
    }

    //战报
    private void Report()
    {
        // The summary is built line by line: play days, pay, highest rank name, chapter and stage
        // of the newest level, country building level, then hero counts and the strongest hero.
        string report = "你一共玩了" + GameManager.savedata.GetAction("playdays") + "天。\n";
        report += "共计花费人民币\n" + GameManager.savedata.GetAction("pay") + "元。\n";
        report += "最高官阶为：\n" + GameManager.localdata.GetRankInfo(GameManager.savedata.account.highestRank).name + "。\n";
        var levelInfo = GameManager.localdata.GetLevelInfo(GameManager.savedata.NewLevelID);
        report += "征战打到了第" + GameManager.GetInstance().GetNumText(levelInfo.mapID) + "章第" +
                  levelInfo.id + "关" + levelInfo.name + "。\n";
        var countrysave = GameManager.savedata.countrysave;
        // A null countrysave gets its own sentence instead of a building level.
        if (countrysave == null)
        {
            report += "还没有进入过主公府，真可惜！\n";
        }
        else
        {
            report += "主公府" + countrysave.lv + "级！\n";
        }

        int orange = 0;
        int purple = 0;
        int blue = 0;
        int HeroFightpower = 0;
        HeroSave temphero = null;
        // Counts owned heroes by quality and keeps the one with the highest fightpower. The strict
        // comparison keeps the earlier hero on ties, and qualities other than Blue, Purple and
        // Orange are not counted.
        for(int i=0;i<GameManager.savedata.herolist.Count;i++)
        {
            var info = GameManager.savedata.herolist[i].GetInfo();
            switch (info.quality)
            {
                case Quality.Blue:
                    blue++;
                    break;
                case Quality.Purple:
                    purple++;
                    break;
                case Quality.Orange:
                    orange++;
                    break;
            }
            // Fightpower comes from GameManager's attribute lookup by hero id, not from the save
            // entry.
            var hpower = GameManager.GetInstance().GetHeroAttribute(info.id).fightpower;
            if (hpower> HeroFightpower)
            {
                HeroFightpower = hpower;
                temphero = GameManager.savedata.herolist[i];
            }
        }
        report += "拥有橙将" + orange+ "个，紫将" + purple + "个，蓝将" + blue + "个。\n";
        if (temphero != null)
        {
            report += "最强武将为"+temphero.GetInfo().name+":"+temphero.star+"星，"+temphero.lv+"级。";
        }
        gcom.GetChild("recordText").text = report;
    }

    private void UpAni()
    {
        AIWinPanel.GetInstance().Show(true);
    }

    private void DownAni()
    {
        AILosePanel.GetInstance().Show(true);
    }

    private void LuckDraw()
    {
        LuckDrawPanel.GetInstance().Open(0);
    }

    private void DailyTask()
    {
        DailyTaskPanel.GetInstance().Open();
    }

    private void WatchUp()
    {
        // Random.Range with int bounds excludes the upper bound, so this picks 0 or 1. Each case
        // shows a random hero or equipment entry from local data. WatchUp passes true as the third
        // argument, whereas Watch passes false.
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 1:
                PieceFullAniPanel.GetInstance().Refresh(GameManager.localdata.herolist[UnityEngine.Random.Range(0, GameManager.localdata.herolist.Count)], null, true);
                break;
            case 0:
                PieceFullAniPanel.GetInstance().Refresh(GameManager.localdata.equiplist[UnityEngine.Random.Range(0, GameManager.localdata.equiplist.Count)], null, true);
                break;
        }
    }
    private void Watch()
    {
        switch (UnityEngine.Random.Range(0, 2))
        {
            case 0:
                PieceFullAniPanel.GetInstance().Refresh(GameManager.localdata.herolist[UnityEngine.Random.Range(0, GameManager.localdata.herolist.Count)], null, false);
                break;
            case 1:
                PieceFullAniPanel.GetInstance().Refresh(GameManager.localdata.equiplist[UnityEngine.Random.Range(0, GameManager.localdata.equiplist.Count)], null, false);
                break;
        }
    }



    private void RefreshFight()
    {
        CountryFightPanel.GetInstance().RefreshDataAll();
    }

    private void GoNextDay()
    {
        // Advances the save by one day, then confirms with a notice.
        GameManager.savedata.GoNextDay();
        NoticePanel.GetInstance().Refresh("一天过去了！");
    }

    private void CountryUp()
    {
        GameManager.savedata.CountryLevelUpDown(true);
    }
    private void CountryDown()
    {
        GameManager.savedata.CountryLevelUpDown(false);
    }
    private void SendHero()
    {
        var sendHeroList = GameManager.GetInstance().GetSendHero();
        // With no candidate heroes nothing changes, not even the main menu controller.
        if (sendHeroList.Count == 0)
        {
            return;
        }
        // Switches main menu controller c2 to state 1, then picks a random candidate and increases
        // its send count.
        MainMenu.GetInstance().SetControllerState("c2", 1);
        int id = sendHeroList[UnityEngine.Random.Range(0, sendHeroList.Count)].id;
        GameManager.savedata.AddSendHeroCount(id);
        Debug.Log("推送了" + GameManager.localdata.GetHeroInfo(id).name);
    }
    private void AllLevelDown()
    {
        for (int i = 0; i < GameManager.savedata.account.teamlist.Count; i++)
        {
            // A zero entry in teamlist is an empty slot and is skipped.
            if (GameManager.savedata.account.teamlist[i] != 0)
            {
                // Keeps levels at 1 or above: a hero at level 1 would drop to 0, so it is skipped.
                if (GameManager.savedata.GetHeroSave(GameManager.savedata.account.teamlist[i]).lv - 1 < 1)
                {
                    continue;
                }
                GameManager.savedata.UpToLvHeroSave(GameManager.savedata.account.teamlist[i], GameManager.savedata.GetHeroSave(GameManager.savedata.account.teamlist[i]).lv - 1);
            }
        }
    }
    private void AllLevelUp()
    {
        for (int i = 0; i < GameManager.savedata.account.teamlist.Count; i++)
        {
            if (GameManager.savedata.account.teamlist[i] != 0)
            {
                // Raises each team hero by one level, with no bound check in this method.
                GameManager.savedata.UpToLvHeroSave(GameManager.savedata.account.teamlist[i], GameManager.savedata.GetHeroSave(GameManager.savedata.account.teamlist[i]).lv + 1);
            }
        }
    }
    private void ClearLevelTimes()
    {
        GameManager.savedata.ResetAllLevelChallengeTimes();
        NoticePanel.GetInstance().Refresh("闯关限制次数已清空！");
    }
    void PushHeroRandom()
    {
    }

    void GetAllEquip()
    {
        GameManager.savedata.GetAllEquip();
        NoticePanel.GetInstance().Refresh("你已获得所有装备");
    }

    void GetAllEquipPiece()
    {
        GameManager.savedata.GetAllEquipPiece();
        NoticePanel.GetInstance().Refresh("你已获得所有装备碎片");
    }

    void GetAllHeroPiece()
    {
        GameManager.savedata.GetAllHeroPiece();
        NoticePanel.GetInstance().Refresh("你已获得所有武将碎片");
    }

    public void AllMetiarial()
    {
        GameManager.savedata.GetAllMetiarial();
    }

    private void AllChest()
    {
        GameManager.savedata.GetAllChest();
        NoticePanel.GetInstance().Refresh("你已获得所有宝箱");
    }

    void PushHeroBest()
    {
    }

    private void OneComplete()
    {
        // PlayerPrefs key test_mapID is a 1-based chapter cursor that defaults to 1. Once it
        // exceeds mapscenes.Count (for example 6 with 5 chapters), a press only shows a notice.
        if (PlayerPrefs.GetInt("test_mapID", 1) > GameManager.localdata.mapscenes.Count)
        {
            NoticePanel.GetInstance().Refresh("你已全通关！再按我要报警了！");
            return;
        }
        var mapinfo = GameManager.localdata.GetMapSceneInfo(PlayerPrefs.GetInt("test_mapID", 1));
        foreach (var info in mapinfo.LevelList)
        {
            // Records every level of the chapter with 3 stars.
            GameManager.savedata.UpdateLevelSave(info.id, 3);
        }
        NoticePanel.GetInstance().Refresh("第" + PlayerPrefs.GetInt("test_mapID", 1) + "章节已全部3星通关！");
        // Advances the cursor after the notice, so the next press completes the following chapter.
        PlayerPrefs.SetInt("test_mapID", PlayerPrefs.GetInt("test_mapID", 1) + 1);
    }

    private void AllS()
    {
        // Passes every usable Orange hero to GetHeroByID. AllA and AllB do the same for Purple and
        // Blue.
        foreach (var hero in GameManager.localdata.herolist)
        {
            if (hero.quality == Quality.Orange && hero.canuse)
            {
                GameManager.savedata.GetHeroByID(hero.id);
            }
        }
        NoticePanel.GetInstance().Refresh("获得所有S英雄，已拥有则升阶");
    }

    private void AllA()
    {
        foreach (var hero in GameManager.localdata.herolist)
        {
            if (hero.quality == Quality.Purple && hero.canuse)
            {
                GameManager.savedata.GetHeroByID(hero.id);
            }
        }
        NoticePanel.GetInstance().Refresh("获得所有A英雄，已拥有则升阶");
    }

    private void AllB()
    {
        foreach (var hero in GameManager.localdata.herolist)
        {
            if (hero.quality == Quality.Blue && hero.canuse)
            {
                GameManager.savedata.GetHeroByID(hero.id);
            }
        }
        NoticePanel.GetInstance().Refresh("获得所有B英雄，已拥有则升阶");
    }

    private void Train()
    {
        foreach (var train in TrainPanel.GetInstance().posList)
        {
            if (train.trainsave != null)
            {
                TrainDetailPanel.GetInstance().CeshiQuickComplete(train.trainsave);
            }
        }
        NoticePanel.GetInstance().Refresh("训练场全部免费完成了！");
    }

    void Guide()
    {

    }
    void NoGuide()
    {
    }

    void LevelUp()
    {
        GameManager.savedata.AddRank();
        // The star count in this notice is the literal 0, not read from the account.
        NoticePanel.GetInstance().Refresh(GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).name
                                          + "   " + "0" + "颗星");
    }
    void LevelDown()
    {
        GameManager.savedata.MinusRank();
        NoticePanel.GetInstance().Refresh(GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).name +
                                          "   " + "0" + "颗星");
    }

    void StarDown()
    {
        int rank = GameManager.savedata.account.rank;
        GameManager.savedata.MinusRankStar();
        // The notice reads rank and rankstar after MinusRankStar, so it shows the values that
        // result from the change.
        NoticePanel.GetInstance().Refresh(GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).name +
                                          "   " + GameManager.savedata.account.rankstar + "颗星");
    }
    void StarUp()
    {
        int rank = GameManager.savedata.account.rank;
        GameManager.savedata.AddRankStar();
        NoticePanel.GetInstance().Refresh(GameManager.localdata.GetRankInfo(GameManager.savedata.account.rank).name +
                                          "   " + GameManager.savedata.account.rankstar + "颗星");
    }
    void AddDiomand()
    {
        // Fixed grants per press: 500 diamonds here, 500000 coins in AddGold.
        GameManager.savedata.AddDiamond(500);
    }
    void AddGold()
    {
        GameManager.savedata.AddCoin(500000);
    }
    void CloseOnClick()
    {
        Show(false);
    }

    public override void Show(bool b)
    {
        // Builds the panel when it has never been built or was disposed by an earlier Show(false).
        // It loads the package, creates TestPanel, attaches it to GRoot and runs Init.
        if (gcom == null || transform == null)
        {
            FairyGUI.UIPackage.AddPackage("ui/test");
            GComponent panel = FairyGUI.UIPackage.CreateObject("test", "TestPanel").asCom;
            GRoot.inst.AddChild(panel);
            Init(panel);
            gcom.fairyBatching = true;
        }
        base.Show(b);
        if (b)
        {
            // Controller c1 follows the current game type, cast to its integer value.
            SetControllerState("c1", (int) GameManager.GetInstance().gameType);
            UIControlG.GetInstance().addUI(this);
            // Restores the last AI index into the rebuilt text field; 0 leaves the field as
            // created.
            if (aiIndex != 0)
            {
                input.text = aiIndex + "";
            }
        }
        else
        {
            // Closing unregisters from UIControlG, unloads the package and disposes the component,
            // so the next Show(true) takes the build branch again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            FairyGUI.UIPackage.RemovePackage("ui/test");
            Dispose();
        }
    }
}
