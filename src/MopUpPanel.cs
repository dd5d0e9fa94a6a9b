/*
 * Shows the rewards of a mop-up run in up to three item slots, with a close button. Refresh shows
 * the panel, loading the "rewardget" package on first build, and fills or hides the slots.
 * openAct, set when the panel is built, starts a coroutine that passes the reward processes to
 * ShowAllRewardManager and switches c2 to 1. Closing after a free run shows a notice with the
 * remaining free count, and hiding unloads the package and disposes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class MopUpPanel : GPanelBase
{
    MonoComponent mono;

    List<RewardItem> rewarditemlist = new List<RewardItem>();

    List<Reward> rewardlist;
    List<RewardProcess> prolist;


    int showcount = 0;

    GObject closebtn;
    ControlUITVG control;

    bool IsFree;

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        closebtn = c.GetChild("CloseBtn");

        // The close button is both the click target for Close and the back button.
        closebtn.onClick.Add(Close);

        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        // Item buttons at indexes 0 to 2 followed by the back button three times; Refresh changes
        // AppointUpBtn on btns[3] and canchoose on the item buttons.
        btns = new List<TVBtnG>();
        GList itemList = gcom.GetChild("itemlist").asList;
        itemList.foldInvisibleItems = true;
        rewarditemlist.Clear();
        for (int i = 0; i < 3; i++)
        {
            RewardItem CU = new RewardItem();
            CU.Init(itemList.GetChildAt(i).asCom);
            rewarditemlist.Add(CU);
            btns.Add(UIManager.GetInstance().AddTvBtnG(CU.gcom));
        }
        btns.Add(control.backBtn);
        btns.Add(control.backBtn);
        btns.Add(control.backBtn);
        control.refreshButtonsTable(btns, btns.Count, 3, 0, 1, 1);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    /// <summary>
    /// The notice appears only for runs that Refresh marked as free, and it reads freemopupcount
    /// from the save at close time.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (IsFree)
        {
            NoticePanel.GetInstance().Refresh("您使用了一次免费扫荡次数\n剩余免费扫荡次数：" + GameManager.savedata.account.freemopupcount);
        }
    }

    List<TVBtnG> btns;

    public void Refresh(List<Reward> _rewardlist, List<RewardProcess> _prolist, int num, bool isuserfree = false,bool isArena = false)
    {
        Show(true);
        IsFree = isuserfree;
        rewardlist = _rewardlist;
        prolist = _prolist;
        // showcount decides which slots are used; for example, two rewards fill slots 0 and 1 and
        // hide slot 2.
        showcount = rewardlist.Count;

        // With one reward btns[3] gets 1; any other count gets -1.
        if (showcount == 1)
        {
            btns[3].AppointUpBtn = 1;
        }
        else
        {
            btns[3].AppointUpBtn = -1;
        }

        // Slots past showcount are hidden and removed from navigation with canchoose false;
        // foldInvisibleItems collapses them in the list.
        for (int i = 0; i < rewarditemlist.Count; i++)
        {
            if (i < showcount)
            {
                rewarditemlist[i].gcom.visible = true;
                rewarditemlist[i].Refresh(rewardlist[i], 2);
                rewarditemlist[i].transform.GetComponent<TVBtnG>().canchoose = true;
            }
            else
            {
                rewarditemlist[i].gcom.visible = false;
                rewarditemlist[i].transform.GetComponent<TVBtnG>().canchoose = false;
            }
        }
    }

    /// <summary>
    /// When prolist is null the reward display is skipped, but c2 is still set.
    /// </summary>
    private IEnumerator ShowItem()
    {
        if (prolist != null)
        {
            ShowAllRewardManager.GetInstance().BeginShow(prolist);
        }
        SetControllerState("c2", 1);
        yield return null;
    }

    static MopUpPanel _instance;

    public static MopUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MopUpPanel();
        }
        return _instance;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("rewardget") == null)
            {
                UIPackage.AddPackage("ui/rewardget");
            }
            GComponent r = UIPackage.CreateObject("rewardget", "MopUpPanel").asCom;
            GRoot.inst.AddChild(r);
            Init(r);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // Assigned only when the panel is built, so it starts the coroutine on that build's
            // mono.
            openAct = () =>
            {

                mono.StartCoroutine(ShowItem());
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
            if (UIPackage.GetByName("rewardget") != null)
            {
                UIPackage.RemovePackage("ui/rewardget");
            }
            Dispose();
        }
    }
}
