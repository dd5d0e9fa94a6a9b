/*
 * Shows the country reward notes: a scrollable description listing three groups of up to three
 * rewards each. GetInstance keeps one shared panel. Show builds the panel from the country package
 * on first use, and Init fills the nine reward slots from the three lists in countryBoxRewardList.
 * The TV controller's up and down actions move the description between its top and a scrolled-down
 * position, and controller c1 tracks which of the two is shown.
 */
using System;
using UnityEngine;
using DG.Tweening;
using FairyGUI;

public class CountryNotePanel : GPanelBase
{
    private static CountryNotePanel _instance;


    /// <summary>
    /// Scrollable description component that holds the nine reward slots and is paged by Up and
    /// Down.
    /// </summary>
    private GComponent des;
    public CountryNotePanel()
    {

    }
    public static CountryNotePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryNotePanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtn = c.GetChild("CloseBtn");
        TVBtnG b = UIManager.GetInstance().AddTvBtnG(backBtn);
        backBtn.onClick.Add(Close);
        control.backBtn = b;
        des = c.GetChild("scaler").asCom.GetChild("des").asCom;
        control.upAction = Up;
        control.downAction = Down;
        // Slots reward1 to reward3 take list 0, reward4 to reward6 take list 1, and reward7 to
        // reward9 take list 2. A list with fewer than three entries hides its unused slots, so a
        // two-entry list hides its third slot.
        for (int i = 0; i < 3; i++)
        {
            RewardItem item = new RewardItem();
            GComponent gc = des.GetChild("reward" + (i + 1)).asCom;
            item.Init(gc);
            // Rewards are read here, when the panel is built, and not each time it is shown.
            if (i < GameManager.localdata.countryBoxRewardList[0].Count)
            {
                item.Refresh(GameManager.localdata.countryBoxRewardList[0][i],2);
            }
            else
            {
                item.gcom.visible = false;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            RewardItem item = new RewardItem();
            GComponent gc = des.GetChild("reward" + (i +4)).asCom;
            item.Init(gc);
            if (i < GameManager.localdata.countryBoxRewardList[1].Count)
            {
                item.Refresh(GameManager.localdata.countryBoxRewardList[1][i],2);
            }
            else
            {
                item.gcom.visible = false;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            RewardItem item = new RewardItem();
            GComponent gc = des.GetChild("reward" + (i + 7)).asCom;
            item.Init(gc);
            if (i < GameManager.localdata.countryBoxRewardList[2].Count)
            {
                item.Refresh(GameManager.localdata.countryBoxRewardList[2][i],2);
            }
            else
            {
                item.gcom.visible = false;
            }
        }
    }

    private void Up()
    {
        // Acts only when c1 is 1, so pressing up while already at the top does nothing. After
        // scrolling back, c1 returns to 0.
        if (GetControllerIndex("c1") == 1)
        {
            des.scrollPane.ScrollTop(true);//滑到起始位置
            SetControllerState("c1", 0);
        }
    }
    private void Down()
    {
        // Mirror of Up: only state 0 scrolls down and moves c1 to 1, so repeated down presses do
        // not scroll further.
        if (GetControllerIndex("c1") == 0)
        {
            des.scrollPane.ScrollDown(16, true);//下翻
            SetControllerState("c1", 1);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        { //做场景的时候不需要先打开面板
            GComponent ui = UIPackage.CreateObject("country", "CountryNotePanel").asCom;
            GRoot.inst.AddChild(ui);
            Init(ui);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // Unregisters the panel from UIControlG before disposing it, since the hide branch of
            // Show below does no unregistering.
            closeAct = () =>
            {

                UIControlG.GetInstance().closeUI(transform.gameObject);

                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
        }
    }
}
