/*
 * Shows a notice when a hero unlocks a talent or skill. The hero's Spine model idles in graph, the
 * quality controller follows the hero, and the title, icon, name and description come from the
 * talent or skill data. Refresh picks talent or skill by opentype and finds the unlock level or
 * star from the item's position in the hero's list. The sure button runs the caller's action if
 * one was given and otherwise closes. Closing removes the heroget package and disposes the panel.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;

//classname UnlockSkAndTaPanel
//comments 解锁新技能或天赋面板

public class UnlockSkAndTaPanel : GPanelBase
{
    private GObject iconSprite;
    /// <summary>
    /// When set, this replaces the default close on the sure button.
    /// </summary>
    private Action OnCloseAction;

    GObject sureBtn;

    private static UnlockSkAndTaPanel _instance;

    public static UnlockSkAndTaPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockSkAndTaPanel();
        }

        return _instance;
    }


    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        sureBtn = c.GetChild("SureBtn");
        sureBtn.onClick.Add(OnBackBtn);

        iconSprite = c.GetChild("graph");

        List<TVBtnG> tBtns = new List<TVBtnG>();
        tBtns.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(tBtns, tBtns.Count, tBtns.Count, 1, 0, 0);
        waitUpdateNum = 0;
    }

    void OnBackBtn()
    {
        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
        else
        {
            Close();
        }
    }

    public override void Close()
    {
        OnCloseAction = null;
        base.Close();
    }

    /// <summary>
    /// An opentype of 2 shows a talent; any other value shows a skill. Show(true) runs first so the
    /// component exists before its children are set.
    /// </summary>
    public void Refresh(HeroSave herosave, int unlockid, int opentype, Action _OnCloseAction = null)
    {
        Show(true);
        OnCloseAction = _OnCloseAction;
        HeroInfo herolistinfo = herosave.GetInfo();
        // The prefab path is sgry/hero0 plus the hero id, e.g. id 1001 gives sgry/hero01001. Its
        // skeleton child must carry the SkeletonAnimation.
        GameObject gameobj = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + herolistinfo.id)) as GameObject;
        SkeletonAnimation sprite = gameobj.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        sprite.transform.localScale = new Vector3(100, 100, 100);
        sprite.state.SetAnimation(0, "idle", true);

        GoWrapper m_wrapper = new GoWrapper(sprite.gameObject);
        iconSprite.asGraph.SetNativeObject(m_wrapper);
        UnityEngine.Object.Destroy(gameobj);

        
        SetControllerState("quality", (int)herolistinfo.quality);

        SkillInfo skillInfo = null;
        TalentInfo talentInfo = null;
        if (opentype == 2)
        {
            talentInfo = GameManager.localdata.GetTalentInfo(unlockid);
            // The unlock level depends on the talent's index in talentlist. If unlockid is not in
            // the list, the title shows 0.
            int unlocklv = 0;
            for (int i = 0; i < herolistinfo.talentlist.Count; i++)
            {
                if (herolistinfo.talentlist[i] == unlockid)
                {
                    unlocklv = GameManager.GetInstance().GetUnlockLv(i);
                    break;
                }
            }
            // c2 is set only in the talent branch.
            SetControllerState("c2", 1);
            gcom.GetChild("title").text = herolistinfo.name + "已达到" + unlocklv + "级开启天赋";
            gcom.GetChild("icon").icon = "ui://Lib/" + talentInfo.icon;
            gcom.GetChild("name").text = talentInfo.name;
            gcom.GetChild("des").text = talentInfo.desSmall;
        }
        else
        {
            skillInfo = GameManager.localdata.GetSkillInfo(unlockid);
            int unlockStarlv = 0;
            for (int i = 0; i < herolistinfo.skilllist.Count; i++)
            {
                if (herolistinfo.skilllist[i] == unlockid)
                {
                    // The star count depends on the skill's index and the hero's quality, and it
                    // stays 0 when unlockid is not found.
                    unlockStarlv = GameManager.GetInstance().GetUnlockStar(i, herolistinfo.quality);
                    break;
                }
            }
            gcom.GetChild("title").text = herolistinfo.name + "已达到" + unlockStarlv + "星开启技能";
            gcom.GetChild("icon").icon = "ui://Lib/" + skillInfo.icon;
            gcom.GetChild("name").text = skillInfo.name;
            // The leading spaces indent the first line. SetVar then fills the a, b and c template
            // variables with the damage, buff value and buff time, which FlushVars applies.
            gcom.GetChild("des").text = "       " + skillInfo.des;
            gcom.GetChild("des").asTextField.SetVar("a", skillInfo.damagevalue.ToString()).SetVar("b", skillInfo.buffvalue.ToString()).SetVar("c", skillInfo.bufftime.ToString()).FlushVars();
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("heroget") == null)
            {
                UIPackage.AddPackage("ui/heroget");
            }
            // Built from the UnlockSkillPanel component of heroget; the package is loaded only
            // when not already present.
            GComponent gcom = UIPackage.CreateObject("heroget", "UnlockSkillPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
        }

        base.Show(b);
        if (b == true)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            if (UIPackage.GetByName("heroget") != null)
            {
                UIPackage.RemovePackage("ui/heroget");
            }
            Dispose();
        }
    }
}
