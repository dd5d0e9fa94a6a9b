/*
 * Base of the tutorial guides (Guide01, Guide02, Guide03, GuideArena, GuideCountry,
 * GuideCountryFight, GuideDaily, GuideSpecial, GuideTreasure). A guide is a one-button overlay
 * (package guide, component GuidePanel: text "talk", pointer "hand", button "NextBtn") that shows
 * the talk of its current step and runs the step's action on OK. Step() picks the step from the
 * save (account.guide / account.guidestep[slot]) and from the screens that are open, so the
 * guide goes on from wherever Show(true) is called. GameManager.CheckGuide starts them through Begin.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public abstract class GuideBase : GPanelBase
{
    private GObject talk;
    private GObject hand;
    private Action nextAct;
    private bool leave;

    /// <summary>
    /// 引导步骤存档位置 account.guidestep[slot]
    /// </summary>
    protected abstract int slot { get; }

    public abstract bool guideOver { get; }

    /// <summary>
    /// 前一个引导已完成，本引导可以开始
    /// </summary>
    protected virtual bool canStart { get { return true; } }

    /// <summary>
    /// 可以开始时显示引导（GameManager.CheckGuide），返回是否开始了
    /// </summary>
    public virtual bool Begin()
    {
        if (guideOver || !canStart)
        {
            return false;
        }
        Show(true);
        return true;
    }

    /// <summary>
    /// 根据存档和打开的界面选择当前步骤，调用Say或Go
    /// </summary>
    protected abstract void Step();

    protected int step
    {
        get { return GameManager.savedata.account.guidestep[slot]; }
        set { GameManager.savedata.SetGuideStep(slot, value); }
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject btn = c.GetChild("NextBtn");
        btn.onClick.Add(Next);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn));
        control.refreshButtonsTable(btns, 1, 1, 1, 0, 0);
        talk = c.GetChild("talk");
        hand = c.GetChild("hand");
    }

    /// <summary>
    /// 对话，确定后执行act并显示下一步
    /// </summary>
    protected void Say(string s, Action act = null, GObject target = null)
    {
        Set(s, target, act, false);
    }

    /// <summary>
    /// 指向target，确定后关闭引导再执行act（act打开的界面负责再次显示引导）
    /// </summary>
    protected void Go(string s, GObject target, Action act)
    {
        Set(s, target, act, true);
    }

    private void Set(string s, GObject target, Action act, bool _leave)
    {
        talk.text = s;
        nextAct = act;
        leave = _leave;
        hand.visible = target != null;
        if (hand.visible)
        {
            hand.position = target.LocalToRoot(target.size * 0.5f, GRoot.inst);
        }
    }

    /// <summary>
    /// 引导结束：保存完成标记
    /// </summary>
    protected void Finish(int guideindex, int value)
    {
        step = 0;
        GameManager.savedata.SetGuide(guideindex, value);
    }

    private void Next()
    {
        Action act = nextAct;
        nextAct = null;
        if (leave || guideOver)
        {
            Show(false);
        }
        if (act != null)
        {
            act();
        }
        if (!leave && transform != null)
        {
            if (guideOver)
            {
                Show(false);
            }
            else
            {
                Step();
            }
        }
    }

    public override void Show(bool b)
    {
        if (b && (guideOver || !canStart))
        {
            b = false;
        }
        if (!b && (gcom == null || transform == null))
        {
            return;
        }
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("guide") == null)
            {
                UIPackage.AddPackage("ui/guide");
            }
            GComponent c = UIPackage.CreateObject("guide", "GuidePanel").asCom;
            GRoot.inst.AddChild(c);
            c.sortingOrder = 498;
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            Step();
            UIControlG.NowShowGuideControlUITV = control;
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
