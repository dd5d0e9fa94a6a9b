/*
 * Shows one daily task in a list. Refresh reads a DailyTaskSave and fills the name, the note, the
 * clamped progress and the first reward, then picks a page of the "state" controller. Depending on
 * the save's state, either the inner button or the whole entry is registered as the TV focus
 * target. Focus is routed to onchoose, and clicks on either the entry or its button are routed to
 * onclick.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class TaskItem : GPanelBase
{
    private GObject nametext;
    private GObject desText;
    private GObject jindutext;
    private GObject rewardcount;
    private GObject rewardactiv;
    private GObject rewardicon;
    private List<RewardItem> rewardlist=new List<RewardItem>();

    public DailyTaskSave tasksave;
    public int tvIndex;
    public TVBtnG tvbtn;

    public Action onchoose;
    public Action onclick;

    override public void Init(GComponent c)
    {
        base.Init(c);
        gcom.onClick.Add(onClick);
        gcom.GetChild("button").onClick.Add((EventContext context) => { context.StopPropagation(); onClick(); });
        nametext = c.GetChild("name");
        desText = c.GetChild("desText");
        jindutext = c.GetChild("jindu");
        rewardcount = c.GetChild("rewardcount");
        rewardactiv = c.GetChild("rewardactiv");
        rewardicon = c.GetChild("rewardicon");
    }
    public void Refresh(DailyTaskSave _save)
    {
        this.tasksave = _save;
        DailyTaskInfo info = tasksave.GetInfo();
        int progress = tasksave.GetProgress();
        // Progress is capped here for display only, so 7 done of a goal of 5 shows as 5/5. The
        // state check below re-reads the uncapped value.
        if (progress > info.GetCondition()) progress = info.GetCondition();
        desText.text = info.GetNote();
        // The progress number gets one colour while it is below the goal and another once it
        // equals the goal.
        if (progress != info.GetCondition())
        {
            jindutext.text = "进度[color=#E86D6D]" + progress + "[/color]/" + info.GetCondition();
        }
        else
        {
            jindutext.text = "进度[color=#06B813]" + progress + "[/color]/" + info.GetCondition();
        }
        rewardactiv.text = "x" + info.active;
        nametext.text = info.name;
        // State 0 picks page 1 when the goal is reached and page 0 otherwise, and only the inner
        // button becomes focusable. State 1 picks page 2 and makes the whole entry focusable. Any
        // other state leaves both the page and tvbtn unchanged.
        if (tasksave.state == (int)DailyTaskState.Normal)
        {  
            if (tasksave.GetProgress() >= info.GetCondition())
            {
                SetControllerState("state", 1);
            }
            else
            {
                SetControllerState("state", 0);
            }
            tvbtn = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("button"));
            tvbtn.tvonchoose = onChoose;//设置选择后回调
        }
        else if (tasksave.state == (int)DailyTaskState.Completed)
        {
            tvbtn = UIManager.GetInstance().AddTvBtnG(gcom);
            tvbtn.tvonchoose = onChoose;//设置选择后回调
            SetControllerState("state",2);
        }
        // Only the first reward is shown, so the task info needs at least one reward in
        // rewardlist.
        Reward reward=info.rewardlist[0];
        this.rewardicon.icon = reward.GetIconUrl();
        this.rewardcount.text="x"+reward.count;


    }
    void onChoose()
    {
        if (onchoose != null) onchoose();
    }
    void onClick()
    {
        if (onclick != null) onclick();
    }
}
