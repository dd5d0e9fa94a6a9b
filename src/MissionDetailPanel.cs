/*
 * Lets the player assign up to four heroes to a country mission, shows its time, requirement,
 * fight power, success chance and rewards, and sends it. Open stores the callback, builds a new
 * CountryMissionSave from the given save to edit, shows the panel and calls RefreshUi. Hero slots
 * change that working save through ChooseHeroPanel and DirChoosePanel, and every change calls
 * RefreshUi again. The confirm button checks the requirement and the success rate. StartMission or
 * guideSend then stamps beginTime, passes the working save to the callback once and clears the
 * callback.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using System.Linq;
using GameDataEditor;

public class MissionDetailPanel : GPanelBase
{
    /// <summary>
    /// Receives the edited save when a mission starts. It is cleared after one use, so confirming
    /// again without a new Open does nothing.
    /// </summary>
    private System.Action<CountryMissionSave> onSureAct;
    private static MissionDetailPanel _instance;
    /// <summary>
    /// The working instance built in Open; the hero slots edit it and the callback receives it.
    /// </summary>
    private CountryMissionSave missionsave;
    private CountryMissionSave infacemissionsave;
    public GObject nametext;
    public GObject destext;
    public GObject timetext;
    public GObject successtext;
    public GObject sureBtn;
    public GObject rewardListObj;
    public GObject rewardListBaseObj;
    public GObject conditiontext;
    public GObject fightpowertext;

    public List<HeroIcon> heroiconlist = new List<HeroIcon>();
    List<RewardItem> rewardlistBase = new List<RewardItem>();
    List<RewardItem> rewardlist = new List<RewardItem>();

    public static MissionDetailPanel GetInstance ()
    {
        if (_instance == null) {
            _instance = new MissionDetailPanel ();
        }
        return _instance;
    }

    public override void Init (GComponent c)
    {
        base.Init (c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG> ();
        GObject closebtn = c.GetChild ("CloseBtn");
        closebtn.onClick.Add (onCancel);
        control.backBtn = UIManager.GetInstance ().AddTvBtnG (closebtn);

        sureBtn = c.GetChild ("scaler").asCom.GetChild ("SureBtn");
        nametext = c.GetChild ("scaler").asCom.GetChild ("nametext");
        destext = c.GetChild ("scaler").asCom.GetChild ("destext");
        timetext = c.GetChild ("scaler").asCom.GetChild ("timetext");
        conditiontext = c.GetChild ("scaler").asCom.GetChild ("conditiontext");
        fightpowertext = c.GetChild ("scaler").asCom.GetChild ("fightpowertext");
        successtext = c.GetChild ("scaler").asCom.GetChild ("successtext");
        rewardListObj = c.GetChild ("scaler").asCom.GetChild ("rewardList");
        rewardListBaseObj = c.GetChild ("scaler").asCom.GetChild ("rewardListBase");
        // Hidden reward items collapse, so the list has no gaps.
        rewardListObj.asList.foldInvisibleItems = true;

        heroiconlist.Clear ();
        // There are four hero slots, heroicon1–4, with Index 1–4. That Index is what SetHeroId and
        // SetHeroOff receive.
        for (int i = 0; i < 4; i++) {
            HeroIcon h = new HeroIcon ();
            h.Index = i + 1;
            h.Init (c.GetChild ("scaler").asCom.GetChild ("heroicon" + (i + 1)).asCom);
            heroiconlist.Add (h);
        }

        rewardlist.Clear ();
        for (int i = 0; i < rewardListObj.asList.GetChildren().Length; i++) {
            RewardItem ri = new RewardItem ();
            ri.Init (rewardListObj.asList.GetChildAt (i) as GComponent);
            rewardlist.Add (ri);
        }
        rewardlistBase.Clear ();
        for (int i = 0; i < rewardListBaseObj.asList.GetChildren().Length; i++) {
            RewardItem ri = new RewardItem ();
            ri.Init (rewardListBaseObj.asList.GetChildAt (i) as GComponent);
            rewardlistBase.Add (ri);
        }

        sureBtn.onClick.Add (onSureBtn);

        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < heroiconlist.Count; i++) {
            btns.Add (heroiconlist [i].tvbtnG);
        }
        btns.Add (UIManager.GetInstance ().AddTvBtnG (sureBtn));

        UIManager.GetInstance ().AddTvBtnG (sureBtn).noAniFlag = true;
        // All the buttons sit in one row: the four hero slots, then the confirm button.
        control.refreshButtonsTable (btns, btns.Count, btns.Count, 0);
    }

    void onCancel ()
    {
        Close ();
    }

    void onSureBtn ()
    {
        // An unqualified mission only shows its requirement. A qualified one starts at once at
        // exactly 100% success; otherwise it asks first and starts only if the player accepts.
        if (missionsave.GetQualified ()) {
            if (onSureAct != null) {
                if (missionsave.GetSuccessRate () == 100) {
                    StartMission ();
                } else {
                    NoticePanel.GetInstance ().Refresh ("战力未达到目标要求，有可能任务失败，是否继续?", true, new System.Action (StartMission), false);
                }

            }
        } else {
            NoticePanel.GetInstance ().Refresh ("需要" + missionsave.GetInfo ().GetConditionDes () + ".", false, null);
        }
    }

    void StartMission ()
    {
        AudioManager.GetInstance ().PlaySound ("ui/getNeeded");
        Close ();
        // beginTime is stamped with the current time just before the callback receives the save.
        missionsave.beginTime = TimeUtil.GetNowTime ();
        onSureAct (missionsave);
        onSureAct = null;
    }

    public void guideSend ()
    {
        Close ();
        AudioManager.GetInstance ().PlaySound ("ui/getNeeded");
        if (onSureAct != null) {
            Debug.Log ("guideSend Now:" + TimeUtil.GetNowTime ());
            Debug.Log ("guideSend beginTime:" + TimeUtil.GetNowTime ().AddSeconds (missionsave.GetInfo ().needTime * 60 - 10));
            // beginTime is moved back by needTime minutes less 10 seconds, so beginTime plus
            // needTime lands 10 seconds from now. For example, needTime 30 puts it 1790 s in the
            // past.
            missionsave.beginTime = TimeUtil.GetNowTime ().AddSeconds ( - (missionsave.GetInfo ().needTime * 60 - 10));
            onSureAct (missionsave);
            onSureAct = null;
        }
    }

    public void Open (CountryMissionSave _missionsave, System.Action<CountryMissionSave> _onSureAct = null)
    {
        onSureAct = _onSureAct;
        infacemissionsave = _missionsave;
        missionsave = new CountryMissionSave (infacemissionsave);
        Show (true);
        RefreshUi ();
    }

    private void RefreshUi ()
    {
        CountryMissionInfo info = missionsave.GetInfo ();
        nametext.text = "[color=#FFFFFF,#FFD500]" + info.name + "[/color]";
        destext.text = "任务描述：" + info.des;
        // After the guide, needTime is shown in minutes, split into hours when it is 60 or more;
        // for example, 135 becomes 2 hours 15 minutes. During the guide a fixed 10-second text is
        // shown instead.
        if (GuideCountry.GetInstance ().guideOver) {
            if (info.needTime >= 60) {
                timetext.text = info.needTime / 60 + "小时" + info.needTime % 60 + "分钟";
            } else {
                timetext.text = info.needTime + "分钟";
            }
        } else {
            timetext.text = "任务时间:10秒钟";
        }
        conditiontext.text = "任务要求：[color=#FF9C00]" + info.GetConditionDes () + "[/color]";
        int recommandPower = missionsave.GetHeroListPower ();
        int successrateint = missionsave.GetSuccessRate ();
        // Below 100, the power and the chance are shown in red with the low label; 100 or more
        // shows them in green.
        if (successrateint < 100) {
            fightpowertext.text = "推荐战力：[color=#F75659]" + recommandPower + "[/color]/" + info.fightPower;
            successtext.text = "成功率：[color=#F75659]低[/color]";
        } else {
            fightpowertext.text = "推荐战力：[color=#00FF00]" + recommandPower + "[/color]/" + info.fightPower;
            successtext.text = "成功率：[color=#00FF00]高[/color]";
        }
        for (int i = 0; i < heroiconlist.Count; i++) {
            HeroSave save = null;
            // Slots past the end of heroIdList, or with an id of 0 or less, get a null save and
            // show as empty.
            if (i < missionsave.heroIdList.Count && missionsave.heroIdList [i] > 0) {
                save = GameManager.savedata.GetHeroSave (missionsave.heroIdList [i]);
            }
            HeroIcon heroicon = heroiconlist [i];
            heroicon.Refresh (save);
            // An empty slot opens hero selection directly. A filled one offers a choice between
            // replacing the hero and taking it off; taking it off clears that Index and refreshes
            // the panel.
            heroicon.onclick = delegate {
                if (heroicon.herosave == null) {
                    ChangeHero (heroicon);
                } else {
                    DirChoosePanel.GetInstance ().Refresh (delegate {
                        ChangeHero (heroicon);
                    }, delegate {
                        missionsave.SetHeroOff (heroicon.Index);
                        heroicon.Refresh (null);
                        RefreshUi ();
                    },null,null, heroicon.herosave.id, DirChooseType.HERO);
                }
            };
        }

        // Index 0 is skipped here and in the display loop below, because item 0 shows experience
        // instead.
        for (int i = 1; i < info.rewardList.Count; i++) {
            if (info.rewardList [i].type == RewardType.Chest) {
                ChestInfo chestInfo = GameManager.localdata.GetChestById (info.rewardList [i].id);
                // Applies the same chest swap as the special-fight panel. An equipment-piece chest
                // for which HasAllEquipByQuality is true becomes id 1, 2 or 3 by quality.
                if (chestInfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality (chestInfo.quality)) {
                    Debug.Log ("全满了 换成铜钱宝箱");
                    switch (chestInfo.quality) {
                        case Quality.Blue:
                            info.rewardList [i].id = 1;
                            break;
                        case Quality.Purple:
                            info.rewardList [i].id = 2;
                            break;
                        case Quality.Orange:
                            info.rewardList [i].id = 3;
                            break;
                        default:
                            continue;
                    }
                }
            }
        }
        // Item i shows reward i, starting from 1. Items past the reward count are hidden.
        for (int i = 1; i < rewardlist.Count; i++) {
            if (i < info.rewardList.Count) {
                rewardlist [i].Refresh (info.rewardList [i], 2);
                rewardlist [i].gcom.visible = true;
            } else {
                rewardlist [i].gcom.visible = false;
            }
        }
        // Item 0 of each list shows experience: rewardExp in the main list and failExp in the base
        // list.
        rewardlist [0].Refresh (new Reward (RewardType.Exp, 0, info.rewardExp), 2);
        rewardlistBase [0].Refresh (new Reward (RewardType.Exp, 0, info.failExp), 2);
    }

    private void ChangeHero (HeroIcon heroChoose)
    {
        // The chosen id is written to the working save at this slot's Index, the icon is redrawn,
        // and the whole panel refreshes so that the power and success rate update.
        ChooseHeroPanel.GetInstance ().RefreshByMissionSend (delegate (int selectid) {
            missionsave.SetHeroId (heroChoose.Index, selectid);
            heroChoose.Refresh (GameManager.savedata.GetHeroSave (selectid));
            RefreshUi ();
        }, missionsave);
    }

    public override void Show (bool b)
    {
        if (gcom == null || transform == null) {
            GComponent com = UIPackage.CreateObject ("country", "MissionDetailPanel").asCom;
            GRoot.inst.AddChild (com);
            Init (com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ();
            // closeAct unregisters the panel, shows GuideCountry again while the guide is
            // unfinished, and then disposes the component.
            closeAct = delegate {
                UIControlG.GetInstance ().closeUI (transform.gameObject);
                if (!GuideCountry.GetInstance ().guideOver) {
                    GuideCountry.GetInstance ().Show (true);
                }
                Dispose ();
            };
            // openAct also shows GuideCountry while the guide is unfinished.
            openAct = delegate {
                if (!GuideCountry.GetInstance ().guideOver) {
                    GuideCountry.GetInstance ().Show (true);
                }
            };
        }
        base.Show (b);
        if (b) {
            // MissionPanel is hidden every time this panel is shown.
            MissionPanel.GetInstance ().gcom.visible = false;
            UIControlG.GetInstance ().addUI (this);
        } else {

        }
    }
}
