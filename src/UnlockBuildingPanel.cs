/*
 * Shows a one-button notice when a building unlocks, with the c1 controller set to the building
 * type. Unlock opens the panel unless it is already visible. OpenAni blocks touch for ten frames
 * and then plays openAct. The continue button runs the optional pre-close action once, then closes
 * and disposes the panel through Show(false).
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FairyGUI;
using DG.Tweening;
using UnityEngine; 

//classname UnlockBuildingPanel
//comments 解锁新建筑提示面板

public class UnlockBuildingPanel : GPanelBase
{
    void Yes()
    {
        // The pre-close action is cleared after running, so it fires at most once per Unlock.
        if (closeActPre != null)
        {
            closeActPre();
            closeActPre = null;
        }

        Show(false);
    }
    /// <summary>
    /// 展示解锁的建筑
    /// </summary>
    /// <param name="type"></param>
    /// <param name="closeAct"></param>
    public void Unlock(UnlockBuildingType type, Action closeAct, Action closeActPre = null)
    {
        // A request that arrives while the panel is visible is dropped, leaving the current notice
        // and its actions untouched.
        if (this.gcom != null)
        {
            if (this.gcom.visible == true)
            {
                return;
            }
        }

        this.closeActPre = closeActPre;
        this.Show(true);
        SetControllerState("c1", (int)type);

        if (closeAct != null)
        {
            this.closeAct = closeAct;
            // The caller's action runs first, then the added delegate selects the MainMenu button
            // in unlockBuildingList at the index equal to type. Without a caller action, only the
            // selection is set.
            this.closeAct += () =>
            {
                MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().unlockBuildingList[(int)type].displayObject.gameObject.GetComponent<TVBtnG>());
            };
        }
        else
        {
            this.closeAct = () =>
            {
                MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().unlockBuildingList[(int)type].displayObject.gameObject.GetComponent<TVBtnG>());
            };
        }
    }

    /// <summary>
    /// Touch stays off through ten end-of-frame waits and openAct, so the continue button cannot be
    /// pressed mid-animation. Complete turns touch back on.
    /// </summary>
    private IEnumerator OpenAni()
    {
        control.StopReceivingTouch = true;
        gcom.touchable = false;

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
        // Builds the panel from the main package whenever there is no component or its transform
        // is gone, as after Dispose.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/main");
            GComponent gcom = UIPackage.CreateObject("main", "UnlockBuildingPanel").asCom;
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
            // Closing unregisters the panel, hides it and disposes it, so the next Show builds it
            // again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            base.Show(false);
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

    /// <summary>
    /// Lazily creates the single panel object; no UI exists until Show.
    /// </summary>
    public static UnlockBuildingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockBuildingPanel();
        }

        return _instance;
    }

    private static UnlockBuildingPanel _instance;
    private MonoComponent mono;
    private ControlUITVG control;
    private Action closeActPre;
}
