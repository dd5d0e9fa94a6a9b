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
    private static CountryHistoryPanel _instance;
    private ControlUITVG control;
    private GList recordList;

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
        if (refreshAI)
        {
            RefreshAiFight();
        }
        Show(true);
        Refresh();
    }

    /// <summary>
    /// 结算离线期间AI对主公府的掠夺（SaveData.CountryBeRobbedByAI），结果交给CountryNoticePanel.waitShow
    /// </summary>
    public void RefreshAiFight()
    {
        // 掠夺的时机、对手和威胁度规则不在现有代码中
        throw new NotImplementedException();
    }

    private void Refresh()
    {
        recordList.RemoveChildren();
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
            record.isNew = false;
            if (record.recordType == (int)RecordType.AI)
            {
                GObject revenge = item.GetChild("RevengeBtn");
                revenge.onClick.Add(() => Revenge(record));
                btns.Add(UIManager.GetInstance().AddTvBtnG(revenge));
            }
        }
        control.refreshButtonsTable(btns, btns.Count, 1, 0, 1, 0);
    }

    private void Revenge(CountryFightRecordSave record)
    {
        // 复仇战斗（之后SaveData.CountryRobbedBeatBack发放奖励）不在现有代码中
        throw new NotImplementedException();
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
