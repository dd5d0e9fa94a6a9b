/*
 * Home-base fight records (countryfightrecordsaves), newest first: who robbed the base, when and
 * how much coin and stamina (controller c1 = RecordType); a record of type AI can be avenged. RefreshAiFight settles the AI
 * raids since the last visit (CountryPanel.Open(refreshAI)).
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class CountryHistoryPanel : GPanelBase
{
    /// <summary>
    /// Lazily created singleton; closing disposes the component, and Show rebuilds it.
    /// </summary>
    private static CountryHistoryPanel _instance;
    private ControlUITVG control;
    private GList recordList;
    //AI两次掠夺主公府的最短间隔（小时）
    private int aiFightHours = 2;

    public static CountryHistoryPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryHistoryPanel();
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
        recordList = c.GetChild("recordList").asList;
    }

    /// <summary>
    /// refreshAI 先结算AI掠夺再显示
    /// </summary>
    public void Open(bool refreshAI)
    {
        // Settling first means a raid found on this visit is already in the saved records when the
        // list is drawn.
        if (refreshAI)
        {
            RefreshAiFight();
        }
        Show(true);
        Refresh();
    }

    /// <summary>
    /// 结算离线期间AI对主公府的掠夺（SaveData.CountryBeRobbedByAI），结果交给CountryNoticePanel.waitShow：
    /// 距上次被掠夺（没有时从主公府建立算起）满aiFightHours小时后，争夺地图上一座未攻破的城池来掠夺一次，
    /// 威胁度同玩家掠夺城池的规则（CountryFightDetailPanel），城池等级每比主公府低一级多0.1
    /// </summary>
    public void RefreshAiFight()
    {
        CountrySave save = GameManager.savedata.countrysave;
        if (save == null)
        {
            return;
        }
        // If no AI raid has happened yet, the waiting time is counted from when the base data was
        // created.
        DateTime last = save.lastAiFightTime == DateTime.MinValue ? save.dataInitTime : save.lastAiFightTime;
        // Only cities whose bad is 0 can raid.
        List<CountryFightSave> cities = GameManager.savedata.countryfightsaves.FindAll(p => p.bad == 0);
        // Once the interval has passed, one raid is rolled however long the gap is: 10 hours away
        // still gives a single raid.
        if ((TimeUtil.GetNowTime() - last).TotalHours < aiFightHours || cities.Count == 0)
        {
            return;
        }
        // The raid time is saved before the raid is rolled, so the next one waits a full interval
        // even when no record comes back.
        save.lastAiFightTime = TimeUtil.GetNowTime();
        GameManager.savedata.UpdateCountrySave(save);
        // The integer overload of Random.Range excludes its maximum, so any index from 0 to
        // Count-1 can be picked.
        CountryFightSave city = cities[UnityEngine.Random.Range(0, cities.Count)];
        float robRate = 0.1f;
        // Base lv 3 against a city at lv 2 gives 0.1 + 0.1*(4-2) = 0.3; a city at lv 4 or higher
        // gives 0.1.
        if (save.lv + 1 >= city.lv)
        {
            robRate = 0.1f + 0.1f * (save.lv + 1 - city.lv);
        }
        CountryFightRecordSave record = GameManager.savedata.CountryBeRobbedByAI(city.GetAiInfo(), robRate);
        // A null record means nothing is queued for CountryNoticePanel.
        if (record != null)
        {
            CountryNoticePanel.GetInstance().waitShow.Add(record);
        }
    }

    private void Refresh()
    {
        recordList.RemoveChildren();
        // A copy is sorted, so the saved list keeps its own order.
        List<CountryFightRecordSave> records = new List<CountryFightRecordSave>(GameManager.savedata.countryfightrecordsaves);
        records.Sort((a, b) => b.fightTime.CompareTo(a.fightTime));
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < records.Count; i++)
        {
            CountryFightRecordSave record = records[i];
            GComponent item = recordList.AddChild(UIPackage.CreateObject("country", "RecordItem")).asCom;
            item.GetChild("title").text = record.GetAiInfo().name;
            item.GetChild("time").text = record.fightTime.ToString("MM-dd HH:mm");
            item.GetChild("coin").text = "-" + record.robbedCoin;
            item.GetChild("power").text = "-" + record.robbedPower;
            item.GetController("c1").selectedIndex = record.recordType;
            // The flag is cleared on the in-memory record only; this method doesn't write the
            // save.
            record.isNew = false;
            // Only AI records get a focusable revenge button, so the focus table can have fewer
            // entries than the list has rows, or none at all.
            if (record.recordType == (int)RecordType.AI)
            {
                GObject revenge = item.GetChild("RevengeBtn");
                // record is declared inside the loop, so each lambda captures its own record and
                // not the last one.
                revenge.onClick.Add(() => Revenge(record));
                btns.Add(UIManager.GetInstance().AddTvBtnG(revenge));
            }
        }
        // One column, startx 1: the start index is 0*1+1, which falls on the second revenge
        // button, or on the first when there is only one.
        control.refreshButtonsTable(btns, btns.Count, 1, 0, 1, 0);
    }

    /// <summary>
    /// 反击：夺回被掠夺的铜钱和体力并得到经验（SaveData.CountryRobbedBeatBack），战报记为已复仇
    /// </summary>
    private void Revenge(CountryFightRecordSave record)
    {
        List<Reward> rewards = GameManager.savedata.CountryRobbedBeatBack(record.id);
        // The list is rebuilt from the save so the record shows its new state after the beat-back.
        Refresh();
        ShowAllRewardManager.GetInstance().BeginShow(rewards);
        UIManager.GetInstance().RefreshAccount();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("country", "CountryHistoryPanel").asCom;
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
