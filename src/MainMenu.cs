/*
 * The main menu (package main, component MainMenu): a button for each screen opened from here,
 * the account bar, red points, the flash-sale hero (controller c2) and the marquee fed from
 * NetManager.RollMessageQue. Show(true) makes it the root of UIControlG, runs the daily login,
 * goes back to the screen GameManager.backtype names (after a battle) or resumes the guides.
 * Every second it recovers stamina and checks for a new day.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Singleton panel. Its FairyGUI component is built lazily in Show and disposed when hidden, while
/// the instance and fields such as the red point flags survive between showings.
/// </summary>
public class MainMenu : GPanelBase
{
    //每6分钟恢复1点体力
    private const int POWERMINUTES = 6;
    private static MainMenu _instance;
    /// <summary>
    /// Seconds left until the next once-per-second tick in Update. It starts at 0, so the first
    /// Update already runs the tick.
    /// </summary>
    private float refreshTime;
    /// <summary>
    /// Set by onPanelBack and consumed by the next Update, so resetting to the root and resuming
    /// guides waits one frame.
    /// </summary>
    private bool backToMenu;
    /// <summary>
    /// Kept on the instance rather than the component, so they can be set while the menu is not
    /// built; the next RefreshRedPoint applies them.
    /// </summary>
    public bool mailRedPoint;
    public bool saveRedPoint;

    /// <summary>
    /// 建筑按钮，按UnlockBuildingType排列（子对象名为类型名+"Btn"）
    /// </summary>
    public List<GObject> unlockBuildingList = new List<GObject>();

    public static MainMenu GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MainMenu();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // The ControlUITVG on the component drives navigation, and the buttons are handed to it in
        // the order the AddButton calls below run.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        List<TVBtnG> btns = new List<TVBtnG>();
        AddButton("LevelBtn", OpenLevel, btns);
        // DailyBtn checks the Daily building with b true. SpecialBtn passes b false, so it is
        // gated by the SpecialHero module even though it also passes the Daily building type.
        AddButton("DailyBtn", () => OpenUnlocked(UnlockBuildingType.Daily, true, () => ChooseDailyPanel.GetInstance().Open()), btns);
        AddButton("ArenaBtn", () => ArenaPanel.GetInstance().Open(), btns);
        AddButton("CountryBtn", () => CountryPanel.GetInstance().Open(true, true), btns);
        AddButton("PubBtn", () => PubPanel.GetInstance().Show(true), btns);
        AddButton("TreasureBtn", () => TreasurePanel.GetInstance().Show(true), btns);
        AddButton("MysteryBtn", () => MysteryPanel.GetInstance().Show(true), btns);
        AddButton("TeamBtn", () => TeamPanel.GetInstance().Show(true), btns);
        AddButton("HeroBtn", () => HeroPanel.GetInstance().Open(), btns);
        AddButton("SpecialBtn", () => OpenUnlocked(UnlockBuildingType.Daily, false, () => SpecialHeroPanel.GetInstance().Open()), btns);
        AddButton("TrainBtn", () => TrainPanel.GetInstance().Open(), btns);
        AddButton("BagBtn", () => BagPanel.GetInstance().Open(), btns);
        AddButton("DicBtn", () => DicPanel.GetInstance().Refresh(), btns);
        AddButton("TaskBtn", () => DailyTaskPanel.GetInstance().Open(), btns);
        AddButton("ShopBtn", () => ShopPanel.GetInstance().Show(true), btns);
        AddButton("GiftBtn", () => GiftPanel.GetInstance().Show(true), btns);
        AddButton("MailBtn", () => MailPanel.GetInstance().Open(), btns);
        AddButton("SaveBtn", SaveBtn, btns);
        AddButton("SendHeroBtn", () => SendHeroPanel.GetInstance().Show(true), btns);
        AddButton("TestBtn", () => TestPanel.GetInstance().Show(true), btns);
        // All buttons are handed over at once, so a button added after this line would take no
        // part in navigation.
        control.refreshButtonsTable(btns, btns.Count, 5);
        // 返回键与开始界面一样退出游戏
        control.backAction = StartPanel.GetInstance().Quit;

        unlockBuildingList.Clear();
        // Enum.GetValues yields the values in ascending numeric order, so the list index follows
        // the enum values. Each child is found by the enum name plus "Btn", for example Daily
        // gives "DailyBtn".
        foreach (UnlockBuildingType type in Enum.GetValues(typeof(UnlockBuildingType)))
        {
            unlockBuildingList.Add(c.GetChild(type + "Btn"));
        }

        // 从子界面返回主界面；引导界面关闭时除外，下一帧见Update
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            Refresh();
            // backToMenu stays false when WhereToMeControlUITVG is
            // UIControlG.NowShowGuideControlUITV, the guide case named above, so Update does not
            // call CheckGuide for it.
            backToMenu = control.WhereToMeControlUITVG != UIControlG.NowShowGuideControlUITV;
        };

        AccountUI account = new AccountUI();
        account.Init(c.GetChild("account").asCom);
        // The bar is added to UIManager.accountlist beside any other account bars.
        UIManager.GetInstance().accountlist.Add(account);

        MonoComponent m = c.displayObject.gameObject.AddComponent<MonoComponent>();
        // Update is driven by a MonoComponent on the component's own game object, because this
        // panel class has no per-frame hook of its own.
        m.OnUpdate = Update;
    }

    private void AddButton(string name, Action act, List<TVBtnG> btns)
    {
        GObject btn = gcom.GetChild(name);
        // The same GObject gets both the click handler and a TV button wrapper, so pointer clicks
        // and TV navigation run the same act.
        btn.onClick.Add(() => act());
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn));
    }

    /// <summary>
    /// 征战：云层过渡后打开最新关卡所在章节
    /// </summary>
    public void OpenLevel()
    {
        CloudPanel.GetInstance().Refresh(() => ChooseLevelPanel.GetInstance().RefreshWithLevelID(GameManager.savedata.NewLevelID));
    }

    /// <summary>
    /// 建筑(b为true)或模块(攻城器械)未解锁时提示解锁条件
    /// </summary>
    private void OpenUnlocked(UnlockBuildingType type, bool b, Action open)
    {
        // With b true the given building is checked. With b false, type is ignored for the check
        // and the SpecialHero module is tested instead. Both cases pass the module, type and b to
        // GetUnlockTips for the notice text.
        if (b ? GameManager.GetInstance().IsUnlock(type) : GameManager.GetInstance().IsUnlock(UnlockModelType.SpecialHero))
        {
            open();
        }
        else
        {
            NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.SpecialHero, type, b), false);
        }
    }

    /// <summary>
    /// 新解锁的建筑弹一次解锁提示
    /// </summary>
    private void CheckUnlockBuilding()
    {
        foreach (UnlockBuildingType type in Enum.GetValues(typeof(UnlockBuildingType)))
        {
            // The flag lives in PlayerPrefs, not in the save data, so it is per device; once set
            // to 1, the notice for that type never shows again on this device.
            if (GameManager.GetInstance().IsUnlock(type) && PlayerPrefs.GetInt("Unlock" + type, 0) == 0)
            {
                PlayerPrefs.SetInt("Unlock" + type, 1);
                UnlockBuildingPanel.GetInstance().Unlock(type, null);
                // Stops after the first new unlock, so when two buildings unlock together the
                // second notice waits for a later Refresh.
                return;
            }
        }
    }

    private void SaveBtn()
    {
        // Refresh sets saveUnlock to 1 once Guide01 is over. The first press moves it to 2 and
        // clears the red point; later presses only open the settings.
        if (GameManager.savedata.account.saveUnlock == 1)
        {
            GameManager.savedata.UpdateSaveUnlock(2);
            saveRedPoint = false;
            RefreshRedPoint();
        }
        SettingPanel.GetInstance().Show(true);
    }

    private void Update()
    {
        // 进入战斗时主界面已销毁，本帧仍会收到Update
        if (transform == null)
        {
            return;
        }
        // 返回后下一帧仍停在主界面（不是关掉界面进入战斗）：回到根界面，继续未完成的引导
        if (backToMenu)
        {
            backToMenu = false;
            // Only while the menu's control is still the one shown does it reset backtype to ROOT
            // and call CheckGuide; if another panel took over in that frame, nothing happens.
            if (UIControlG.NowShowControlUITV == control)
            {
                GameManager.GetInstance().backtype = BackMainType.ROOT;
                GameManager.GetInstance().CheckGuide();
            }
        }
        if (NetManager.RollMessageQue.Count > 0 && RollMessagePanel.GetInstance().status != RollMessageStatus.ROLLING)
        {
            // At most one message is dequeued per frame, and only while the marquee is not
            // rolling, so queued messages play one after another.
            RollMessagePanel.GetInstance().RollMessage(NetManager.RollMessageQue.Dequeue());
        }
        // unscaledDeltaTime keeps the one-second tick running even when Time.timeScale is changed
        // or set to zero.
        refreshTime -= Time.unscaledDeltaTime;
        if (refreshTime <= 0)
        {
            // Runs once per second, not per frame. While the menu is hidden behind another panel,
            // Login and RecoverPower still run but RefreshFlashSale is skipped.
            refreshTime = 1;
            GameManager.savedata.Login();
            RecoverPower();
            if (gcom.visible)
            {
                RefreshFlashSale();
            }
        }
    }

    /// <summary>
    /// 体力不满时从开始恢复（或上次恢复）起每POWERMINUTES分钟恢复1点
    /// </summary>
    private void RecoverPower()
    {
        Account account = GameManager.savedata.account;
        // Nothing is recovered or recorded while stamina is at or above MaxPower.
        if (account.power >= GameManager.GetInstance().MaxPower)
        {
            return;
        }
        // Counts from whichever of the two times is later, so a recovery time older than a newer
        // begin time is ignored.
        DateTime from = account.powerRecoverTime > account.powerRecoverBeginTime ? account.powerRecoverTime : account.powerRecoverBeginTime;
        if (from == DateTime.MinValue)
        {
            // Both times unset means recovery never started. This tick only records a begin time,
            // and the first point comes on a later tick.
            GameManager.savedata.RefreshPowerRecoverBegin();
            return;
        }
        // Only whole periods count: from 10:00 to 10:20 is 20 minutes, and 20 / 6 = 3.33, so count
        // is 3.
        int count = (int)((TimeUtil.GetNowTime() - from).TotalMinutes / POWERMINUTES);
        // The new recovery time is from plus count periods, 10:18 in that example, so the 2
        // leftover minutes count toward the next point. A count of 0 passes from unchanged.
        GameManager.savedata.RecoverPower(count, from.AddMinutes(count * POWERMINUTES));
    }

    private void Refresh()
    {
        // Mail is shown only online and the cloud save button only offline, so at most one of the
        // two is visible.
        bool online = GameManager.GetInstance().gamenettype == GameNetType.INTERNET;
        // 通过第一关（主线引导一结束）后开启云存档
        if (GameManager.savedata.account.saveUnlock == 0 && Guide01.GetInstance().guideOver)
        {
            // Runs before SetButtonVisible, so the SaveBtn check below already sees saveUnlock 1
            // in the same Refresh.
            GameManager.savedata.UpdateSaveUnlock(1);
        }
        SetButtonVisible("MailBtn", online);
        SetButtonVisible("SaveBtn", !online && GameManager.savedata.account.saveUnlock > 0 && !PlatformConfig.isNoServerSaveData());
        //测试面板只在测试包(发布类型不是NormalPlay,开始时要过口令)里有
        SetButtonVisible("TestBtn", GameManager.GetInstance().gameType != GameType.NormalPlay);
        RefreshFlashSale();
        RefreshRedPoint();
        RefreshAccount();
        CheckUnlockBuilding();
    }

    private void SetButtonVisible(string name, bool b)
    {
        GObject btn = gcom.GetChild(name);
        btn.visible = b;
        // Also sets canchoose on the button's TV wrapper, so navigation skips a hidden button and
        // includes it again once it is visible.
        UIManager.GetInstance().AddTvBtnG(btn).canchoose = b;
    }

    /// <summary>
    /// 限时武将（c2）：赠送武将未购买且未过30分钟时显示剩余时间
    /// </summary>
    private void RefreshFlashSale()
    {
        bool show = false;
        // The action values are strings, so they are compared with "0". The sale shows only when a
        // hero id is set and canshow is still "0".
        if (GameManager.savedata.GetAction("heroID") != "0" && GameManager.savedata.GetAction("canshow") == "0")
        {
            // The sale lasts 30 minutes from sendherodate, and ts is the time that remains.
            TimeSpan ts = DateTime.Parse(GameManager.savedata.GetAction("sendherodate")).AddMinutes(30) - TimeUtil.GetNowTime();
            if (ts.TotalSeconds > 0)
            {
                show = true;
                // Within 30 minutes, Minutes and Seconds give the full remainder: 12 minutes 5
                // seconds left shows "12:05".
                gcom.GetChild("SendHeroBtn").text = ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
        }
        // Controller c2 at index 1 is the flash-sale state. Outside the window, both the
        // controller and the button are turned off.
        SetControllerState("c2", show ? 1 : 0);
        SetButtonVisible("SendHeroBtn", show);
    }

    public void BuyFlashSale()
    {
        // Can be called while the menu is not built; in that case only the cloud save runs.
        if (transform != null)
        {
            RefreshFlashSale();
        }
        SaveGame();
    }

    private void SetRedPoint(string name, bool b)
    {
        // Each button is a component with a redpoint controller: index 1 shows the dot and 0 hides
        // it.
        gcom.GetChild(name).asCom.GetController("redpoint").selectedIndex = b ? 1 : 0;
    }

    public void RefreshRedPoint()
    {
        if (transform == null)
        {
            // Returns early when the menu is not built; mailRedPoint and saveRedPoint stay set and
            // are shown by the next call.
            return;
        }
        SetRedPoint("MailBtn", mailRedPoint);
        SetRedPoint("SaveBtn", saveRedPoint);
        SetRedPoint("TeamBtn", GameManager.GetInstance().GetTeamRedPoint());
        SetRedPoint("BagBtn", BagPanel.GetInstance().heroPieceRedPoint || BagPanel.GetInstance().equipPieceRedPoint);
        SetRedPoint("CountryBtn", CountryPanel.GetInstance().RefreshMineRedPointOut() || CountryPanel.GetInstance().RefreshMissionredpoint());
        bool task = false;
        for (int i = 0; i < GameManager.savedata.dailytasksaves.Count; i++)
        {
            DailyTaskSave save = GameManager.savedata.dailytasksaves[i];
            // A task lights the dot while it is still Normal and its progress has reached
            // GetCondition, for example progress 1 for a ChallengeDiffOnce task.
            if (save.state == (int)DailyTaskState.Normal && save.GetProgress() >= save.GetInfo().GetCondition())
            {
                task = true;
            }
        }
        SetRedPoint("TaskBtn", task);
        RefreshHeroRedPoint();
    }

    /// <summary>
    /// 有空闲神兵而上阵武将没有装备神兵时显示红点
    /// </summary>
    public void RefreshHeroRedPoint()
    {
        if (transform == null)
        {
            return;
        }
        bool free = false;
        List<EquipSave> equips = GameManager.savedata.GetEquipSaveList();
        for (int i = 0; i < equips.Count; i++)
        {
            if (equips[i].host == 0)
            {
                free = true;
            }
        }
        bool red = false;
        List<int> team = GameManager.savedata.account.teamlist;
        // The team loop runs only when some equip has host 0, that is, held by nobody; with no
        // free equip the dot stays off.
        for (int i = 0; free && i < team.Count; i++)
        {
            // Team entries of 0 are empty slots and are skipped. Any occupied slot whose hero
            // holds no equip turns the dot on.
            if (team[i] > 0 && GameManager.savedata.GetEquipSaveByHero(team[i]) == null)
            {
                red = true;
            }
        }
        SetRedPoint("HeroBtn", red);
    }

    public void RefreshAccount()
    {
        UIManager.GetInstance().RefreshAccount();
    }

    public void UnlockSaveBtn()
    {
        // The flag is set even when the menu is not built, so the red point appears the next time
        // Refresh runs.
        saveRedPoint = true;
        if (transform != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// 自动上传云存档（已绑定存档时）
    /// </summary>
    public void SaveGame()
    {
        Account account = GameManager.savedata.account;
        // Uploads only when not online, bound to a save account (saveaccount not "0" and saveid
        // above 0), and the platform allows server saves; otherwise it does nothing.
        if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET && account.saveaccount != "0" && account.saveid > 0 && !PlatformConfig.isNoServerSaveData())
        {
            // The upload result is only logged; nothing waits for it.
            ServerSaveData.GetInstance().UpdateSaveData(result => Debug.Log("自动存档:" + result));
        }
    }

    /// <summary>
    /// 战斗后回到进入战斗前的界面
    /// </summary>
    private void OpenByBackType()
    {
        BackMainType type = GameManager.GetInstance().backtype;
        // Reset before dispatching, so the next Show goes to the root and the guides instead of
        // replaying this return.
        GameManager.GetInstance().backtype = BackMainType.ROOT;
        switch (type)
        {
            case BackMainType.LEVELWIN:
                OpenLevel();
                break;
            case BackMainType.DailyWin:
                ChooseDailyPanel.GetInstance().OpenByBackType();
                break;
            case BackMainType.AILOSE:
                ArenaPanel.GetInstance().OpenByBackType();
                break;
            case BackMainType.AiCountryWin:
                CountryPanel.GetInstance().Open(false, false);
                //战斗中主公府升级了:先弹升级和升级奖励界面,都关掉后再回攻城地图
                if (GameManager.GetInstance().countryLevelUp)
                {
                    GameManager.GetInstance().countryLevelUp = false;
                    CountryLevelUpPanel.GetInstance().Open(() => CountryUpRewardPanel.GetInstance().Open(() => CountryFightPanel.GetInstance().Open(true)));
                    break;
                }
                CountryFightPanel.GetInstance().Open(true);
                break;
            case BackMainType.Equip:
                HeroPanel.GetInstance().OpenByBackType();
                break;
            case BackMainType.SpecialHero:
                SpecialHeroPanel.GetInstance().OpenByBackType();
                // BackMainType values with no case here, ROOT among them, open nothing.
                break;
        }
    }

    public override void Show(bool b)
    {
        // A hidden menu has been disposed, so a null gcom or a destroyed transform means the
        // component must be rebuilt. The main package is added only if it is not yet loaded.
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("main") == null)
            {
                UIPackage.AddPackage("ui/main");
            }
            GComponent c = UIPackage.CreateObject("main", "MainMenu").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // Uses changeUIImmediatly rather than the addUI that MissionPanel uses, making the
            // menu the root instead of a panel on top.
            UIControlG.GetInstance().changeUIImmediatly(this);
            AudioManager.GetInstance().ChangeBGM("main");
            GameManager.savedata.Login();
            // 每天第一次显示主界面时推送一个限时武将
            List<HeroSave> sendHeroList = GameManager.GetInstance().GetSendHero();
            // Only while sendherotoday is "0" and some hero qualifies; one hero is then picked
            // uniformly from GetSendHero.
            if (GameManager.savedata.GetAction("sendherotoday") == "0" && sendHeroList.Count > 0)
            {
                GameManager.savedata.AddSendHeroCount(sendHeroList[UnityEngine.Random.Range(0, sendHeroList.Count)].id);
            }
            // Refresh runs first, so buttons and red points are current before any screen is
            // reopened over the menu.
            Refresh();
            if (GameManager.GetInstance().backtype != BackMainType.ROOT)
            {
                // After a battle, backtype names the screen to return to; only at ROOT are the
                // guides checked.
                OpenByBackType();
            }
            else
            {
                GameManager.GetInstance().CheckGuide();
            }
        }
        else
        {
            // Hiding the menu destroys its component, and the next Show(true) builds it again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
