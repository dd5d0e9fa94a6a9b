/*
 * In-battle HUD: the auto-battle and speed buttons. Both unlock together (controller c2 = 1) once
 * UnlockSpAndAutoPanel has set account.guide[3]; auto (on at the start of every battle: the
 * player's heroes cast their rage skill by themselves, BattleManager.Auto) and the speed
 * (Time.timeScale 1/2) are toggled here.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BattlePanel : GPanelBase
{
    private static BattlePanel _instance;
    /// <summary>
    /// The auto-battle button; Refresh shows auto through its c1 controller.
    /// </summary>
    public GObject autobtn;
    private GObject speedbtn;

    /// <summary>
    /// 自动战斗
    /// </summary>
    public bool auto;

    public static BattlePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattlePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        autobtn = c.GetChild("autobtn");
        speedbtn = c.GetChild("speedbtn");
        autobtn.onClick.Add(AutoBtn);
        speedbtn.onClick.Add(SpeedBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(speedbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(autobtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 0, 0);
        // The unlock state is read from account.guide[3] only when the panel is built.
        SetControllerState("c2", GameManager.savedata.account.guide[3] > 0 ? 1 : 0);
        // Every newly built panel starts with auto on, so each battle begins in auto mode.
        auto = true;
        Refresh();
    }

    private bool Unlocked()
    {
        // Both buttons are locked while controller c2 is 0; pressing one then only shows a notice.
        if (GetControllerIndex("c2") == 0)
        {
            UIManager.GetInstance().Notice("暂未解锁", 0);
            return false;
        }
        return true;
    }

    private void AutoBtn()
    {
        if (Unlocked())
        {
            auto = !auto;
            Refresh();
        }
    }

    private void SpeedBtn()
    {
        if (Unlocked())
        {
            // Any scale above 1 goes back to 1, otherwise it becomes 2, so the button toggles
            // between normal and double speed.
            Time.timeScale = Time.timeScale > 1 ? 1 : 2;
            Refresh();
        }
    }

    private void Refresh()
    {
        autobtn.asCom.GetController("c1").selectedIndex = auto ? 1 : 0;
        // The speed state is read from Time.timeScale, so a reset by BattleManager shows at the
        // next Refresh.
        speedbtn.asCom.GetController("c1").selectedIndex = Time.timeScale > 1 ? 1 : 0;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // The package is added only if not yet loaded, since EndBattle disposes the panel
            // without removing it.
            if (UIPackage.GetByName("battle") == null)
            {
                UIPackage.AddPackage("ui/battle");
            }
            GComponent c = UIPackage.CreateObject("battle", "BattlePanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // The panel takes over the UI at once with changeUIImmediatly, instead of the addUI
            // call the other panels use.
            UIControlG.GetInstance().changeUIImmediatly(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // An explicit hide also unloads the package, unlike EndBattle's Dispose, so the next
            // Show loads it again.
            Dispose();
            UIPackage.RemovePackage("ui/battle");
        }
    }
}
