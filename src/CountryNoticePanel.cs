/*
 * Shows the player how much coin and power were robbed from their country across the fight records
 * queued in waitShow. It then animates the storage bars down from their pre-robbery amounts to the
 * saved ones. Open does nothing unless records are queued; otherwise it calls Show, which builds
 * the panel through Init on first use, and then RefreshUi sums the losses into declineCoin and
 * declinePower. Show(true) locks input and plays the opening transition, whose completion starts
 * the DeclineAni coroutine; the coroutine reads the sums RefreshUi stored and finally unlocks
 * input. Hiding the panel empties the queue.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;

public class CountryNoticePanel : GPanelBase
{
    private GComponent scaler;
    private GComponent coinFly;
    private GComponent powerFly;
    private GProgressBar coinSlider;
    private GProgressBar powerSlider;
    private GObject coinCounttext;
    private GObject powerCounttext;
    private GObject coinLv;
    private GObject powerLv;
    private GObject coinIcon;
    private GObject powerIcon;
    /// <summary>
    /// Fight records queued by other code. Each record's robbedCoin and robbedPower count toward
    /// the totals, and the list is cleared when the panel hides.
    /// </summary>
    public List<CountryFightRecordSave> waitShow = new List<CountryFightRecordSave>();
    /// <summary>
    /// Hosts the DeclineAni coroutine, which is started from the opening transition's callback.
    /// </summary>
    private MonoComponent mono;
    /// <summary>
    /// Robbed totals written by RefreshUi and read by DeclineAni, so RefreshUi must run before the
    /// animation uses them.
    /// </summary>
    private float declineCoin;
    private float declinePower;
    /// <summary>
    /// Kept as a field so Show and DeclineAni can block and unblock touch input around the
    /// animation.
    /// </summary>
    private ControlUITVG control;

    private static CountryNoticePanel _instance;
    public CountryNoticePanel()
    {

    }
    public static CountryNoticePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryNoticePanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtn = c.GetChild("CloseBtn");
        TVBtnG b = UIManager.GetInstance().AddTvBtnG(backBtn);
        backBtn.onClick.Add(Close);
        control.backBtn = b;
        scaler = c.GetChild("scaler").asCom;
        coinCounttext = scaler.GetChild("coinCount");
        powerCounttext = scaler.GetChild("powerCount");
        coinIcon = scaler.GetChild("coinIcon");
        powerIcon = scaler.GetChild("powerIcon");
        coinLv = scaler.GetChild("coinLv");
        powerLv = scaler.GetChild("powerLv");
        coinFly = scaler.GetChild("coinFly").asCom;
        powerFly = scaler.GetChild("powerFly").asCom;
        coinSlider = scaler.GetChild("coinbar").asProgress;
        powerSlider = scaler.GetChild("powerbar").asProgress;
        GObject btn1 = c.asCom.GetChild("desBtn");

        btn1.onClick.Add(CheckDes);

        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(btn1));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 0, 0);
        mono = transform.gameObject.AddComponent<MonoComponent>();
    }

    private void CheckDes()
    {
        // Closes this panel first, then switches the country panel to choice 2 and opens the
        // history panel for details.
        Close();
        CountryPanel.GetInstance().control.ChangeChooseBtn(2);
        CountryHistoryPanel.GetInstance().Open(false);

    }

    public void Open()
    {
        // With nothing queued the panel stays hidden and no totals are computed.
        if (waitShow.Count > 0)
        {
            Show(true);
            RefreshUi();
        }
   }

    private void RefreshUi()
    {
        declineCoin = 0;
        declinePower = 0;
        for (int i = 0; i < waitShow.Count; i++)
        {
            declineCoin = declineCoin + waitShow[i].robbedCoin;
            declinePower = declinePower + waitShow[i].robbedPower;
        }

        coinCounttext.text = "X"+declineCoin;
        powerCounttext.text = "X"+declinePower;

        CountrySave save = GameManager.savedata.countrysave;
        CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(save.lv);

        coinLv.text = "[color=#FFFFFF,#FFD500]铜钱库[/color]";
        powerLv.text = "[color=#FFFFFF,#FFD500]包子铺[/color]";

        coinIcon.icon = "ui://countryres/" + info.coinIcon;
        powerIcon.icon = "ui://countryres/" + info.powerIcon;
        coinFly.GetChild("text").text = GameManager.GetInstance().GetPictrue(RewardType.Coin) +"-"+ declineCoin;
        powerFly.GetChild("text").text = GameManager.GetInstance().GetPictrue(RewardType.Power) +"-"+ declinePower;

        // The saved amounts already have the losses taken off, so adding them back gives the
        // starting value. For example, 300 saved coin with 200 robbed starts the bar at 500.
        float startCoin = save.coinMemory + declineCoin;
        float startPower = save.powerMemory + declinePower;

        coinSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)startCoin + "/" + info.coinMaxMemory + "[/color]";
        powerSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)startPower + "/" + info.powerMaxMemory + "[/color]";

        coinSlider.value = (startCoin / info.coinMaxMemory * 100);
        powerSlider.value = (startPower / info.powerMaxMemory * 100);
    }

    private IEnumerator DeclineAni()
    {
        // The first step is a wait, so the coroutine reads the totals only after Open has already
        // run RefreshUi.
        yield return new WaitForSeconds(0.3f);
        coinFly.visible = true;
        powerFly.visible = true;
        yield return new WaitForSeconds(0.5f);
        CountrySave save = GameManager.savedata.countrysave;
        CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(save.lv);
        float startCoin = save.coinMemory + declineCoin;
        float startPower = save.powerMemory + declinePower;
        // The drop is split into 40 steps, each lasting two fixed updates. For example, 200 coin
        // robbed from a 1000 maximum lowers the coin bar by 0.5 and the shown count by 5 per step.
        int changeTimes = 40;
        float coinDeltaValue = declineCoin / info.coinMaxMemory * 100 / changeTimes;
        float powerDeltaValue = declinePower / info.powerMaxMemory * 100 / changeTimes;
        float coinDelta = declineCoin / changeTimes;
        float powerDelta = declinePower / changeTimes;
        
        for (int i = 0; i < changeTimes; i++)
        {
            coinSlider.value = coinSlider.value - coinDeltaValue;
            powerSlider.value = powerSlider.value - powerDeltaValue;
            startCoin = startCoin - coinDelta;
            startPower = startPower - powerDelta;
            coinSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)startCoin + "/" + info.coinMaxMemory + "[/color]";
            powerSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)startPower + "/" + info.powerMaxMemory + "[/color]";
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
        }
        // Sets the exact saved values after the loop, so accumulated float steps cannot leave the
        // bar or text slightly off.
        coinSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)save.coinMemory + "/" + info.coinMaxMemory + "[/color]";
        powerSlider.GetChild("text").text = "[color=#FFFFFF,#FFD500]" + (int)save.powerMemory + "/" + info.powerMaxMemory + "[/color]";
        coinSlider.value = (save.coinMemory / info.coinMaxMemory * 100);
        powerSlider.value = (save.powerMemory / info.powerMaxMemory * 100);
        yield return new WaitForSeconds(0.3f);
        // Unlocks the input blocked in Show and switches both c1 controllers to state 1 once the
        // animation has ended.
        control.StopReceivingTouch = false;
        SetControllerState("c1", 1);
        scaler.GetController("c1").selectedIndex = 1;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        { //做场景的时候不需要先打开面板
            GComponent ui = UIPackage.CreateObject("country", "CountryNoticePanel").asCom;
            GRoot.inst.AddChild(ui);
            Init(ui);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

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
            // Touch stays blocked until DeclineAni finishes, so the panel cannot be left
            // mid-animation.
            control.StopReceivingTouch = true;
            gcom.GetTransition("openAct").Play(() => {
                mono.StartCoroutine(DeclineAni());
            });
            coinFly.GetTransition("t0").Play();
            powerFly.GetTransition("t0").Play();
        }
        else
        {
            // Hiding empties the queue, so the same records are not shown again on the next Open.
            waitShow.Clear();
        }
    }
}
