/*
 * One training slot: the hero in training, his level now and at the end, and the time left
 * (GetHeroUpdateTime minutes from traintime). A finished training raises the hero to targetlv
 * (HeroUpPanel shows it) and frees the slot. An empty slot picks a hero (ChooseHeroPanel) to train
 * TRAINLEVEL levels. CeshiQuickComplete is the test panel's free finish.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class TrainDetailPanel : GPanelBase
{
    private const int TRAINLEVEL = 20;
    private static TrainDetailPanel _instance;
    private ControlUITVG control;
    private MonoComponent mono;
    private TrainSave trainsave;
    private GObject getBtn;
    /// <summary>
    /// Seconds left until Update redraws the panel; it counts down by the frame time and is reset
    /// to 1.
    /// </summary>
    private float refreshTime;

    /// <summary>
    /// One shared instance; its view is built later, in Show.
    /// </summary>
    public static TrainDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TrainDetailPanel();
        }
        return _instance;
    }

    /// <summary>
    /// 剩余训练时间，结束后为"训练完成"
    /// </summary>
    public static string GetTimeText(TrainSave save)
    {
        if (GameManager.savedata.IsTrainOver(save.heroid))
        {
            return "训练完成";
        }
        HeroSave hero = GameManager.savedata.GetHeroSave(save.heroid);
        // The end time is traintime plus the minutes that GetHeroUpdateTime gives for the hero's
        // current lv up to targetlv.
        float minutes = GameManager.localdata.GetHeroUpdateTime(hero.lv, save.targetlv);
        TimeSpan ts = DateTime.Parse(save.traintime).AddMinutes(minutes) - TimeUtil.GetNowTime();
        // Hours are total hours and are not wrapped at 24, and minutes and seconds are padded to
        // two digits; for example, 26 h 5 min 3 s shows as "26:05:03".
        return (int)ts.TotalHours + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        getBtn = c.GetChild("getBtn");
        getBtn.onClick.Add(GetBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(getBtn));
        control.refreshButtonsTable(btns, 1, 1, 0, 0, 0);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        // Update runs every frame through the MonoComponent and redraws about once a second.
        mono.OnUpdate = Update;
    }

    public void Open(TrainSave save)
    {
        trainsave = save;
        // A heroid of 0 or less marks an empty slot, so the hero chooser opens instead of this
        // panel.
        if (save.heroid <= 0)
        {
            ChooseTrain();
            return;
        }
        Show(true);
        Refresh();
    }

    /// <summary>
    /// 空闲训练位：选一个武将，训练TRAINLEVEL级（不超过满级）
    /// </summary>
    private void ChooseTrain()
    {
        ChooseHeroPanel.GetInstance().RefreshByTrain(heroid =>
        {
            // For example, a hero at lv 30 gets 50, but a hero at lv 95 with HeroMaxLevel 100 gets
            // 100, not 115.
            int targetlv = Math.Min(GameManager.savedata.GetHeroSave(heroid).lv + TRAINLEVEL, GameManager.GetInstance().HeroMaxLevel);
            GameManager.savedata.SetTrainHero(trainsave.id, heroid, targetlv);
            // Reopens with the same trainsave; if its heroid is still 0 or less, the chooser opens
            // again.
            Open(trainsave);
        });
    }

    private void Refresh()
    {
        HeroSave hero = GameManager.savedata.GetHeroSave(trainsave.heroid);
        HeroInfo info = hero.GetInfo();
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("lv").text = "LV." + hero.lv + "→LV." + trainsave.targetlv;
        gcom.GetChild("time").text = GetTimeText(trainsave);
        // Page 1 of c1 marks a finished training and page 0 one still running.
        SetControllerState("c1", GameManager.savedata.IsTrainOver(trainsave.heroid) ? 1 : 0);
    }

    private void Update()
    {
        refreshTime -= Time.deltaTime;
        // Refresh reads trainsave.heroid, so it is skipped until Open has set a slot that holds a
        // hero.
        if (refreshTime <= 0 && trainsave != null && trainsave.heroid > 0)
        {
            refreshTime = 1;
            Refresh();
        }
    }

    private void GetBtn()
    {
        if (GameManager.savedata.IsTrainOver(trainsave.heroid))
        {
            // The panel closes first, so HeroUpPanel is shown after it has gone.
            Close();
            Complete(trainsave);
        }
        else
        {
            UIManager.GetInstance().Notice("训练尚未完成", 0);
        }
    }

    /// <summary>
    /// 训练结束：武将升到目标等级，空出训练位
    /// </summary>
    private void Complete(TrainSave save)
    {
        // old is built before UpToLvHeroSave raises the level, and HeroUpPanel gets it next to the
        // raised hero.
        HeroSave old = new HeroSave(GameManager.savedata.GetHeroSave(save.heroid));
        HeroSave hero = GameManager.savedata.UpToLvHeroSave(save.heroid, save.targetlv);
        // Runs after the two calls that read save.heroid.
        GameManager.savedata.SetTrainOver(save.id);
        HeroUpPanel.GetInstance().Refresh(new HeroStageUpInfo(hero, old), null, true);
    }

    /// <summary>
    /// 测试：立即免费完成训练
    /// </summary>
    public void CeshiQuickComplete(TrainSave save)
    {
        if (save.heroid > 0)
        {
            // The panel closes only if it is open on this same slot; finishing another slot leaves
            // it as it is.
            if (transform != null && trainsave == save)
            {
                Close();
            }
            Complete(save);
        }
    }

    public override void Show(bool b)
    {
        // The view is built on first use, and again after Show(false) has disposed it.
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("train", "TrainDetailPanel").asCom;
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
            // The view is disposed, so the next Show(true) rebuilds it through Init.
            Dispose();
        }
    }
}
