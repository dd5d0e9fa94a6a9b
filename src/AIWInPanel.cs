/*
 * Shows the arena victory screen after an AI battle and plays the rank-star or rank-up animation
 * before the player can leave. Show(true) builds the component on first use, locks touch and key
 * input, resets Time.timeScale and calls Refresh. Refresh reads the saved star count, advances it
 * through AddRankStar and picks a transition. Every path ends in ShowButtonAct, either from a
 * transition callback or after GoUp's coroutine wait, and that call restores input. The back
 * button hides and disposes this panel and opens BestHeroPanel.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

public class AIWinPanel : GPanelBase
{
    private MonoComponent mono;
    private ControlUITVG control;
    private static AIWinPanel _instance;

    private RankUI rankui = new RankUI();

    public AIWinPanel() : base()
    {
    }

    public static AIWinPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AIWinPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        rankui.Init(c.GetChild("myrank").asCom);
        rankui.InitFx();

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtnO = c.GetChild("BackBtn");
        backBtnO.onClick.Add(BackBtn);

        List<TVBtnG> temptvbtn = new List<TVBtnG>();
        temptvbtn.Add(UIManager.GetInstance().AddTvBtnG(backBtnO));
        control.refreshButtonsTable(temptvbtn, temptvbtn.Count, temptvbtn.Count);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void BackBtn()
    {
        Show(false);
        BestHeroPanel.GetInstance().Open();
    }

    private void Refresh()
    {
        // c3 is set from the star count before AddRankStar changes it, so the transition starts
        // from the state before the win.
        this.SetControllerState("c3", GameManager.savedata.account.rankstar);

        rankui.Refresh(true, 3);

        // isbest must be computed before AddRankStar. It is true only when the player already had
        // 3 stars at the highest rank ID.
        bool isbest = GameManager.savedata.account.rankstar == 3 && GameManager.savedata.account.rank == rankui.HighestID;

        GameManager.savedata.AddRankStar();

        // A star count of 0 after AddRankStar is handled as a rank change and routed through GoUp.
        // Otherwise the "best" transition is used only when isbest held.
        if (GameManager.savedata.account.rankstar == 0)
        {
            gcom.GetTransition("openAct").Play(GoUp);
        }
        else
        {
            if (isbest)
            {
                gcom.GetTransition("openActBest").Play(ShowButtonAct);
            }
            else
            {
                gcom.GetTransition("openAct").Play(ShowButtonAct);
            }
        }
    }

    //rank升级动效
    private void GoUp()
    {
        gcom.GetChild("star3").visible = false;
        rankui.GoUp();
        // The wait is longer when the new rank leaves remainder 1 after division by 3 (for example
        // rank 4 or 7), or when it is the highest rank.
        if (GameManager.savedata.account.rank % 3 == 1 || GameManager.savedata.account.rank == rankui.HighestID)
        {
            mono.StartCoroutine(ShowBest(3.25f));
        }
        else
        {
            mono.StartCoroutine(ShowBest(2.75f));
        }
    }

    private IEnumerator ShowBest(float time)
    {
        // Converts seconds to fixed-update steps of 0.02 s each, plus one. For example, 3.25 gives
        // int(162.5) + 1 = 163 steps, and 2.75 gives 137 + 1 = 138.
        int count = (int)(time / 0.02f) + 1;
        for (int i = 0; i < count; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        ShowButtonAct();
    }

    private void ShowButtonAct()
    {
        // Refreshes the rank display again from the updated save data, then reveals the buttons
        // through c2 and restores the input locked in Show.
        rankui.Refresh(true, 3);
        SetControllerState("c2", 1);
        gcom.touchable = true;
        if (control)
        {
            control.StopReceivingTouch = false;
        }
    }

    public override void Show(bool b)
    {
        // When gcom or transform is null, the component is created from the battlewin package and
        // wired by Init; otherwise the existing one is reused.
        if (gcom == null || this.transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");
            GComponent go = UIPackage.CreateObject("battlewin", "AIWinPanel").asCom;
            GRoot.inst.AddChild(go);
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().changeUIImmediatly(this);
            GameManager.savedata.SetAIBattling(false, false, false);
            gcom.touchable = false;
            if (control)
            {
                control.StopReceivingTouch = true;
            }
            // Time.timeScale is reset to 1 before the transitions and the fixed-update wait run.
            Time.timeScale = 1;
            Refresh();
        }
        else
        {
            // Hiding disposes the component, but the battlewin package stays loaded here.
            Dispose();
        }
    }
}
