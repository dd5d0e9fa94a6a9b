/*
 * Home-base resource buildings: the coin mine and the stamina mine with their stores, output per
 * hour and collect buttons. CountryPanel owns the production (CountryPanel.TakeCoinMine /
 * TakePowerMine) and redraws this panel through refreshCoinMineBuild / refreshPowerMineBuild and
 * playAddCoin / playAddPower while isOnVisible.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BuildingPanel : GPanelBase
{
    /// <summary>
    /// Lazily created singleton; Show(false) disposes the component, and the next Show(true) builds
    /// it again.
    /// </summary>
    private static BuildingPanel _instance;
    private ControlUITVG control;
    private GObject coinMineBuild;
    private GObject powerMineBuild;
    public GObject coinBtn;
    public GObject powerBtn;

    public static BuildingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BuildingPanel();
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

        coinMineBuild = c.GetChild("CoinMineBuild");
        powerMineBuild = c.GetChild("PowerMineBuild");
        // The gain overlays stay hidden until PlayAdd shows them for one transition.
        coinMineBuild.asCom.GetChild("action").visible = false;
        powerMineBuild.asCom.GetChild("action").visible = false;
        coinBtn = c.GetChild("coinBtn");
        powerBtn = c.GetChild("powerBtn");
        coinBtn.onClick.Add(TakeCoin);
        powerBtn.onClick.Add(TakePower);

        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(coinBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(powerBtn));
        // Two columns and one row; startx 1 gives start index 0*2+1 = 1, so focus opens on
        // powerBtn.
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 1, 0);

        // Registering the account bar with UIManager is what lets RefreshAccount redraw its
        // currency figures.
        AccountUI account = new AccountUI();
        account.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
    }

    public void Open()
    {
        // Show runs first because the refresh methods write into coinMineBuild and powerMineBuild,
        // which Init assigns.
        Show(true);
        refreshCoinMineBuild();
        refreshPowerMineBuild();
        UIManager.GetInstance().RefreshAccount();
        if (!GuideCountry.GetInstance().guideOver)
        {
            GuideCountry.GetInstance().Show(true);
        }
    }

    public bool isOnVisible()
    {
        return IsShow();
    }

    /// <summary>
    /// 收取铜钱
    /// </summary>
    public void TakeCoin()
    {
        // TakeCoinMine returns the amount collected; only a positive amount updates the account
        // bar and the mine red point, while zero or less only shows the nothing-to-collect notice.
        int count = CountryPanel.GetInstance().TakeCoinMine();
        if (count > 0)
        {
            UIManager.GetInstance().Notice("获得铜钱X" + count, 0);
            UIManager.GetInstance().RefreshAccount();
            CountryPanel.GetInstance().RefreshMineRedPoint();
        }
        else
        {
            UIManager.GetInstance().Notice("暂无可收取的铜钱", 0);
        }
    }

    /// <summary>
    /// 收取体力
    /// </summary>
    public void TakePower()
    {
        int count = CountryPanel.GetInstance().TakePowerMine();
        if (count > 0)
        {
            UIManager.GetInstance().Notice("获得体力X" + count, 0);
            UIManager.GetInstance().RefreshAccount();
            CountryPanel.GetInstance().RefreshMineRedPoint();
        }
        else
        {
            UIManager.GetInstance().Notice("暂无可收取的体力", 0);
        }
    }

    public void refreshCoinMineBuild()
    {
        CountrySave save = GameManager.savedata.countrysave;
        // The store amount comes from the save and the capacity, speed and icon from the table row
        // for the current level, so one redraw shows both.
        CountryMineInfo info = save.GetMineInfo();
        RefreshBuild(coinMineBuild, save.coinMemory, info.coinMaxMemory, info.coinSpeed, info.coinIcon);
    }

    public void refreshPowerMineBuild()
    {
        CountrySave save = GameManager.savedata.countrysave;
        CountryMineInfo info = save.GetMineInfo();
        RefreshBuild(powerMineBuild, save.powerMemory, info.powerMaxMemory, info.powerSpeed, info.powerIcon);
    }

    private void RefreshBuild(GObject build, float memory, int max, int speed, string icon)
    {
        // The stored amount is truncated for display, so 37.8 of 100 shows as 37/100 in the
        // two-colour UBB text.
        build.text = "[color=#FFFFFF,#FFD500]" + (int)memory + "/" + max + "[/color]";
        // The progress bar takes a percentage: 37.8 of 100 gives 37.8.
        build.asCom.GetChild("des").asProgress.value = memory / (double)max * 100;
        build.asCom.GetChild("speed").text = "产量：" + speed + "/小时";
        build.icon = "ui://countryres/" + icon;
    }

    public void playAddCoin(int getcount)
    {
        PlayAdd(coinMineBuild, "UI_zjm_tqb", getcount);
    }

    public void playAddPower(int getcount)
    {
        PlayAdd(powerMineBuild, "UI_zjm_tlb", getcount);
    }

    private void PlayAdd(GObject build, string img, int getcount)
    {
        // The overlay is shown with the resource image plus the count, and hidden again by the
        // completion callback of transition t0.
        GComponent action = build.asCom.GetChild("action").asCom;
        action.visible = true;
        action.GetChild("text").text = "<img src='ui://Lib/" + img + "' width='30' height='30'/>+" + getcount;
        action.GetTransition("t0").Play(() =>
        {
            action.visible = false;
        });
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("country", "BuildingPanel").asCom;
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
            // Closing disposes the component, so every close tears down the control and the
            // account bar built in Init.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
