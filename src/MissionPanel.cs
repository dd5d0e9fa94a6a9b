/*
 * Home-base missions: one row per CountryMissionSave (by index) with its name and state. A free
 * mission opens MissionDetailPanel to send heroes; a running one counts down its needTime; a
 * finished one pays its rewards and country exp (success at GetSuccessRate) and becomes free again.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Singleton panel. Its component is built in Show and disposed when closed, while newDay and
/// nowsave persist on the instance.
/// </summary>
public class MissionPanel : GPanelBase
{
    private static MissionPanel _instance;
    private ControlUITVG control;
    private MonoComponent mono;
    private GList missionList;
    /// <summary>
    /// Parallel to the children of missionList: entry i is the save drawn in child i, which
    /// RefreshState relies on.
    /// </summary>
    private List<CountryMissionSave> showlist = new List<CountryMissionSave>();
    /// <summary>
    /// Seconds until the next once-per-second refresh in Update.
    /// </summary>
    private float refreshTime;
    /// <summary>
    /// Set by onNextDay and cleared by NewMissions, so a day change regenerates missions on the
    /// next Open rather than while the panel is shown.
    /// </summary>
    private bool newDay;
    //每天可派遣的任务数
    private int missionCount = 3;

    /// <summary>
    /// 正在派遣的任务
    /// </summary>
    public CountryMissionSave nowsave;

    public static MissionPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MissionPanel();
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
        missionList = c.GetChild("missionList").asList;
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            Refresh();
        };
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
    }

    public void Open()
    {
        // Missions are also generated the first time, when no mission saves exist yet.
        if (newDay || GameManager.savedata.countrymissionsaves.Count == 0)
        {
            NewMissions();
        }
        Show(true);
        // Show must run first, because it builds the component that Refresh fills.
        Refresh();
        if (!GuideCountry.GetInstance().guideOver)
        {
            GuideCountry.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 跨天：关闭面板，下次打开时刷新任务
    /// </summary>
    public void onNextDay()
    {
        newDay = true;
        if (IsShow())
        {
            Close();
        }
    }

    /// <summary>
    /// 每日任务：进行中的保留，其余位置从难度不高于主公府等级的任务中随机选取（不重复）
    /// </summary>
    private void NewMissions()
    {
        newDay = false;
        List<CountryMissionInfo> infos = GameManager.localdata.GetCountryMissionInfoByDifficulty(GameManager.savedata.countrysave.lv);
        for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++)
        {
            if (GameManager.savedata.countrymissionsaves[i].state > 0)
            {
                // Removing the rows of missions still in progress stops a new pick from
                // duplicating a mission that holds another slot.
                infos.Remove(GameManager.savedata.countrymissionsaves[i].GetInfo());
            }
        }
        // Slots run from 1 to missionCount, and the loop stops early once the pool is empty,
        // leaving the remaining slots as they were. For example, a pool of 5 with slot 2 running
        // leaves 4 to draw from for slots 1 and 3, and each pick is removed so the two differ.
        for (int i = 1; i <= missionCount && infos.Count > 0; i++)
        {
            CountryMissionSave old = GameManager.savedata.GetCountryMissionSaveByIndex(i);
            if (old != null && old.state > 0)
            {
                continue;
            }
            int r = UnityEngine.Random.Range(0, infos.Count);
            CountryMissionSave save = new CountryMissionSave();
            save.id = infos[r].id;
            save.index = i;
            // beginTime MinValue marks a mission not yet sent; TakeMission resets a finished
            // mission to the same value.
            save.beginTime = DateTime.MinValue;
            GameManager.savedata.saveCountryMission(save);
            infos.RemoveAt(r);
        }
    }

    private void Refresh()
    {
        missionList.RemoveChildren();
        showlist.Clear();
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++)
        {
            CountryMissionSave save = GameManager.savedata.countrymissionsaves[i];
            // One MissionItem per save, in the order of the save list rather than sorted by index.
            GComponent item = missionList.AddChild(UIPackage.CreateObject("country", "MissionItem")).asCom;
            // Each closure captures its own save, because save is declared inside the loop body.
            item.onClick.Add(() => ClickMission(save));
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
            showlist.Add(save);
        }
        RefreshState();
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 1, 0);
    }

    private void RefreshState()
    {
        for (int i = 0; i < showlist.Count; i++)
        {
            CountryMissionSave save = showlist[i];
            GComponent item = missionList.GetChildAt(i).asCom;
            item.GetChild("title").text = save.GetInfo().name;
            // State 0 is free. IsOver covers state 2 and a state 1 mission whose time has run out.
            // The last branch is a state 1 mission still running.
            if (save.state == 0)
            {
                item.GetController("state").selectedIndex = 0;
                item.GetChild("time").text = "可派遣";
            }
            else if (IsOver(save))
            {
                item.GetController("state").selectedIndex = 2;
                item.GetChild("time").text = "可领取";
            }
            else
            {
                TimeSpan ts = save.beginTime.AddMinutes(save.GetInfo().needTime) - TimeUtil.GetNowTime();
                item.GetController("state").selectedIndex = 1;
                // TotalHours is cast to int, so hours do not wrap at a day: needing 90 minutes and
                // sent 30 minutes ago shows 1:00:00.
                item.GetChild("time").text = (int)ts.TotalHours + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
            }
        }
    }

    private void Update()
    {
        refreshTime -= Time.deltaTime;
        // Ticks once per second and only while visible; Time.deltaTime is scaled, so the tick
        // slows with Time.timeScale.
        if (refreshTime > 0 || !gcom.visible)
        {
            return;
        }
        refreshTime = 1;
        RefreshState();
        // While the home-base guide is unfinished and not on screen, it is reopened as soon as any
        // sent mission has finished.
        if (!GuideCountry.GetInstance().guideOver && !GuideCountry.GetInstance().IsShow())
        {
            for (int i = 0; i < showlist.Count; i++)
            {
                if (showlist[i].state > 0 && IsOver(showlist[i]))
                {
                    GuideCountry.GetInstance().Show(true);
                    break;
                }
            }
        }
    }

    public bool IsOver(CountryMissionSave save)
    {
        // State 2 counts as finished at once. State 1 finishes when the elapsed minutes reach
        // needTime, so a 60-minute mission sent at 9:00 is over from 10:00. State 0 is never over.
        return save.state == 2 || (save.state == 1 && (TimeUtil.GetNowTime() - save.beginTime).TotalMinutes >= save.GetInfo().needTime);
    }

    private void ClickMission(CountryMissionSave save)
    {
        if (save.state == 0)
        {
            OpenMission(save);
        }
        else if (IsOver(save))
        {
            TakeMission(save);
        }
        else
        {
            UIManager.GetInstance().Notice("任务进行中", 0);
        }
    }

    public void OpenMission(CountryMissionSave save)
    {
        nowsave = save;
        // SendMission is passed as the callback, and nowsave records which save is being
        // dispatched in the meantime.
        MissionDetailPanel.GetInstance().Open(save, SendMission);
    }

    private void SendMission(CountryMissionSave save)
    {
        // The heroes sent are those already written into save.heroIdList when the save comes back
        // through the callback.
        GameManager.savedata.SendHeroToCountryMission(save, save.heroIdList);
        // Each dispatch counts toward daily task progress, which is saved at once.
        GameManager.savedata.dailytaskprogress.countrymissionsendtimes++;
        GameManager.savedata.SaveDailyTaskProgress();
        // The panel is made visible again before the refresh, as onPanelBack does when coming back
        // from a sub panel.
        gcom.visible = true;
        Refresh();
        if (!GuideCountry.GetInstance().guideOver)
        {
            GuideCountry.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 领取任务结果：成功得到奖励和经验，失败只得到失败经验
    /// </summary>
    public void TakeMission(CountryMissionSave save)
    {
        CountryMissionInfo info = save.GetInfo();
        // Random.Range(0, 100) gives 0 to 99, so a success rate of 100 always wins, 0 never wins,
        // and 70 wins on 70 of the 100 values.
        bool win = UnityEngine.Random.Range(0, 100) < save.GetSuccessRate();
        List<Reward> rewards = new List<Reward>();
        if (win)
        {
            // 第0项显示为经验，奖励从第1项开始
            for (int i = 1; i < info.rewardList.Count; i++)
            {
                rewards.Add(info.rewardList[i]);
            }
            GameManager.savedata.dailytaskprogress.countrymissionsuccesstimes++;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        // Exp is granted either way, rewardExp on success and failExp on failure; the returned
        // flag says whether it raised the level.
        bool levelup = GameManager.savedata.AddCountryExp(win ? info.rewardExp : info.failExp);
        // The slot is reset to free with four empty hero entries and saved, so it can take a
        // mission again.
        save.state = 0;
        save.heroIdList = new List<int>() { 0, 0, 0, 0 };
        save.beginTime = DateTime.MinValue;
        GameManager.savedata.saveCountryMission(save);
        Refresh();
        // CountryPanel is refreshed only if its component currently exists.
        if (CountryPanel.GetInstance().transform != null)
        {
            CountryPanel.GetInstance().RefreshUi();
        }
        // Rewards and the level-up panels wait until the result notice is closed; both use values
        // computed before the notice opened.
        NoticePanel.GetInstance().Refresh(win ? "任务成功！\n" + info.win : "任务失败！\n" + info.lose, false, () =>
        {
            if (rewards.Count > 0)
            {
                ShowAllRewardManager.GetInstance().BeginShow(rewards);
            }
            if (levelup)
            {
                CountryLevelUpPanel.GetInstance().Open(() => CountryUpRewardPanel.GetInstance().Open());
            }
        });
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("country", "MissionPanel").asCom;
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
