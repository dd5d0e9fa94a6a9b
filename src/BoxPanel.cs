/*
 * Shows a reward box that opens with a Spine animation and reveals up to three reward items, for
 * level boxes, country boxes or rank rewards. A caller picks the source with RefreshLevelBox,
 * RefreshCountryBox or RefreshRankBoxPanel; each fills rewardlist, sets controller c1 and calls
 * Show, which builds the panel from the "main" package on first use and runs Init. The first
 * OpenBox click plays the "open" animation, whose Spine "open" event reaches HandleEvent.
 * HandleEvent grants level and country rewards, fills the item slots and plays a one-, two- or
 * three-item transition that ends in OpenOver. A second OpenBox click hides and disposes the panel
 * and runs the stored action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using System;
using Spine.Unity;
using Spine;

public class BoxPanel : GPanelBase
{
    /// <summary>
    /// Box animation created in each Init from Resources and shown inside the "icon" graph; its
    /// "open" event drives the reward reveal.
    /// </summary>
    SkeletonAnimation boxSkeleton;

    private List<Reward> rewardlist = new List<Reward>();
    /// <summary>
    /// Holds only the box button and is the navigation table while the box is still closed;
    /// OpenOver swaps in btns.
    /// </summary>
    List<TVBtnG> btnsOrigin = new List<TVBtnG>();

    /// <summary>
    /// The three item buttons at indexes 0 to 2, in slot order, followed by the box button three
    /// times; OpenOver disables indexes 1 and 2 when fewer rewards are shown.
    /// </summary>
    List<TVBtnG> btns = new List<TVBtnG>();

    /// <summary>
    /// Result of granting rewards, written in HandleEvent for level and country boxes and in
    /// RefreshRankBoxPanel for rank rewards.
    /// </summary>
    List<RewardProcess> rewardProcess;

    MapSceneSave mapSceneSave;
    System.Action action;
    /// <summary>
    /// 1-based; RefreshLevelBox reads needStar and the scene's reward lists at BoxIndex - 1.
    /// </summary>
    int BoxIndex;
    int countryBoxIndex;
    ControlUITVG control;

    List<RewardItem> itemList = new List<RewardItem>();
    GObject boxbtn;

    /// <summary>
    /// Reset to false by Show(true) and set by the first OpenBox click; decides whether a click
    /// opens the box or closes the panel.
    /// </summary>
    bool open;
    MonoComponent mono;

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        itemList.Clear();
        btnsOrigin.Clear();
        btns.Clear();


        // Slots item1 to item3 each become a RewardItem and a navigation button; HandleEvent fills
        // itemList by reward position, so at most three rewards can be shown.
        for (int i = 1; i <= 3; i++)
        {
            RewardItem CU = new RewardItem();
            CU.Init(gcom.GetChild("item" + i).asCom);
            itemList.Add(CU);
            btns.Add(UIManager.GetInstance().AddTvBtnG(CU.gcom));
        }
        boxbtn = c.GetChild("BoxBtn");
        boxbtn.onClick.Add(OpenBox);
        btnsOrigin.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(boxbtn));
        // Default value 2 for the box button; HandleEvent changes it to 1 when only one reward is
        // shown.
        UIManager.GetInstance().AddTvBtnG(boxbtn).AppointUpBtn = 2;

        // Until OpenOver only the box button can be navigated to.
        control.isGetOldBut = false;
        control.refreshButtonsTable(btnsOrigin, btnsOrigin.Count, btnsOrigin.Count, 1, 0, 0);

        GameObject g = Resources.Load("sgry/ui/box") as GameObject;
        boxSkeleton = GameObject.Instantiate(g).GetComponent<SkeletonAnimation>();
        boxSkeleton.transform.localScale = new Vector3(150, 150, 150);
        // Idle loops on track 0 until OpenBox replaces it with the non-looping "open" animation.
        boxSkeleton.state.SetAnimation(0, "idle", true);

        GoWrapper gw = new GoWrapper(boxSkeleton.gameObject);
        gcom.GetChild("icon").asGraph.SetNativeObject(gw);

        boxSkeleton.state.Event += HandleEvent;

        mono = transform.gameObject.AddComponent<MonoComponent>();

    }

    /// <summary>
    /// Acts only on the Spine event named "open". The c1 state tells the source: 4 or more is a
    /// country box (RefreshCountryBox sets index + 3), 1 to 3 a level box, and 0 the rank box,
    /// whose rewards RefreshRankBoxPanel already granted, so no grant happens here for it.
    /// </summary>
    void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.name)
        {
            case "open":
                {
                    if (GetControllerIndex("c1") >= 4)//全国宝箱
                    {
                        GameManager.savedata.UpdateCountryBox(countryBoxIndex);
                        rewardProcess = GameManager.GetInstance().ToGetReward(rewardlist);
                    }
                    else if (GetControllerIndex("c1") >= 1)
                    {
                        // Same claim test as RefreshLevelBox, repeated at reveal time; when it
                        // fails nothing is granted and no items are revealed.
                        if (mapSceneSave.crewardstat.BoxRewardStat > BoxIndex)
                        {
                            Debug.Log("无法领取 记录：" + mapSceneSave.crewardstat.BoxRewardStat + " BoxIndex:" + BoxIndex);
                            return;
                        }
                        // The box is recorded as claimed before its rewards are granted.
                        GameManager.savedata.SetMapsceneBoxStat(mapSceneSave.id, BoxIndex);
                        rewardProcess = GameManager.GetInstance().ToGetReward(rewardlist);
                    }

                    // Item i shows reward i.
                    for (int i = 0; i < rewardlist.Count; i++)
                    {
                        itemList[i].Refresh(rewardlist[i], 2);
                    }
                    SetControllerState("c2", 1);
                    // One reward plays "one" and calls OpenOver(1) at its end; two rewards run
                    // TwoAni; every other count runs ThreeAni.
                    if (rewardlist.Count == 1)
                    {
                        UIManager.GetInstance().AddTvBtnG(boxbtn).AppointUpBtn = 1;
                        gcom.GetTransition("one").Play(new PlayCompleteCallback(() =>
                        {
                            OpenOver(1);
                            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
                        }));
                    }
                    else if (rewardlist.Count == 2)
                    {
                        mono.StartCoroutine(TwoAni());
                    }
                    else
                    {
                        mono.StartCoroutine(ThreeAni());
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Starts each item's transition 10 fixed updates after the previous one, so the reveals
    /// overlap in a stagger. Each completion sets that item's c3 to 1, and the last item's
    /// completion plays "last" before OpenOver receives the item count.
    /// </summary>
    private IEnumerator TwoAni()
    {
        gcom.GetTransition("two1").Play(new PlayCompleteCallback(() =>
        {
            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
        }));
        for (int i = 0; i < 10; i++)
            yield return new WaitForFixedUpdate();
        gcom.GetTransition("two2").Play(new PlayCompleteCallback(() =>
        {
            gcom.GetChild("item2").asCom.GetController("c3").selectedIndex = 1;
            gcom.GetTransition("last").Play(new PlayCompleteCallback(() =>
            {
                OpenOver(2);
            }));
        }));
    }

    /// <summary>
    /// Same staggered pattern as TwoAni with a third item; OpenOver(3) runs after "last" finishes.
    /// </summary>
    private IEnumerator ThreeAni()
    {
        gcom.GetTransition("three1").Play(new PlayCompleteCallback(() =>
        {
            gcom.GetChild("item1").asCom.GetController("c3").selectedIndex = 1;
        }));
        for (int i = 0; i < 10; i++)
            yield return new WaitForFixedUpdate();

        gcom.GetTransition("three2").Play(new PlayCompleteCallback(() =>
        {
            gcom.GetChild("item2").asCom.GetController("c3").selectedIndex = 1;

        }));
        for (int i = 0; i < 10; i++)
            yield return new WaitForFixedUpdate();
        gcom.GetTransition("three3").Play(new PlayCompleteCallback(() =>
        {
            gcom.GetChild("item3").asCom.GetController("c3").selectedIndex = 1;
            gcom.GetTransition("last").Play(new PlayCompleteCallback(() =>
            {
                OpenOver(3);
            }));
        }));
    }

    /// <summary>
    /// Hands control back after the reveal: restores the volume that Show lowered to 0.3, swaps in
    /// the btns table and disables buttons for empty slots. For example, count 2 disables btns[2]
    /// (item3), and count 1 disables btns[1] and btns[2]. Touch, blocked by OpenBox, is re-enabled
    /// and the current button is focused.
    /// </summary>
    private void OpenOver(int count)
    {
        AudioManager.GetInstance().SetVolume(0.7f);
        control.refreshButtonsTable(btns, btns.Count, 3, 0, 1, 1);
        if (count == 2)
        {
            btns[2].canchoose = false;
        }
        else if (count == 1)
        {
            btns[2].canchoose = false;
            btns[1].canchoose = false;
        }
        control.StopReceivingTouch = false;
        control.nowBtn.ChooseNow(true);
    }

    /// <summary>
    /// Nothing opens when BoxRewardStat already exceeds the index. c1 is needStar[BoxIndex - 1] / 3
    /// in integer division, so a box needing 6 stars gets state 2 and one needing 9 gets state 3.
    /// </summary>
    public void RefreshLevelBox(int _BoxIndex, MapSceneSave _mapSceneSave, System.Action action)
    {
        if (_mapSceneSave.crewardstat.BoxRewardStat > _BoxIndex)
        {
            Debug.Log("无法领取 记录：" + _mapSceneSave.crewardstat.BoxRewardStat + " _BoxIndex:" + _BoxIndex);
            return;
        }
        this.action = action;
        Show(true);
        BoxIndex = _BoxIndex;
        mapSceneSave = _mapSceneSave;
        MapSceneInfo info = mapSceneSave.GetInfo();
        SetControllerState("c1", ChooseLevelPanel.GetInstance().needStar[BoxIndex - 1] / 3);
        rewardlist.Clear();

        for (int i = 0; i < info.rewardlist[BoxIndex - 1].Count; i++)
        {
            rewardlist.Add(info.rewardlist[BoxIndex - 1][i]);
        }
    }

    /// <summary>
    /// The 1-based index maps to c1 = index + 3, so box 1 gives state 4 and takes HandleEvent's
    /// country branch. The list can be shorter than configured because equipment-piece chests are
    /// dropped.
    /// </summary>
    public void RefreshCountryBox(int countryBoxIndex, System.Action action)
    {
        this.action = action;
        Show(true);
        this.countryBoxIndex = countryBoxIndex;
        SetControllerState("c1", countryBoxIndex + 3);
        rewardlist.Clear();

        for (int i = 0; i < GameManager.localdata.countryBoxRewardList[countryBoxIndex - 1].Count; i++)
        {
            Reward r = GameManager.localdata.countryBoxRewardList[countryBoxIndex - 1][i];
            if (r.type == RewardType.Chest)//宝箱是神器碎片 判断是否拥有全套神器或者都已满级
            {
                ChestInfo info = GameManager.localdata.GetChestById(r.id);
                if (info.chestType == ChestType.EquipPiece)
                {
                    if (GameManager.savedata.HasAllEquipByQuality(info.quality))
                    {
                        Debug.Log("全满了 不要了");
                        continue;
                    }
                }
            }
            rewardlist.Add(r);
        }
    }

    void OpenBox()
    {
        if (!open)
        {
            // Input stays blocked through the opening animation until OpenOver re-enables it.
            control.StopReceivingTouch = true;
            boxbtn.visible = false;
            boxSkeleton.state.SetAnimation(0, "open", false);
            open = true;
        }
        else
        {
            Show(false);
            if (action != null)
            {
                action();
            }
        }
    }

    /// <summary>
    /// Rank rewards are granted here, before anything is shown, and SetHighestRank is then called.
    /// The panel opens with c1 = 0 only when granting returned at least one process entry. action
    /// is cleared, so closing runs no callback, and the title reads the rank info after
    /// SetHighestRank has run.
    /// </summary>
    public void RefreshRankBoxPanel()
    {
        action = null;
        // Rewards for rank highestRank + 1; the field gets a new list instead of having the old
        // one cleared.
        rewardlist = new List<Reward>(GameManager.localdata.GetRankInfo(GameManager.savedata.account.highestRank + 1).rewardList);
        List<RewardProcess> prolist = GameManager.GetInstance().ToGetReward(rewardlist);
        GameManager.savedata.SetHighestRank();
        if (prolist.Count > 0)
        {
            rewardProcess = prolist;
            Show(true);
            SetControllerState("c1", 0);
            gcom.GetChild("title").text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.GetRankInfo(GameManager.savedata.account.highestRank).name + "奖励[/color]";
        }
    }

    static BoxPanel _instance;

    public static BoxPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BoxPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Show(true) builds the panel when gcom or transform is missing, resets open so the next click
    /// opens the box, registers with UIControlG and lowers the volume to 0.3. Show(false)
    /// unregisters and disposes, so the following Show(true) builds the panel again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent r = UIPackage.CreateObject("main", "BoxPanel").asCom;
            GRoot.inst.AddChild(r);
            Init(r);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            gcom.GetTransition("one").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three1").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three2").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("three3").invalidateBatchingEveryFrame = true;

            gcom.GetTransition("two1").invalidateBatchingEveryFrame = true;
            gcom.GetTransition("two2").invalidateBatchingEveryFrame = true;

        }
        base.Show(b);
        if (b)
        {
            gcom.GetTransition("openAct").Play();
            open = false;

            UIControlG.GetInstance().addUI(this);

            AudioManager.GetInstance().SetVolume(0.3f);

        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }

    }

}
