/*
 * Shows the battle notices for unlocking speed and auto play, and the two chain: closing the speed
 * notice re-opens the same panel as the auto notice. Closing the auto notice sets BattlePanel's
 * c2, calls SetGuide(3, 1) on the save data and disposes the panel. It then selects BattlePanel's
 * auto button and lets BattleManager check for dialog.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;

//classname UnlockSpAndAutoPanel
//comments 战斗解锁倍速和自动战斗提示面板

public class UnlockSpAndAutoPanel : GPanelBase
{
    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject btn = c.GetChild("ContinueBtn");
        btn.onClick.Add(this.StartClose);
        List<TVBtnG> tBtns = new List<TVBtnG>();
        tBtns.Add(UIManager.GetInstance().AddTvBtnG(btn));
        control.refreshButtonsTable(tBtns, tBtns.Count, tBtns.Count, 1, 0, 0);
    }

    void StartClose()
    {
        Close();
    }

    void CloseActionAuto()
    {
        BattlePanel.GetInstance().SetControllerState("c2", 1);
        GameManager.savedata.SetGuide(3, 1);
        // The panel is unregistered and disposed before BattlePanel's selection moves to its auto
        // button.
        UIControlG.GetInstance().closeUI(transform.gameObject);
        Dispose();
        BattlePanel.GetInstance().control.ChangeChooseBtn(BattlePanel.GetInstance().autobtn.displayObject.gameObject.GetComponent<TVBtnG>());
        BattleManager.GetInstance().CheckDialog();
    }

    void CloseActionSpeed()
    {
        UIControlG.GetInstance().closeUI(transform.gameObject);
        // The panel is not disposed here, so Show(true) inside Refresh reuses the component and
        // switches c1 to 1.
        Refresh(UnlockBtnType.Auto);
    }

    public void Refresh(UnlockBtnType type)
    {
        Show(true);

        // Only Auto sets c1, so the speed notice uses whatever c1 value the component already has.
        if (type == UnlockBtnType.Auto)
        {
            SetControllerState("c1", 1);
            closeAct = CloseActionAuto;
        } else
        {
            closeAct = CloseActionSpeed;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // Show adds no package, so battle must already be loaded. Show(false) does no cleanup
            // here; the close actions do it.
            GComponent gcom = UIPackage.CreateObject("battle", "UnlockSpAndAutoPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            waitUpdateNum = 0;
        }

        base.Show(b);
        if (b == true)
        {
            UIControlG.GetInstance().addUI(this);
        }
    }

    private static UnlockSpAndAutoPanel _instance;

    public static UnlockSpAndAutoPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockSpAndAutoPanel();
        }

        return _instance;
    }
}
