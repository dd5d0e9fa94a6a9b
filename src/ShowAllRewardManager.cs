/*
 * Plays a list of reward-processing steps one after another, each step in its own panel. BeginShow
 * resets the indices and calls doNextShow. doNextShow advances showIndex, picks a panel by the
 * step's action type and passes it a close callback. That callback calls doNextShow again, so the
 * sequence only moves when the player closes each panel. When showIndex reaches the end,
 * CheckShowOver hides and disposes this panel, and CheckOverBack runs one queued callback, which
 * may be a BeginShow call that arrived while a sequence was playing.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
/// <summary>
/// 显示所有奖励
/// </summary>
public class ShowAllRewardManager : GPanelBase
{
    List<Reward> rewardlist;
    List<RewardProcess> rewardprocesslist;
    /// <summary>
    /// Set by BeginShow and cleared by CheckShowOver. An empty list leaves it unchanged.
    /// </summary>
    public bool isOnShow = false;
    /// <summary>
    /// Counts the steps already started. After doNextShow picks a step, this sits one past that
    /// step's index.
    /// </summary>
    int showIndex = 0;
    /// <summary>
    /// A one-based count of Get and GetNew steps, passed to GetAction.
    /// </summary>
    int getIndex = 0;
   
    /// <summary>
    /// When set, Get and GetNew steps go to this instead of to a panel. It must call doNextShow
    /// itself for the sequence to go on.
    /// </summary>
    Action<RewardProcess, int> GetAction;
    /// <summary>
    /// When true, Get and GetNew steps that are neither a hero nor an equipment item are skipped.
    /// </summary>
    bool OnlyShowGetFull;
    Queue<Action> OverCallBack = new Queue<Action>();
    MonoComponent mono;
    public bool needRemovePackage = true;
    static ShowAllRewardManager _instance;
    public static ShowAllRewardManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ShowAllRewardManager();
        }
        return _instance;

    }

    /// <summary>
    /// Clearing the singleton makes the next GetInstance build a fresh manager. Show(false) ends in
    /// this Dispose, so every finished sequence leaves a new instance behind.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _instance = null;
    }

    public override void Init(GComponent _c)
    {
        waitUpdateNum = 0;
        base.Init(_c);
        needRemovePackage = true;
        ControlUITVG control = _c.displayObject.gameObject.AddComponent<ControlUITVG>();
        gcom.GetChild("icon").visible = false;
        mono = transform.gameObject.AddComponent<MonoComponent>();

    }

    public void SetOverCallBack(Action callback)
    {
        OverCallBack.Enqueue(callback);
    }



    public void BeginShow(List<Reward> _rewardlist, bool needShowOpen = true, Action<RewardProcess, int> getaction = null,bool _OnlyShowGetFull = false)
    {
        rewardlist = _rewardlist;
        Debug.Log("奖励输出数据库");
        // Converts the rewards into steps through GameManager, then plays them through the other
        // overload.
        rewardprocesslist = GameManager.GetInstance().ToGetReward(rewardlist, true);
        for (int i = 0; i < rewardprocesslist.Count; i++)
        {
            if (rewardprocesslist[i].actiontype == RewardActionType.EquipPieceCompose)
            {
                continue;
            }
            if (rewardprocesslist[i].actiontype == RewardActionType.EquipUpStar)
            {
            }
        }
        BeginShow(rewardprocesslist, needShowOpen, getaction, _OnlyShowGetFull);
    }

    public void BeginShow(List<RewardProcess> _prolist, bool needShowOpen = true, Action<RewardProcess, int> getaction = null, bool _OnlyShowGetFull = false)
    {
        // A call made while this panel is visible is queued to replay after the current sequence
        // ends, so it does not cut into that sequence.
        if (gcom != null && gcom.visible)
        {
            SetOverCallBack(() => {
                BeginShow(_prolist, needShowOpen, getaction,_OnlyShowGetFull);
            });
            return;
        }
        // An empty list logs and returns before Show, so nothing is displayed and no queued
        // callback runs.
        if(_prolist.Count == 0)
        {
            Debug.Log(" RewardProcess 长度为零 应该是调用ToGetReward没有正确传参");
            return;
        }
        OnlyShowGetFull = _OnlyShowGetFull;
        Show(true);
        GetAction = getaction;
        rewardprocesslist = _prolist;
        showIndex = 0;
        getIndex = 0;
        isOnShow = true;
        
        if (needShowOpen)
        {
            doNextShow();
        }
        else
        {
            doNextShow();
        }
    }

    public bool CheckShowOver()
    {
        // For example, with three steps, showIndex is 3 after the third step's panel closes, so
        // the panel hides and this returns true.
        if (showIndex >= rewardprocesslist.Count)
        {
            isOnShow = false;
            Show(false);
            return true;
        }
        return false;
    }



    /// <summary>
    /// Runs at most one queued callback per call. It must follow a true result from CheckShowOver,
    /// so that a deferred BeginShow can start.
    /// </summary>
    private void CheckOverBack()
    {
        if (OverCallBack.Count > 0)
        {
            Action callback = OverCallBack.Dequeue();
            callback();
        }
    }
    
    public void doNextShow()
    {
        if (CheckShowOver())
        {
            CheckOverBack();
            return;
        }

        // showIndex moves before the lookup, so the current step is at showIndex - 1. The first
        // call reads index 0 and leaves showIndex at 1.
        showIndex++;
        RewardProcess rp = rewardprocesslist[showIndex - 1];
        if (rp.actiontype == RewardActionType.Get
            || rp.actiontype == RewardActionType.GetNew)
        {
            getIndex++;
            if (GetAction != null)
            {
                // Hands the step over and returns without opening any panel.
                GetAction(rp, getIndex);
                return;
            }
            bool needShow = true;
            if (OnlyShowGetFull)
            {
                if (rp.rewarddata.type == RewardType.Equip || rp.rewarddata.type == RewardType.Hero)
                {
                    needShow = true;
                }
                else
                {
                    needShow = false;
                }

            }
            if (needShow == false)
            {
                // A skipped step goes straight into the next call, so a run of skipped steps nests
                // as deep as the run is long.
                doNextShow(); return;
            }

            if(rp.rewarddata.type == RewardType.Hero)
            {

                // The HeroSave built from the saved hero gets star 1 for this screen.
                HeroSave herosave = new HeroSave(GameManager.savedata.GetHeroSave(rp.rewarddata.id));
                herosave.star = 1;
                // NewHeroPanel's confirm button runs this callback instead of closing, so the
                // callback closes the panel. doNextShow then checks for the end itself.
                NewHeroPanel.GetInstance().Refresh(herosave, () => {
                    NewHeroPanel.GetInstance().Close();
                    doNextShow();
                });
            }
            else if(rp.rewarddata.type == RewardType.Equip)
            {
                GetEquipPanel.GetInstance().refresh(GameManager.localdata.GetEquipInfo(rp.rewarddata.id), () =>
                {

                    // Both branches close the panel before either going on or running the queued
                    // callback.
                    if(!CheckShowOver())
                    {
                        GetEquipPanel.GetInstance().Close();
                        doNextShow();
                    }
                    else
                    {
                        GetEquipPanel.GetInstance().Close();
                        CheckOverBack();
                    }
                });
            }
            else
            {
                // Clearing first makes OneItemPanel show only this reward.
                OneItemPanel.GetInstance().ClearRewardQue();
                OneItemPanel.GetInstance().AddItem(rp.rewarddata);
                OneItemPanel.GetInstance().CheckShowFirst(() => {

                    if (!CheckShowOver())
                    {
                        OneItemPanel.GetInstance().Close();
                        doNextShow();
                    }
                    else
                    {
                        OneItemPanel.GetInstance().Close();
                        CheckOverBack();
                    }
                });
            }
        }
        else if (rp.actiontype == RewardActionType.HeroToPiece)
        {
            HeroSave herosave = new HeroSave(GameManager.savedata.GetHeroSave(rp.rewarddata.id));
            herosave.star = 1;
            // The true flag switches NewHeroPanel to its already-owned page with the piece
            // conversion text.
            NewHeroPanel.GetInstance().Refresh(herosave, () => {
                NewHeroPanel.GetInstance().Close();
                doNextShow();
            }, true);


        }
        else if (rp.actiontype == RewardActionType.EquipToPiece)
        {
            GetEquipPanel.GetInstance().refresh(GameManager.localdata.GetEquipInfo(rp.rewarddata.id), () =>
            {
                if (!CheckShowOver())
                {
                    GetEquipPanel.GetInstance().Close();
                    doNextShow();
                }
                else
                {
                    GetEquipPanel.GetInstance().Close();
                    CheckOverBack();
                }
            }, 1);
        }
        else if (rp.actiontype == RewardActionType.EquipPieceCompose)
        {
            EquipInfo herosave = GameManager.localdata.GetEquipInfo(rp.rewarddata.id);
            // There is no Close call here, because PieceFullAniPanel hides itself before running
            // the callback.
            PieceFullAniPanel.GetInstance().Refresh(herosave, () => {
                if (!CheckShowOver())
                {
                    doNextShow();
                }
                else
                {
                    CheckOverBack();
                }
            }, false);


        }
        else if (rp.actiontype == RewardActionType.EquipPieceComposeHave)
        {
            EquipInfo hero = GameManager.localdata.GetEquipInfo(rp.rewarddata.id);
            PieceFullAniPanel.GetInstance().Refresh(hero, () =>
            {
                if (!CheckShowOver())
                {
                    doNextShow();
                }
                else
                {
                    CheckOverBack();
                }
            }, true);


        }
        
        else if (rp.actiontype == RewardActionType.EquipUpStar)
        {
            EquipSave eqq = rp.equipsave;
            StageEquipPanel.GetInstance().ClearRewardQue();
            // Shown as a rise from the current star to star plus UpCount. For example, star 2 with
            // UpCount 1 shows 2 to 3.
            StageEquipPanel.GetInstance().AddItem(eqq, eqq.star, eqq.star + rp.UpCount);
            StageEquipPanel.GetInstance().CheckShowFirst(() => {

                if (!CheckShowOver())
                {
                    StageEquipPanel.GetInstance().Close();
                    doNextShow();
                }
                else
                {
                    StageEquipPanel.GetInstance().Close();
                    CheckOverBack();
                }
            });

        }
        else if (rp.actiontype == RewardActionType.HeroUpStar)
        {
            HeroSave hero = rp.herosave;
            // At star 5 or above no star-up screen is shown. A fixed diamond reward is shown
            // through OneItemPanel instead.
            if (hero.star >= 5)
            {
                OneItemPanel.GetInstance().ClearRewardQue();
                OneItemPanel.GetInstance().AddItem(new Reward(RewardType.Diamond, 1,100));
                OneItemPanel.GetInstance().CheckShowFirst(() =>
                {

                    if (!CheckShowOver())
                    {
                        OneItemPanel.GetInstance().Close();
                        doNextShow();
                    }
                    else
                    {
                        OneItemPanel.GetInstance().Close();
                        CheckOverBack();
                    }
                });

            }
            else
            {
                // The star-up screen compares the hero in the save data with the step's hero save.
                HeroSave herosaveold = GameManager.savedata.GetHeroSave(hero.id);
                HeroUpPanel.GetInstance().Refresh(new HeroStageUpInfo(herosaveold, hero), () => {

                    if (!CheckShowOver())
                    {
                        HeroUpPanel.GetInstance().Close();
                        doNextShow();
                    }
                    else
                    {
                        HeroUpPanel.GetInstance().Close();
                        CheckOverBack();
                    }
                }, false);
            }
        }
          
        else if (rp.actiontype == RewardActionType.NewHeroSkill)
        {
            int unlockid = rp.unlockid;
            HeroSave herosave = rp.herosave;
            Debug.Log("show NewHeroSkill :" + unlockid);

            // The hero passed in is read again from the save data by id, not taken from the step.
            UnlockSkAndTaPanel.GetInstance().Refresh(GameManager.savedata.GetHeroSave(herosave.id), unlockid, 1, () => {
                if (!CheckShowOver())
                {
                    UnlockSkAndTaPanel.GetInstance().Close();
                    doNextShow();
                }
                else
                {
                    UnlockSkAndTaPanel.GetInstance().Close();
                    CheckOverBack();
                }
            });
        }
        else if (rp.actiontype == RewardActionType.Fate)
        {
          
            int unlockid = rp.unlockid;
            UnlockFatePanel.GetInstance().Refresh(rp.rewarddata.id, unlockid, () =>
            {
                if (!CheckShowOver())
                {
                    UnlockFatePanel.GetInstance().Close();
                    doNextShow();
                }
                else
                {
                    UnlockFatePanel.GetInstance().Close();
                    CheckOverBack();
                }
            });
           
        }
        else if (rp.actiontype == RewardActionType.HeroPieceCompose)
        {
            HeroInfo info = GameManager.localdata.GetHeroInfo(rp.rewarddata.id);
            if(info == null)
            {
                Debug.Log("null" + rp.rewarddata.id);
                return;
            }
            PieceFullAniPanel.GetInstance().Refresh(info, () => {
                if (!CheckShowOver())
                {
                    doNextShow();
                }
                else
                {
                    CheckOverBack();
                }
            }, false);


        }
        else if (rp.actiontype == RewardActionType.HeroPieceComposeHave)
        {
            HeroInfo info = GameManager.localdata.GetHeroInfo(rp.rewarddata.id);
            if (info == null)
            {
                Debug.Log("null" + rp.rewarddata.id);
                return;
            }
            // showIndex - 2 is the previous step's index. The voice is skipped after a HeroToPiece
            // step, since NewHeroPanel.Refresh already played it. For the first step showIndex is
            // 1, so -1 < 0 and the sound plays without reading the list.
            if((showIndex-2 < 0) || rewardprocesslist[showIndex-2].actiontype != RewardActionType.HeroToPiece)
            {
                AudioManager.GetInstance().PlayHeroSound(info.sound);
            }

            PieceFullAniPanel.GetInstance().Refresh(info, () =>
            {
                if (!CheckShowOver())
                {
                    doNextShow();
                }
                else
                {
                    CheckOverBack();
                }
            }, true);


        }
        else if (rp.actiontype == RewardActionType.ShowExtraHero)
        {
            // The currency is Coin unless the step's reward is a diamond reward. It picks the
            // picture shown before the converted amount.
            RewardType rt = RewardType.Coin;
            if (rp.rewarddata.type == RewardType.Diamond)
                rt = RewardType.Diamond;

            Reward reward = new Reward(RewardType.Hero, rp.rewarddata.id, 1);
            // The text says the item is already at full stars and that the extra pieces were
            // converted into the shown currency times the count. doNextShow is passed straight in
            // as the notice's callback.
            NoticePanel.GetInstance().Refresh("<img src='ui://Lib/'/ width = 40 height = 50>已经满星\n多余的碎片已自动转换成\n" + GameManager.GetInstance().GetPictrue(rt) + "x" + rp.rewarddata.count, false, doNextShow);
            NoticePanel.GetInstance().RefreshReward(reward);
        }
        else if (rp.actiontype == RewardActionType.ShowExtraEquip)
        {
            RewardType rt = RewardType.Coin;
            if (rp.rewarddata.type == RewardType.Diamond)
                rt = RewardType.Diamond;
            Reward reward = new Reward(RewardType.Equip, rp.rewarddata.id, 1);
            NoticePanel.GetInstance().Refresh("<img src='ui://Lib/'/ width = 40 height = 50>已经满星\n多余的碎片已自动转换成\n" + GameManager.GetInstance().GetPictrue(rt) + "x" + rp.rewarddata.count, false, doNextShow);
            NoticePanel.GetInstance().RefreshReward(reward);
        }

    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {

            if (UIPackage.GetByName("rewardget") == null)
                UIPackage.AddPackage("ui/rewardget");
            GComponent _gcom = UIPackage.CreateObject("rewardget", "ShowAllRewardManager").asCom;
            GRoot.inst.AddChild(_gcom);
            Init(_gcom);
            
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            waitUpdateNum = 0;
        }
         base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // Hiding disposes the panel, and Dispose also clears the singleton.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }

    }
}
