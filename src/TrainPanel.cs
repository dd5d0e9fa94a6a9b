/*
 * Training camp: the training slots (posList, one TrainPos per child pos1..pos4) with their
 * heroes and time left, redrawn every second.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class TrainPanel : GPanelBase
{
    private const int POSCOUNT = 4;
    private static TrainPanel _instance;
    private ControlUITVG control;
    private MonoComponent mono;
    private float refreshTime;
    /// <summary>
    /// Holds one TrainPos for each slot index, from 1 to POSCOUNT; it is refilled in Init and
    /// emptied on close.
    /// </summary>
    public List<TrainPos> posList = new List<TrainPos>();

    public static TrainPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TrainPanel();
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
        // Init runs again every time the view is rebuilt, so the old slots are dropped before new
        // ones are added.
        posList.Clear();
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 1; i <= POSCOUNT; i++)
        {
            // 训练位的开启条件：SaveData、存档模板、data表和GameManager的解锁表都没有给出，所以界面上的训练位(pos1..pos4)从一开始就全部开启
            GameManager.savedata.AddTrainSave(i);
            TrainPos pos = new TrainPos();
            pos.index = i;
            pos.Init(c.GetChild("pos" + i).asCom);
            posList.Add(pos);
            btns.Add(pos.tvbtn);
        }
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 1, 0);
        // Hands Refresh to control as its onPanelBack callback, so the slots redraw when that
        // callback fires.
        control.onPanelBack = Refresh;
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
    }

    public void Open()
    {
        Show(true);
        // Draws the slots at once instead of waiting for the next one-second Update tick.
        Refresh();
    }

    private void Refresh()
    {
        for (int i = 0; i < posList.Count; i++)
        {
            posList[i].Refresh();
        }
    }

    private void Update()
    {
        refreshTime -= Time.deltaTime;
        // Counts down in scaled frame time, so the slots redraw about once a second.
        if (refreshTime <= 0)
        {
            refreshTime = 1;
            Refresh();
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/train");
            GComponent c = UIPackage.CreateObject("train", "TrainPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // The main menu is hidden while this panel is open.
            MainMenu.GetInstance().gcom.visible = false;
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            posList.Clear();
            Dispose();
            // The "train" package is loaded only while this panel is open; TrainDetailPanel builds
            // its view from that same package.
            UIPackage.RemovePackage("ui/train");
        }
    }
}
