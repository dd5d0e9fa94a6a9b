/*
 * Lists the player's mails and keeps that list in step with server notices. Open requests the
 * first 50 mails, hooks ClientCommand callbacks and shows the panel. GetMailOver then sorts the
 * reply and builds one MailItem per mail. Later notices find items by mail Id and re-render them,
 * or insert a new one at the top; each change recomputes whether "take all" is enabled. TakeAll
 * merges every claimable mail's rewards into one grant and one ReceiveAllMail request. Hiding
 * recomputes the main menu's red dot, disposes the items and unloads the package.
 */
using FairyGUI;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CyvaTec.Games.Entity;
using Debug = UnityEngine.Debug;

public class MailPanel : GPanelBase
{
    private static MailPanel _instance;
    public static MailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MailPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Always 0 here; it is used only as the request offset.
    /// </summary>
    int currentIndex = 0;
    /// <summary>
    /// Kept in the same order as the list children, with new mails inserted at index 0 of both.
    /// </summary>
    private List<MailItem> itemlist = new List<MailItem>();

    ControlUITVG control;
    GList list;
    TVBtnG takeallbtn;
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject close = c.GetChild("CloseBtn");
        close.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(close);
        gcom.GetChild("takeall").onClick.Add(TakeAll);
        takeallbtn = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("takeall"));
        list = gcom.GetChild("n22").asList;

        MonoComponent mono = transform.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
    }
    public override void Dispose()
    {
        base.Dispose();
        // Clearing the callbacks stops server notices from reaching a disposed panel.
        ClientCommand.MailsResultAct = null;
        ClientCommand.MailCreatedAct = null;
        ClientCommand.MailReceivedAct = null;
        ClientCommand.MailUpdatedAct = null;
        ClientCommand.MailListReceivedAct = null;
    }
    void Update()
    {
    }

    /// <summary>
    /// Called when a MailItem gets remote focus, so the focused row scrolls into view.
    /// </summary>
    public void OnChoose(MailItem item)
    {
        list.ScrollToView(list.GetChildIndex(item.gcom), true, true);
    }

    /// <summary>
    /// Take marks each claimed mail Received locally and returns nothing for mails already claimed.
    /// Rewards with equal type and id are summed into one entry: mail A giving type 1 ×5 and mail B
    /// giving type 1 ×3 yield one entry of 8.
    /// </summary>
    public void TakeAll()
    {
        List<Reward> rewardlist = new List<Reward>();
        Queue<long> idqueue = new Queue<long>();
        for (int i = 0; i < itemlist.Count; i++)
        {
            List<Reward> temp = itemlist[i].Take();
            if (temp.Count > 0)
            {
                while (temp.Count > 0)
                {
                    // Always compares against temp[0], because each pass removes the head until
                    // the list is empty.
                    Reward r = rewardlist.Find(p => { return p.type == temp[0].type && p.id == temp[0].id; });
                    if (r != null)
                    {
                        r.count += temp[0].count;
                    }
                    else
                    {
                        rewardlist.Add(temp[0]);
                    }
                    temp.RemoveAt(0);
                }
                idqueue.Enqueue(itemlist[i]._data.Id);
            }
        }
        // No request is sent when nothing was claimable; the button state is still refreshed.
        if (rewardlist.Count > 0)
        {
            List<RewardProcess> rp = GameManager.GetInstance().ToGetReward(rewardlist, true);
            ShowAllRewardManager.GetInstance().BeginShow(rp, false);
            NetManager.Session.ReceiveAllMail();
        }
        RefreshTakeAll();
    }

    /// <summary>
    /// The take-all icon is un-grayed when at least one mail has rewards and a status at or below
    /// Read.
    /// </summary>
    private void RefreshTakeAll()
    {
        MailItem mi = itemlist.Find(p =>
        {
            JsonData data = JsonMapper.ToObject(p._data.AwardString);
            if (data != null && data.Count > 0 && p._data.Status <= MailStatus.Read)
            {
                return true;
            }
            return false;
        });
        if (mi != null)
        {
            gcom.GetChild("takeall").asCom.GetChild("icon").grayed = false;
        }
        else
        {
            gcom.GetChild("takeall").asCom.GetChild("icon").grayed = true;
        }
    }

    /// <summary>
    /// Statuses are updated only for mails already listed; unknown Ids are ignored, and the
    /// take-all state is not recomputed here.
    /// </summary>
    void MailListReceived(AbstractMailDataListResponse req)
    {
        for (int i = 0; i < req.Items.Count; i++)
        {
            MailItem mi = itemlist.Find(p =>
            {
                if (p._data.Id == req.Items[i].Id)
                {
                    return true;
                }
                return false;
            });
            if (mi != null)
            {
                mi.Refresh(req.Items[i].Status);
            }
        }
    }

    void GetMailOver(GetMailsResponse response)
    {
        Debug.Log(string.Format("邮件{0}封,总数:{1}", response.Items.Count, response.Total));
        // Sorted by status ascending. Within Read, mails with rewards come first. Within any other
        // equal status, the newest comes first: timestamps 100 and 200 order as 200, 100.
        response.Items.Sort((A, B) =>
        {
            if (A.Status > B.Status)
            {
                return 1;
            }
            else if (A.Status == B.Status)
            {
                if (A.Status == MailStatus.Read)
                {
                    JsonData aData = JsonMapper.ToObject(A.AwardString);
                    JsonData bData = JsonMapper.ToObject(B.AwardString);

                    bool aD = aData != null && aData.Count > 0;
                    bool bD = bData != null && bData.Count > 0;

                    if (!aD && bD)
                    {
                        return 1;
                    }
                    else if (aD && !bD)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return B.CreationTimestamp.CompareTo(A.CreationTimestamp);
                }
            }
            else
            {
                return -1;
            }
        });
        // The take-all button is always first in the navigation table, followed by one button per
        // mail in display order.
        List<TVBtnG> tables = new List<TVBtnG>();
        tables.Add(takeallbtn);
        for (int i = 0; i < response.Items.Count; i++)
        {
            MailItem mi = new MailItem();
            GComponent com = UIPackage.CreateObjectFromURL(list.defaultItem).asCom;
            mi.Init(com);
            mi.Refresh(response.Items[i]);
            tables.Add(mi.AddTvBtnG());
            list.AddChild(com);
            itemlist.Add(mi);
        }
        // With only the take-all button in the table, the last argument drops to 0; it is 1 once
        // any mail is listed.
        control.refreshButtonsTable(tables, tables.Count, 1, tables.Count, 0, tables.Count > 1 ? 1 : 0);
        // The count shown is the number of mails in this reply, not response.Total.
        gcom.GetChild("n8").text = string.Format("邮件数:{0}", response.Items.Count);
        RefreshTakeAll();

    }

    /// <summary>
    /// The new mail goes to the top, the navigation table is rebuilt from scratch, and the count
    /// label uses the full item list.
    /// </summary>
    void MailCreated(MailData data)
    {
        List<TVBtnG> tables = new List<TVBtnG>();
        tables.Add(takeallbtn);
        MailItem mi = new MailItem();
        GComponent com = UIPackage.CreateObjectFromURL(list.defaultItem).asCom;
        mi.Init(com);
        mi.Refresh(data);
        list.AddChildAt(com, 0);
        itemlist.Insert(0, mi);
        for (int i = 0; i < itemlist.Count; i++)
        {
            tables.Add(itemlist[i].AddTvBtnG());
        }
        control.refreshButtonsTable(tables, tables.Count, 1, tables.Count, 0, tables.Count > 1 ? 1 : 0);
        gcom.GetChild("n8").text = string.Format("邮件数:{0}", itemlist.Count);
        RefreshTakeAll();
    }

    /// <summary>
    /// Besides updating the row, this re-renders the detail panel when it currently shows the same
    /// mail and is still built.
    /// </summary>
    void MailRecieved(MailData data)
    {
        MailItem mi = itemlist.Find(p =>
        {
            if (p._data.Id == data.Id)
            {
                return true;
            }
            return false;
        });
        if (mi != null)
        {
            Debug.Log("找到了匹配的邮件即将更新");
            mi.Refresh(data);
            if (MailDetailPanel.GetInstance()._data != null)
            {
                if (MailDetailPanel.GetInstance()._data.Id.Equals(data.Id))
                {
                    // A non-null transform means the detail panel has not been disposed since it
                    // last showed.
                    if (MailDetailPanel.GetInstance().transform != null)
                    {
                        MailDetailPanel.GetInstance().RefreshDetail(data);
                    }
                }
            }
            RefreshTakeAll();
        }
        else
        {
            Debug.Log("没有找到匹配的邮件" + data.Id);
        }
    }

    /// <summary>
    /// Same as MailRecieved, but it never touches the detail panel.
    /// </summary>
    void MailUpdated(MailData data)
    {
        MailItem mi = itemlist.Find(p =>
        {
            if (p._data.Id == data.Id)
            {
                return true;
            }
            return false;
        });
        if (mi != null)
        {
            Debug.Log("找到了匹配的邮件即将更新");
            mi.Refresh(data);
            RefreshTakeAll();
        }
        else
        {
            Debug.Log("没有找到匹配的邮件" + data.Id);
        }
    }

    /// <summary>
    /// The request is sent before the callbacks are set and the panel is shown; the reply is
    /// handled by GetMailOver.
    /// </summary>
    public void Open()
    {
        currentIndex = 0;
        itemlist.Clear();
        GetMailsRequest req = new GetMailsRequest();
        req.Index = currentIndex;
        // Only the first 50 mails are requested.
        req.Count = 50;
        NetManager.Session.GetMails(req);
        ClientCommand.MailsResultAct = GetMailOver;
        ClientCommand.MailCreatedAct = MailCreated;
        ClientCommand.MailReceivedAct = MailRecieved;
        ClientCommand.MailUpdatedAct = MailUpdated;
        ClientCommand.MailListReceivedAct = MailListReceived;
        Show(true);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // The package is added only when the UI is built, and removed again on hide.
            UIPackage.AddPackage("ui/mail");
            GComponent _ui = UIPackage.CreateObject("mail", "MailPanel").asCom;
            GRoot.inst.AddChild(_ui);
            Init(_ui);
            gcom.fairyBatching = true;
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // The red dot stays on if any listed mail is still unread (status None) at close.
            MainMenu.GetInstance().mailRedPoint = false;
            foreach(MailItem m in itemlist)
            {
                if(m._data.Status == MailStatus.None)
                {
                    MainMenu.GetInstance().mailRedPoint = true;
                }
                m.Dispose();
            }
            itemlist.Clear();
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            UIPackage.RemovePackage("ui/mail");
            Dispose();
        }
    }
}
