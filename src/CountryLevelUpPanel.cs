/*
 * Shows a level-up popup for the player's country that compares the previous level with the
 * current one. GetInstance lazily creates one shared panel. Open stores an optional callback and
 * calls Show, which builds and wires the UI through Init on first use; RefreshUi then fills the
 * labels and icons from saved and local data. Closing disposes the panel and, when a callback was
 * given, chains into BuildingLevelUpPanel.
 */
using System;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;

public class CountryLevelUpPanel : GPanelBase
{
    /// <summary>
    /// Callback passed on to BuildingLevelUpPanel when this panel closes; null means no follow-up
    /// panel opens.
    /// </summary>
    private Action backAction;
    private GObject sureBtn;
    private GObject lvBefore;
    private GObject lvAfter;
    private GObject houseText;
    private GComponent iconBefore;
    private GComponent icon;

    private GComponent scaler;

    private static CountryLevelUpPanel _instance;

    public CountryLevelUpPanel()
    {

    }
    public static CountryLevelUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryLevelUpPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        scaler = c.GetChild("scaler").asCom;
        sureBtn = scaler.GetChild("SureBtn");
        lvBefore = scaler.GetChild("lvBefore");
        lvAfter = scaler.GetChild("lvAfter");
        houseText = scaler.GetChild("houseName");

        iconBefore = scaler.GetChild("iconBefore").asCom;
        icon = scaler.GetChild("icon").asCom;

        sureBtn.onClick.Add(Close);
        List<TVBtnG> btnGs = new List<TVBtnG>();
        btnGs.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        // The confirm button is the only entry in the TV navigation table, so both size arguments
        // are 1.
        control.refreshButtonsTable(btnGs, btnGs.Count, btnGs.Count, 0, 0, 0);
    }
    public void Open( Action backact = null)
    {
        backAction = backact;
        Show(true);
        // Must run after Show, because Show calls Init on first use and Init sets the child
        // references read here.
        RefreshUi();
    }

    public void RefreshUi()
    {
        int curLvl = GameManager.savedata.countrysave.lv;
        // The previous level is simply the current one minus one, so at level 1 the panel shows 0
        // and looks up mine info for level 0.
        int lastLvl = curLvl - 1;
        lvBefore.text = "[color=#FFFFFF,#FFD500]等级 " + (lastLvl) + "[/color]";
        lvAfter.text = "[color=#FFFFFF,#FFD500]等级 " + (curLvl) + "[/color]";
        int beforeBg = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv - 1).countryIcon;
        int afterBg = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv).countryIcon;
        // Icon ids are 1-based while controller pages are 0-based, so a countryIcon of 3 selects
        // page 2.
        iconBefore.GetController("c1").selectedIndex = beforeBg - 1;
        icon.GetController("c1").selectedIndex = afterBg - 1;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        { //做场景的时候不需要先打开面板
            UIPackage.AddPackage("ui/country");

            GComponent ui = UIPackage.CreateObject("country", "CountryLevelUpPanel").asCom;
            GRoot.inst.AddChild(ui);
            Init(ui);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // The closure reads backAction at close time, so it uses the callback from the latest
            // Open. Clearing it afterwards stops a later close without a new callback from opening
            // the building panel again.
            closeAct = () => {
                Dispose();
                if (backAction != null)
                {
                    BuildingLevelUpPanel.GetInstance().Open(1, backAction);
                    backAction = null;
                }
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
        }
    }


}
