/*
 * Singleton modal message box with one or two buttons, drawn above other panels with sorting order
 * 499. Refresh sets the text and callbacks and chooses layouts through controllers c1 (button
 * count) and c2 (money or reward variants), then shows the box. Yes and No each clear the other
 * side's callback before hiding. The closeAct built in Show then runs YesAction if it is still
 * set, otherwise NoAction. RefreshReward shows a reward icon and must be called after Refresh,
 * because Refresh resets that controller.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;


public class NoticePanel : GPanelBase
{
    GObject contentobj;
    System.Action YesAction;
    System.Action NoAction;

    private RewardItem reward;

    private static NoticePanel _instance;

    public static NoticePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NoticePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG ctg = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        ctg.IngoreResponseSwitch = true;
        GObject nobtn = c.GetChild("notice").asCom.GetChild("NoBtn");
        nobtn.onClick.Add(No);
        GObject yesbtn = c.GetChild("notice").asCom.GetChild("YesBtn");
        yesbtn.onClick.Add(Yes);

        TVBtnG nobuttvbtn = UIManager.GetInstance().AddTvBtnG(nobtn);
        ctg.backBtn = nobuttvbtn;
        List<TVBtnG> tvbtnglist = new List<TVBtnG>();
        tvbtnglist.Add(UIManager.GetInstance().AddTvBtnG(yesbtn));
        tvbtnglist.Add(nobuttvbtn);
        ctg.refreshButtonsTable(tvbtnglist, tvbtnglist.Count, 2, 1, 0, 0);
        contentobj = c.GetChild("notice").asCom.GetChild("content");

        reward = new RewardItem();
        reward.Init(gcom.GetChild("notice").asCom.GetChild("icon").asCom);
    }

    public void RefreshReward(Reward reward)
    {
        gcom.GetChild("notice").asCom.GetController("c2").selectedIndex = 1;
        this.reward.Refresh(reward, 2);
    }

    /// <summary>
    /// confirmaction is stored as NoAction and runs when the No button closes the box. With the
    /// defaults (showno false) only one button is shown, and the sound played is
    /// "ui/ui_alarm_mail".
    /// </summary>
    public void Refresh(string content,bool showno = false,System.Action yesact = null,bool defaultno = false,bool isMoney = false, System.Action confirmaction = null)
    {
        // For payments, the platform setting can force focus onto the No button.
        if(PlatformConfig.isPayDefaultNo() && isMoney){
            defaultno = true;
        }
        Show(true);
        // Resets the notice's c2 to 0 so a reward icon from an earlier RefreshReward does not stay
        // visible.
        gcom.GetChild("notice").asCom.GetController("c2").selectedIndex = 0;
        YesAction = yesact;
        NoAction = confirmaction;
        contentobj.text = content;
        // For money prompts c2 depends on two flags. With an order check and a warning it is 3;
        // with only the check it is 1; with only the warning it is 2; with neither it is 0.
        if (isMoney)
        {
            if (GSDKpay.IsCheckOrder)
            {
                if(PlatformConfig.isPayWarning()){
                    SetControllerState("c2",3);
                }else{
                    SetControllerState("c2",1);
                }
            }else{
                if(PlatformConfig.isPayWarning()){
                    SetControllerState("c2",2);
                }else{
                    SetControllerState("c2",0);
                }
            }
            
        }
        else
        {
            SetControllerState("c2",0);
        }

        if (showno)
        {
            SetControllerState("c1",0);
            AudioManager.GetInstance().PlaySound("ui/ui_alarm_quest");
            // With defaultno, focus moves to button index 2 and element n11 is hidden; otherwise
            // n11 stays visible.
            if(defaultno){
                transform.GetComponent<ControlUITVG>().ChangeChooseBtn(2);
                gcom.GetChild("n11").visible = false;
            }else{
                gcom.GetChild("n11").visible = true;
            }
        }
        else
        {
            AudioManager.GetInstance().PlaySound("ui/ui_alarm_mail");
            gcom.GetChild("n11").visible = true;
            SetControllerState("c1",1);
        }
    }


    /// <summary>
    /// Clearing NoAction leaves only YesAction for closeAct to run.
    /// </summary>
    private void Yes()
    {
        NoAction = null;
        Show(false);
    }

    /// <summary>
    /// Clearing YesAction lets closeAct fall through to NoAction.
    /// </summary>
    private void No()
    {
        YesAction = null;
        Show(false);
    }
    /// <summary>
    /// ui界面的显示与隐藏
    /// </summary>
    /// <param name="b">是否显示</param>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gc = UIPackage.CreateObject("Lib", "NoticePanel").asCom;
            GRoot.inst.AddChild(gc);
			gc.sortingOrder = 499;
            Init(gc);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();

			// The callbacks are read when the box closes, so the values in place at that moment
			// decide what runs. YesAction is not cleared after it runs, but the next Refresh
			// overwrites it.
			closeAct = () =>{
                UIControlG.GetInstance().closeUI(transform.gameObject);
				if(YesAction != null){
					YesAction();
				}else if(NoAction != null){
					NoAction();
					NoAction = null;
				}
				// A guide step waiting on this notice resumes here, but only while the network is
				// not reported as disconnected.
				if(Guide03.GetInstance().waitNotice && !NetManager.IsDisconnected(false)){
					Guide03.GetInstance().waitNotice = false;
					GameManager.GetInstance().CheckGuide();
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
