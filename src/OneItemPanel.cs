/*
 * Shows one reward at a time from a queue. Callers clear the queue, add rewards with AddItem, then
 * call CheckShowFirst. CheckShowFirst takes the next reward, builds the panel from the rewardget
 * package on first use, and fills the title and a child RewardItem. The close button runs the
 * stored callback if there is one; otherwise it hides the panel, which unregisters it, removes the
 * package and disposes it.
 */
using FairyGUI;
using System.Collections.Generic;
using System;

// 获得一个物品 就用这个界面展现出来
public class OneItemPanel : GPanelBase
{
    static OneItemPanel _instance;
    ControlUITVG control;
    public static OneItemPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new OneItemPanel();
        }
        return _instance;

    }

    public override void Init(GComponent _c)
    {
        waitUpdateNum = 0;
        base.Init(_c);
        control = _c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtn = _c.GetChild("CloseBtn");
        backBtn.onClick.Add(onbackBtn);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backBtn);
        rewardItem = new RewardItem();
        rewardItem.Init(gcom.GetChild("item").asCom);
        List<TVBtnG> buttonarr = new List<TVBtnG>();
        buttonarr.Add(control.backBtn);
        // The close button is the only navigable entry, so the table is one entry wide and one
        // high.
        control.refreshButtonsTable(buttonarr, buttonarr.Count, 1);

    }

    private Action OnCloseAction;
    public void onbackBtn()
    {
        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
        else
        {
            Show(false);
        }

    }
    /// <summary>
    /// Hides first, then drops the callback, so a later CheckShowFirst without one falls back to
    /// plain hiding.
    /// </summary>
    public override void Close()
    {
        Show(false);
        OnCloseAction = null;
        
    }
    Queue<Reward> rewardQue = new Queue<Reward>();
    public void ClearRewardQue()
    {
        rewardQue.Clear();
    }
    public void AddItem(Reward reward)
    {
        rewardQue.Enqueue(reward);
    }
    RewardItem rewardItem;
    Reward reward;
    public bool CheckShowFirst(Action _OnCloseAction = null)
    {
        // A null argument keeps any callback set by an earlier call.
        if (_OnCloseAction != null)
        {
            OnCloseAction = _OnCloseAction;
        }
            // Returns false and shows nothing when the queue is empty. Each true result uses up
            // exactly one queued reward.
            if (rewardQue.Count > 0)
            {
                reward = rewardQue.Dequeue();
                // Show must run before the GetChild calls, since it creates gcom on first use.
                Show(true);
                gcom.GetChild("item").text = reward.GetDescribe();
                gcom.GetChild("title").text = "[color=#FFFFFF,#FFD500]" + reward.GetDescribe() + "[/color]";
            refresh(reward);
                return true;
            }
            else 
        {
            return false;
        }
    }

    private void refresh(Reward reward)
    {
        if (reward != null)
        {

            // Mode 0 hides both the count and its background in RewardItem.
            rewardItem.Refresh(reward, 0);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {

            if (UIPackage.GetByName("rewardget") == null)
                UIPackage.AddPackage("ui/rewardget");
            GComponent _gcom = UIPackage.CreateObject("rewardget", "OneItemPanel").asCom;
            GRoot.inst.AddChild(_gcom);
            Init(_gcom);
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
            UIControlG.GetInstance().closeUI(transform.gameObject);
            if (UIPackage.GetByName("rewardget") != null)
                UIPackage.RemovePackage("ui/rewardget");
            Dispose();
        }

    }
}
