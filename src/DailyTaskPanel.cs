/*
 * Daily tasks: one TaskItem per DailyTaskSave (claimable first), the activity bar (activecount,
 * at most 100) and three lucky-draw boxes opened by activity (LuckDrawPanel.Open(1..3), which
 * marks drawboxstatN = 2). onNextDay clears the tasks and the progress; the next Open makes the
 * day's tasks.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class DailyTaskPanel : GPanelBase
{
    // 开启三个抽奖宝箱所需的活跃度
    private static readonly int[] BOXACTIVE = { 30, 60, 100 };
    private static DailyTaskPanel _instance;
    private ControlUITVG control;
    private GList taskList;
    /// <summary>
    /// TaskItems from the last Refresh; each Refresh disposes them and builds new ones.
    /// </summary>
    private List<TaskItem> itemlist = new List<TaskItem>();
    private List<GObject> boxlist = new List<GObject>();

    public static DailyTaskPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DailyTaskPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // The close button becomes control's back button, and each Refresh hands control the list
        // of task and box buttons.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        taskList = c.GetChild("taskList").asList;
        // Init runs again each time Show rebuilds the view after a hide, so the old boxes are
        // cleared first.
        boxlist.Clear();
        for (int i = 0; i < BOXACTIVE.Length; i++)
        {
            // boxid is a fresh copy on each pass, so each handler opens box 1, 2 or 3; capturing i
            // would give every handler the value after the loop ends.
            int boxid = i + 1;
            GObject box = c.GetChild("box" + boxid);
            box.onClick.Add(() => OpenBox(boxid));
            boxlist.Add(box);
        }
        // control calls Refresh through onPanelBack, so the lists and boxes are rebuilt when that
        // happens.
        control.onPanelBack = Refresh;
    }

    public void Open()
    {
        // Tasks are made only when none are saved, so reopening on the same day keeps progress;
        // after onNextDay clears them, the next Open makes new ones.
        if (GameManager.savedata.dailytasksaves.Count == 0)
        {
            NewTasks();
        }
        Show(true);
        Refresh();
    }

    /// <summary>
    /// 跨天：清空任务和进度
    /// </summary>
    public void onNextDay()
    {
        GameManager.savedata.ClearAllDailyTask();
        GameManager.savedata.ResetDailyTaskProgress();
        if (IsShow())
        {
            // An open panel is closed, because its items hold saves that have just been cleared.
            Close();
        }
    }

    /// <summary>
    /// 当天的任务：表里的每个任务各一个
    /// </summary>
    private void NewTasks()
    {
        foreach (DailyTaskInfo info in GameManager.localdata.dailytasks)
        {
            DailyTaskSave save = new DailyTaskSave();
            save.id = info.id;
            save.begintime = TimeUtil.GetNowTime();
            GameManager.savedata.SaveDailyTask(save);
        }
    }

    private void Refresh()
    {
        // Old items are removed and disposed before new ones are made, so repeated refreshes do
        // not stack items.
        taskList.RemoveChildren();
        for (int i = 0; i < itemlist.Count; i++)
        {
            itemlist[i].Dispose();
        }
        itemlist.Clear();
        // A copy is sorted, so the saved list keeps its order; List.Sort is not stable, so tasks
        // with the same order value may swap places between refreshes.
        List<DailyTaskSave> saves = new List<DailyTaskSave>(GameManager.savedata.dailytasksaves);
        saves.Sort((a, b) => Order(a).CompareTo(Order(b)));
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < saves.Count; i++)
        {
            TaskItem item = new TaskItem();
            item.Init(taskList.AddChild(UIPackage.CreateObject("dailytask", "TaskItem")).asCom);
            // tvIndex is the item's position in the sorted list; onchoose uses it to scroll that
            // row into view.
            item.tvIndex = i;
            item.Refresh(saves[i]);
            // The handler reads item.tasksave when the click happens, so it acts on whatever save
            // the item holds at that moment.
            item.onclick = () => ClickTask(item.tasksave);
            item.onchoose = () => taskList.ScrollToView(item.tvIndex, true, false);
            if (item.tvbtn != null)
            {
                btns.Add(item.tvbtn);
            }
            itemlist.Add(item);
        }
        int active = GameManager.savedata.dailytaskprogress.activecount;
        gcom.GetChild("activeBar").asProgress.value = active;
        gcom.GetChild("active").text = "" + active;
        for (int i = 0; i < boxlist.Count; i++)
        {
            boxlist[i].asCom.GetController("c1").selectedIndex = BoxState(i + 1);
            // Box buttons are added after the task buttons, so the list given to control holds the
            // tasks first and then boxes 1 to 3.
            btns.Add(UIManager.GetInstance().AddTvBtnG(boxlist[i]));
        }
        control.refreshButtonsTable(btns, btns.Count, 1);
    }

    // 可领取 0，进行中 1，已领取 2
    private int Order(DailyTaskSave save)
    {
        // Any state other than Normal counts as claimed and sorts last.
        if (save.state != (int)DailyTaskState.Normal)
        {
            return 2;
        }
        // Example: progress 3 against condition 3 gives 0 (claimable, listed first); 2 against 3
        // gives 1.
        return save.GetProgress() >= save.GetInfo().GetCondition() ? 0 : 1;
    }

    private void ClickTask(DailyTaskSave save)
    {
        if (save.state != (int)DailyTaskState.Normal)
        {
            UIManager.GetInstance().Notice("奖励已领取", 0);
        }
        else if (save.GetProgress() < save.GetInfo().GetCondition())
        {
            UIManager.GetInstance().Notice("任务未完成", 0);
        }
        else
        {
            List<RewardProcess> prolist = GameManager.savedata.FinishDailyTask(save);
            // The list is refreshed before the rewards are shown, so the claimed task already
            // sorts as claimed.
            Refresh();
            UIManager.GetInstance().RefreshAccount();
            if (prolist != null)
            {
                ShowAllRewardManager.GetInstance().BeginShow(prolist);
            }
        }
    }

    /// <summary>
    /// 0 未达到活跃度，1 可开启，2 已开启
    /// </summary>
    private int BoxState(int boxid)
    {
        DailyTaskProgress progress = GameManager.savedata.dailytaskprogress;
        // Any box id other than 1 or 2 reads drawboxstat3.
        int stat = boxid == 1 ? progress.drawboxstat1 : (boxid == 2 ? progress.drawboxstat2 : progress.drawboxstat3);
        if (stat == 2)
        {
            return 2;
        }
        // Example: with activecount 60, box 2 (needs 60) gives 1 and box 3 (needs 100) gives 0,
        // unless its stat is already 2.
        return progress.activecount >= BOXACTIVE[boxid - 1] ? 1 : 0;
    }

    private void OpenBox(int boxid)
    {
        switch (BoxState(boxid))
        {
            case 0:
                UIManager.GetInstance().Notice("活跃度达到" + BOXACTIVE[boxid - 1] + "可开启", 0);
                break;
            case 1:
                // Only state 1 opens the draw for this box id.
                LuckDrawPanel.GetInstance().Open(boxid);
                break;
            default:
                UIManager.GetInstance().Notice("今日已开启", 0);
                break;
        }
    }

    public override void Show(bool b)
    {
        // The view is built on the first show, and again after a hide has disposed it.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/dailytask");
            GComponent c = UIPackage.CreateObject("dailytask", "DailyTaskPanel").asCom;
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
            // Hiding disposes the view and removes the package, so the next Show loads the package
            // and runs Init again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            itemlist.Clear();
            Dispose();
            UIPackage.RemovePackage("ui/dailytask");
            MainMenu.GetInstance().RefreshRedPoint();
        }
    }
}
