/*
 * Shows one mail's title, body and attached rewards, and claims them. MailItem clicks reach it
 * through Refresh, which shows the panel and then fills it. Filling marks an unread mail as read
 * on the server and rebuilds reward widgets from the mail's JSON award string. Claiming grants the
 * rewards locally, shows them and sends ReceiveMail; the server's reply comes back through
 * MailPanel, which calls RefreshDetail again. Hiding disposes everything, so the next Show
 * rebuilds the UI from the "mail" package that MailPanel loads.
 */
using FairyGUI;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using CyvaTec.Games.Entity;
using Debug = UnityEngine.Debug;

public class MailDetailPanel : GPanelBase
{
    GList rewardlist;
    /// <summary>
    /// The mail currently displayed; MailPanel compares its Id against incoming notices.
    /// </summary>
    public MailData _data;
    /// <summary>
    /// One RewardItem per displayed reward; it is cleared in Dispose and when the detail is refilled.
    /// </summary>
    private List<RewardItem> itemlist = new List<RewardItem>();
    private HashSet<long> claimedIds = new HashSet<long>();
    private static MailDetailPanel _instance;
    public static MailDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MailDetailPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG con =  c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject close = c.GetChild("CloseBtn");
        close.onClick.Add(Close);
        con.backBtn = UIManager.GetInstance().AddTvBtnG(close);

        List<TVBtnG> btns = new List<TVBtnG>();
        gcom.GetChild("n23").onClick.Add(RecieveMail);
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("n23")));

        // Registers the claim button as the panel's only remote-navigable button.
        con.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
        rewardlist = c.GetChild("n35").asList;
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (RewardItem r in itemlist)
        {
            r.Dispose();
        }
        itemlist.Clear();
    }

    /// <summary>
    /// Only None or Read mails with rewards are claimable; every other case just closes the panel.
    /// </summary>
    private void RecieveMail()
    {
        switch (_data.Status)
        {
            case MailStatus.None:
            case MailStatus.Read:
                if (claimedIds.Contains(_data.Id))
                {
                    break;
                }
                IdMessage req = new IdMessage();
                req.Id = _data.Id;
                if (itemlist.Count > 0)
                {
                    List<Reward> rewardlist = new List<Reward>();
                    // Rewards are taken from the displayed widgets, not re-parsed from JSON, so a
                    // parse failure in RefreshDetail drops those entries from the claim.
                    itemlist.ForEach(p => { rewardlist.Add(p.reward); });
                    List<RewardProcess> list = GameManager.GetInstance().ToGetReward(rewardlist, true);
                    ShowAllRewardManager.GetInstance().BeginShow(list, false);
                    NetManager.Session.ReceiveMail(req);
                    claimedIds.Add(_data.Id);
                    // For a mail with this exact title, the pay count is increased once, only
                    // while the saved "pay" action parses to 0. int.Parse throws if that saved
                    // value is not numeric.
                    if (_data.Title.Equals("充值成功"))
                    {
                        if (int.Parse(GameManager.savedata.GetAction("pay")) == 0)
                        {
                            GameManager.savedata.AddPayCount(1);
                        }
                    }
                }
                else
                {
                    Show(false);
                }
                break;
            case MailStatus.Received:
            case MailStatus.Deleted:
                Show(false);
                break;
            default:
                break;
        }
    }

    public void Refresh(MailData maildata)
    {
        Show(true);
        RefreshDetail(maildata);

    }

    public void RefreshDetail(MailData maildata)
    {
        _data = maildata;
        // Opening an unread mail sends ReadMail; the status change arrives later as a server
        // notice.
        if (maildata.Status.Equals(MailStatus.None))
        {
            IdMessage req = new IdMessage();
            req.Id = maildata.Id;
            NetManager.Session.ReadMail(req);
        }
        foreach (RewardItem old in itemlist)
        {
            old.Dispose();
        }
        itemlist.Clear();
        rewardlist.RemoveChildren();
        gcom.text = maildata.Title;
        gcom.GetChild("n22").text = maildata.Content;
        Debug.Log(string.Format("{0},{1}", maildata.Status, maildata.AwardString));
        // Expects a JSON array of objects carrying numeric "Type" and "Count" fields.
        JsonData data = JsonMapper.ToObject(maildata.AwardString);
        if (data != null && data.Count > 0)
        {
            try
            {
                // If any entry fails to parse, later entries are skipped. Widgets already added
                // stay, and the error is logged.
                for (int i = 0; i < data.Count; i++)
                {
                    Reward r = new Reward();
                    r.type = (RewardType)int.Parse(data[i]["Type"].ToString());
                    r.count = int.Parse(data[i]["Count"].ToString());
                    GComponent obj = UIPackage.CreateObjectFromURL(rewardlist.defaultItem).asCom;
                    rewardlist.AddChild(obj);
                    RewardItem ri = new RewardItem();
                    ri.Init(obj);
                    ri.Refresh(r, 1);
                    itemlist.Add(ri);
                }
            }
            catch
            {
                Debug.LogError("奖励格式错误,无法领取");
            }
            // Controller c1 is 1 when the mail is already claimed or deleted, 0 when it is
            // claimable, and 2 when it has no rewards.
            switch (maildata.Status)
            {
                case MailStatus.Received:
                case MailStatus.Deleted:
                    SetControllerState("c1", 1);
                    break;
                default:
                    SetControllerState("c1", 0);
                    break;
            }
        }
        else
        {
            SetControllerState("c1", 2);
        }
    }

    public override void Show(bool b)
    {
        // The UI is built lazily. After a hide, Dispose leaves gcom or transform null, so the next
        // Show recreates it.
        if (gcom == null || transform == null)
        {
            GComponent _ui = UIPackage.CreateObject("mail", "MailDetailPanel").asCom;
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
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            Dispose();
        }
    }
}
