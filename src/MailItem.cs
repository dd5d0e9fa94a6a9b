/*
 * Renders one row of the mail list and claims that mail's rewards locally. Refresh reads the
 * mail's award JSON and status to set the row's reward and state controllers. Refresh(MailStatus)
 * applies a server status change to the stored data. Take parses the rewards for TakeAll and marks
 * the mail Received. Clicks open MailDetailPanel; remote focus asks MailPanel to scroll this row
 * into view.
 */
using FairyGUI;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using CyvaTec.Games.Entity;

public class MailItem : GPanelBase
{
    /// <summary>
    /// Shared with MailDetailPanel, which reads it when this row is clicked.
    /// </summary>
    public MailData _data;

    public override void Init(GComponent c)
    {
        base.Init(c);
        gcom.onClick.Add(OnClick);
    }

    void OnClick()
    {
        MailDetailPanel.GetInstance().Refresh(_data);
    }

    void OnChoose()
    {
        MailPanel.GetInstance().OnChoose(this);
    }

    /// <summary>
    /// Returns the row's TV button, added on the first call and reused after, with its choose callback set.
    /// </summary>
    public TVBtnG AddTvBtnG()
    {
        TVBtnG btn = UIManager.GetInstance().AddTvBtnG(gcom);
        btn.tvonchoose = OnChoose;
        return btn;
    }

    public void Refresh(MailData data)
    {
        _data = data;
        gcom.text = data.Title;
        gcom.GetChild("n13").text = testHttp.ConvertUnixToDateTime(data.CreationTimestamp).ToString();
        JsonData jd = JsonMapper.ToObject(data.AwardString);
        // Controller c3 is 0 when the mail has rewards and 1 when it has none.
        if (jd != null && jd.Count > 0)
        {
            SetControllerState("c3", 0);
        }
        else
        {
            SetControllerState("c3", 1);
        }
        // Controller c2 is 0 while the mail still needs action (unread, or read with unclaimed
        // rewards) and 1 otherwise.
        switch (data.Status)
        {
            case MailStatus.None:
                SetControllerState("c2", 0);
                break;
            case MailStatus.Read:
                if (jd != null && jd.Count > 0)
                {
                    SetControllerState("c2", 0);
                }
                else
                {
                    SetControllerState("c2", 1);
                }
                break;
            case MailStatus.Received:
            case MailStatus.Deleted:
                SetControllerState("c2", 1);
                break;
            default:
                break;
        }
    }

    public void Refresh(MailStatus status)
    {
        _data.Status = status;
        Refresh(_data);
    }

    /// <summary>
    /// Returns the parsed rewards only for None or Read mails that have rewards. A reward-less
    /// unread mail instead sends ReadMail and returns an empty list, so TakeAll does not count it.
    /// </summary>
    public List<Reward> Take()
    {
        List<Reward> reward = new List<Reward>();

        JsonData data = JsonMapper.ToObject(_data.AwardString);
        if (data != null && data.Count > 0)
        {
            switch (_data.Status)
            {
                case MailStatus.None:
                case MailStatus.Read:
                    try
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            Reward r = new Reward();
                            r.type = (RewardType)int.Parse(data[i]["Type"].ToString());
                            r.count = int.Parse(data[i]["Count"].ToString());
                            reward.Add(r);
                        }
                        // Set only after every entry parses, so a mail with malformed awards stays
                        // claimable.
                        _data.Status = MailStatus.Received;
                    }
                    catch
                    {
                        Debug.LogError("奖励格式错误,无法领取");
                    }
                    break;
                default:
                    break;
            }
        }
        else
        {
            if (_data.Status == MailStatus.None)
            {
                IdMessage req = new IdMessage();
                req.Id = _data.Id;
                NetManager.Session.ReadMail(req);
            }
        }
        return reward;
    }
}
