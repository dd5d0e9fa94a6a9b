/*
 * Shows a one-button notice when a game module unlocks, with the c1 controller picking the module
 * shown. Unlock opens the panel unless it is already visible and stores the close action. OpenAni
 * blocks touch for ten frames before playing openAct. The continue button closes, unregisters and
 * disposes the panel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FairyGUI;
using DG.Tweening;
using UnityEngine;

//classname UnlockModelPanel
//comments 解锁新模块提示面板

public class UnlockModelPanel : GPanelBase
{
    private static UnlockModelPanel _instance;
    private MonoComponent mono;
    private ControlUITVG control;

    /// <summary>
    /// 展示解锁的模块
    /// </summary>
    /// <param name="type"></param>
    /// <param name="closeAct"></param>
    public void Unlock(UnlockModelType type, Action closeAct)
    {
        // Ignored while the panel is visible, so the earlier notice keeps its action.
        if (this.gcom != null)
        {
            if (this.gcom.visible == true)
            {
                return;
            }
        }

        this.Show(true);
        SetControllerState("c1", (int)type);
        // Stored as given, null included, on the inherited closeAct.
        this.closeAct = closeAct;
    }

    private IEnumerator OpenAni()
    {
        control.StopReceivingTouch = true;
        gcom.touchable = false;

        // Ten end-of-frame waits pass before openAct plays, and touch stays off until Complete
        // runs.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        gcom.GetTransition("openAct").Play(Complete);
    }

    private void Complete()
    {
        control.StopReceivingTouch = false;
        gcom.touchable = true;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/main");
            GComponent gcom = UIPackage.CreateObject("main", "UnlockModelPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
        }


        if (b == true)
        {
            base.Show(true);
            UIControlG.GetInstance().addUI(this);
            mono.StartCoroutine(OpenAni());
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            base.Show(false);
            // After Dispose the next Show builds the panel again from the main package.
            Dispose();
        }
    }
    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject btn = c.GetChild("ContinueBtn");
        btn.onClick.Add(this.Yes);
        TVBtnG x = UIManager.GetInstance().AddTvBtnG(btn);
        control.backBtn = x;

        List<TVBtnG> tBtns = new List<TVBtnG>();
        tBtns.Add(x);
        control.refreshButtonsTable(tBtns, tBtns.Count, 1, 1, 0, 0);

        // Hosts the OpenAni coroutine that Show starts.
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void Yes()
    {
        Show(false);
    }

    public static UnlockModelPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockModelPanel();
        }

        return _instance;
    }
}
