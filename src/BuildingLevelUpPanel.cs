/*
 * Shown after the home base levels up (CountryLevelUpPanel): building 1 (coin mine), then building
 * 2 (stamina mine), each with its store and output before and after; the back action runs after
 * the last one.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BuildingLevelUpPanel : GPanelBase
{
    /// <summary>
    /// Lazily created singleton; the panel's component itself is rebuilt by Show whenever gcom or
    /// transform is null.
    /// </summary>
    private static BuildingLevelUpPanel _instance;
    /// <summary>
    /// Which building page is showing: 1 is the coin mine and any other value is the stamina mine;
    /// closeAct reads it to decide whether to chain on to page 2.
    /// </summary>
    private int index;
    private Action backAction;

    public static BuildingLevelUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BuildingLevelUpPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject surebtn = c.GetChild("SureBtn");
        surebtn.onClick.Add(Close);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(surebtn));
        control.backBtn = btns[0];
        // One button in one column, with focus starting at (0,0); because the same button is also
        // backBtn, the back key closes the page just like a click.
        control.refreshButtonsTable(btns, 1, 1, 0, 0, 0);
    }

    /// <summary>
    /// index 1 铜钱矿 2 体力矿
    /// </summary>
    public void Open(int _index, Action back)
    {
        index = _index;
        backAction = back;
        Show(true);
        // Compares the mine table rows for the level below the current base level and the current
        // one, so a base now at lv 3 shows row 2 against row 3; this assumes the level has just
        // gone up.
        CountryMineInfo before = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv - 1);
        CountryMineInfo after = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv);
        // Controller page 0 is the coin layout and page 1 is the stamina layout.
        SetControllerState("c1", index - 1);
        if (index == 1)
        {
            Refresh(before.coinMaxMemory, after.coinMaxMemory, before.coinSpeed, after.coinSpeed, before.coinIcon, after.coinIcon);
        }
        else
        {
            Refresh(before.powerMaxMemory, after.powerMaxMemory, before.powerSpeed, after.powerSpeed, before.powerIcon, after.powerIcon);
        }
    }

    private void Refresh(int maxBefore, int maxAfter, int speedBefore, int speedAfter, string iconBefore, string iconAfter)
    {
        gcom.GetChild("maxBefore").text = "容量：" + maxBefore;
        gcom.GetChild("maxAfter").text = "容量：" + maxAfter;
        gcom.GetChild("speedBefore").text = "产量：" + speedBefore + "/小时";
        gcom.GetChild("speedAfter").text = "产量：" + speedAfter + "/小时";
        gcom.GetChild("iconBefore").icon = "ui://countryres/" + iconBefore;
        gcom.GetChild("icon").icon = "ui://countryres/" + iconAfter;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("country", "BuildingLevelUpPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // closeAct is set only when the component is created. It hands backAction on once: the
            // field is cleared before use, so Open(1, back) closes into Open(2, back), and closing
            // that runs back. Closing page 1 opens page 2 even when back is null.
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
                Action back = backAction;
                backAction = null;
                if (index == 1)
                {
                    Open(2, back);
                }
                else if (back != null)
                {
                    back();
                }
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
    }
}
