/*
 * Shows the rewards for the country's current level and runs an optional callback when it is
 * dismissed. Open stores the callback, shows the panel (built from the "countryres" package on
 * first use), writes the level text and fills the reward slots from that level's CountryMineInfo.
 * OnSure closes the panel and fires the callback once.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CountryUpRewardPanel : GPanelBase
{
    public List<RewardItem> rewardList = new List<RewardItem>();

    TVBtnG closeBtn;
    System.Action backAction;


    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = transform.gameObject.AddComponent<ControlUITVG>();


        GList rewardListGCom = gcom.GetChild("scaler").asCom.GetChild("rewardList").asList;
        rewardListGCom.foldInvisibleItems = true;
        rewardList.Clear();
        List<TVBtnG> btnList = new List<TVBtnG>();
        // One RewardItem and one navigation button per child already in the list, in child order,
        // so the number of slots comes from the package layout.
        for (int i = 0; i < rewardListGCom.GetChildren().Length; i++)
        {
            RewardItem R = new RewardItem();
            R.Init(rewardListGCom.GetChildAt(i).asCom);
            rewardList.Add(R);
            btnList.Add(UIManager.GetInstance().AddTvBtnG(rewardListGCom.GetChildAt(i)));
        }

        GObject closebtn = gcom.GetChild("CloseBtn");
        closebtn.onClick.Add(OnSure);
        closeBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        // The close button follows the item buttons four times in the navigation list.
        for (int i = 0; i < 4; i++)
        {
            btnList.Add(closeBtn);
        }
        closeBtn.AppointUpBtn = 2;

        control.refreshButtonsTable(btnList, btnList.Count, 4, 0, 2, 1);

    }

    void OnSure()
    {
        // Close runs before the callback, and the callback is cleared after it runs so a repeated
        // click cannot fire it again for the same Open.
        Close();
        if (backAction != null)
        {
            backAction();
            backAction = null;
        }
    }



    public void Open(System.Action backact = null)
    {
        backAction = backact;
        Show(true);
        gcom.GetChild("scaler").asCom.GetChild("des").text = "主公府已成功升级至" + GameManager.savedata.countrysave.lv + "级";

        CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(GameManager.savedata.countrysave.lv);
        for (int i = 0; i < rewardList.Count; i++)
        {
            // Slots past the level's reward count are hidden, and foldInvisibleItems set in Init
            // lays the list out without them; for example, three rewards with five slots hides
            // slots 3 and 4.
            if (i >= info.rewardList.Count)
            {
                rewardList[i].gcom.visible = false;
            }
            else
            {
                rewardList[i].Refresh(info.rewardList[i], 2);
            }
        }
        closeBtn.AppointUpBtn = info.rewardList.Count;
    }


    static CountryUpRewardPanel _instance;
    public static CountryUpRewardPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryUpRewardPanel();
        }
        return _instance;
    }


    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent r = UIPackage.CreateObject("countryres", "CountryUpRewardPanel").asCom;
            GRoot.inst.AddChild(r);
            Init(r);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Dispose is registered as the close action when the panel is built.
            closeAct = Dispose;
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
