/*
 * Shows the result of a hero level-up or star-up: old and new level or star, old and new
 * attributes, the hero's Spine model and, afterwards, any talents the change unlocked. Refresh
 * receives the new and old saves in a HeroStageUpInfo and shows the panel with touch blocked. It
 * then plays a transition whose end calls OpenOver to re-enable input. Closing copies the talent
 * list built in Refresh and shows each talent in turn through UnlockSkAndTaPanel. Hiding unloads
 * the "heroget" package, disposes the panel and may run the guide check.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using Spine.Unity;
using UnityEngine;

public class HeroUpPanel : GPanelBase
{
    /// <summary>
    /// Caller's callback; when it is set, the sure button runs it instead of closing the panel.
    /// </summary>
    private System.Action OnCloseAction;

    private GObject oldNum;
    private GObject newNum;

    private GObject lifeText;
    private GObject attText;
    private GObject defText;
    private GObject moveText;

    private GObject lifeTextNow;
    private GObject attTextNow;
    private GObject defTextNow;
    private GObject moveTextNow;

    private GObject iconSprite;

    private GObject sureBtn;

    MonoComponent mono;

    /// <summary>
    /// New save from the last Refresh, passed to UnlockSkAndTaPanel when talents are shown.
    /// </summary>
    HeroSave herosave;

    ControlUITVG control;

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        oldNum = c.GetChild("oldNum");
        newNum = c.GetChild("newNum");

        lifeText = c.GetChild("Life");
        attText = c.GetChild("Att");
        defText = c.GetChild("Def");
        moveText = c.GetChild("Move");
        iconSprite = c.GetChild("Icon");
        iconSprite.visible = true;

        lifeTextNow = c.GetChild("LifeNow");
        attTextNow = c.GetChild("AttNow");
        defTextNow = c.GetChild("DefNow");
        moveTextNow = c.GetChild("MoveNow");

        sureBtn = c.GetChild("SureBtn");

        sureBtn.onClick.Add(onBackBtn);
        List<TVBtnG> buts = new List<TVBtnG>();
        buts.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(buts, buts.Count, buts.Count, 1, 0, 0);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }


    private void onBackBtn()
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

    /// <summary>
    /// The callback is cleared first. talentopenlist is copied before base.Close so the pending
    /// talents outlive the close, and showOpenTalent consumes the copy with RemoveAt.
    /// </summary>
    public override void Close()
    {
        OnCloseAction = null;
        List<int> tempList = new List<int>(talentopenlist);
        base.Close();
        if (tempList.Count > 0)
        {
            showOpenTalent(tempList);
        }
    }

    /// <summary>
    /// Ends the opening sequence: sets c1 to 1, re-enables the touch that Show(true) blocked and
    /// focuses the current button.
    /// </summary>
    private void OpenOver()
    {
        SetControllerState("c1", 1);
        control.StopReceivingTouch = false;
        control.nowBtn.ChooseNow(true);
    }
    /// <summary>
    /// Talents newly unlocked by the latest Refresh; filled at the end of Refresh and consumed by
    /// Close.
    /// </summary>
    List<int> talentopenlist = new List<int>();

    /// <summary>
    /// isLevelUp chooses the level-up presentation (true) or the star-up one (false). Only a
    /// level-up counts toward the daily training progress, which is saved before the panel is
    /// shown.
    /// </summary>
    public void Refresh(HeroStageUpInfo stageUpInfo, System.Action _OnCloseAction, bool isLevelUp)
    {
        if (isLevelUp)
        {
            GameManager.savedata.dailytaskprogress.traintimes++;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        OnCloseAction = _OnCloseAction;
        herosave = stageUpInfo.save;
        HeroSave _oldSave = stageUpInfo.oldSave;
        HeroInfo heroInfo = herosave.GetInfo();

        Debug.Log("英雄提升界面 ~~" + _oldSave.star + "星" + _oldSave.lv + "级 => " + herosave.star + "星" + herosave.lv + "级");
        Show(true);
        if (isLevelUp)
        {
            gcom.GetTransition("shengji").Play(new PlayCompleteCallback(() =>
            {
                OpenOver();
            }));
            SetControllerState("c2", 1);
            oldNum.text = _oldSave.lv + "级";
            newNum.text = herosave.lv + "级";


        }
        else
        {
            // For a star-up, c3 is the old star minus one, so going from 3 to 4 stars uses state
            // 2; "star" and then "openAct" play before OpenOver.
            SetControllerState("c3", _oldSave.star - 1);
            gcom.GetTransition("star").Play(new PlayCompleteCallback(() =>
            {
                gcom.GetTransition("openAct").Play(new PlayCompleteCallback(() =>
                {
                    OpenOver();
                }));

            }));
            SetControllerState("c2", 0);
            oldNum.text = _oldSave.star + "星";
            newNum.text = herosave.star + "星";
        }

        SetControllerState("quality", (int)heroInfo.quality);

        // New attributes pass the old level as an extra argument; the old attributes below are
        // computed without it.
        Attribute newAtt = GameManager.GetInstance().GetHeroAttribute(herosave.id, herosave.lv, herosave.star, true, null, _oldSave.lv);

        gcom.GetChild("step").asCom.GetController("c1").selectedIndex = _oldSave.star;
        lifeTextNow.text = newAtt.maxhp.ToString();
        attTextNow.text = newAtt.att.ToString();
        defTextNow.text = newAtt.def.ToString();
        moveTextNow.text = newAtt.def2.ToString();

        // Gives all four new-value fields the widest width. Sorting is ascending, so index 3 holds
        // the largest value; for example, widths 40, 62, 55 and 48 all become 62.
        List<float> widthList = new List<float>();
        widthList.Add(lifeTextNow.asTextField.width);
        widthList.Add(attTextNow.asTextField.width);
        widthList.Add(defTextNow.asTextField.width);
        widthList.Add(moveTextNow.asTextField.width);
        widthList.Sort();
        lifeTextNow.asTextField.width = widthList[3];
        attTextNow.asTextField.width = widthList[3];
        defTextNow.asTextField.width = widthList[3];
        moveTextNow.asTextField.width = widthList[3];


        GameObject g = null;
           
            // The hero prefab is loaded by hero id, and its Hero component is removed from this
            // display copy.
            g = GameObject.Instantiate(Resources.Load("sgry/hero0" + heroInfo.id)) as GameObject;
        UnityEngine.Object.Destroy(g.GetComponent<Hero>());

        SkeletonAnimation hero = g.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        hero.transform.localScale = new Vector3(100, 100, 100);

        GoWrapper gw = new GoWrapper(hero.gameObject);
        iconSprite.asGraph.SetNativeObject(gw);
        // Only after the skeleton child has been handed to the GoWrapper is the prefab root
        // destroyed; Unity applies Destroy at the end of the frame.
        UnityEngine.Object.Destroy(g);

        Attribute oldAtt = GameManager.GetInstance().GetHeroAttribute(_oldSave.id, _oldSave.lv, _oldSave.star, true, null);

        lifeText.text = oldAtt.maxhp.ToString();
        attText.text = oldAtt.att.ToString();
        defText.text = oldAtt.def.ToString();
        moveText.text = oldAtt.def2.ToString();

        // The power change is shown only for heroes where IsOnBattle is non-zero, as new fight
        // power minus old.
        if (GameManager.savedata.IsOnBattle(stageUpInfo.save.id) != 0)
        {
            PowerChangePanel.GetInstance().Refresh(newAtt.fightpower - oldAtt.fightpower);
        }

        talentopenlist.Clear();

        for (int i = 0; i < heroInfo.talentlist.Count; i++)
        {
            int unlocklv = GameManager.GetInstance().GetUnlockStar(i, heroInfo.quality);
            Debug.Log(" skill 判断：_oldLv：" + _oldSave.lv + " herosave.lv:" + herosave.lv + " unlocklv:" + unlocklv);
            if (_oldSave.star < unlocklv && herosave.star >= unlocklv)
            {

                Debug.Log("新技能开启 ~" + heroInfo.talentlist[i]);
                talentopenlist.Add(heroInfo.talentlist[i]);
            }
        }

        // Talent i counts as newly opened when it was closed at the old level and is open at the
        // new one; for example, old [true, false, false] and new [true, true, false] adds
        // talentlist[1].
        List<bool> oldStatList = GameManager.GetInstance().GetHeroTalentOpenStat(herosave.id, _oldSave.lv);
        List<bool> nowStatList = GameManager.GetInstance().GetHeroTalentOpenStat(herosave.id, herosave.lv);
        talentopenlist.Clear();
        for (int i = 0; i < oldStatList.Count; i++)
        {
            if (!oldStatList[i] && nowStatList[i])
            {
                talentopenlist.Add(heroInfo.talentlist[i]);
            }
        }
    }

    /// <summary>
    /// Shows the talents one at a time: each UnlockSkAndTaPanel callback removes the shown talent,
    /// closes that panel and recurses on the rest, stopping when the list is empty.
    /// </summary>
    private void showOpenTalent(List<int> _talentopenlist)
    {
        if (_talentopenlist.Count > 0)
        {
            UnlockSkAndTaPanel.GetInstance().Refresh(herosave, _talentopenlist[0], 2, () =>
             {
                 _talentopenlist.RemoveAt(0);
                 UnlockSkAndTaPanel.GetInstance().Close();
                 showOpenTalent(_talentopenlist);
             });
        }
    }

    static HeroUpPanel _instance;
    public static HeroUpPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new HeroUpPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Show(true) blocks touch until OpenOver. Show(false) unregisters, unloads the package and
    /// disposes, then calls CheckGuide while Guide03 reports the guide as not over.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("heroget") == null)
            {
                UIPackage.AddPackage("ui/heroget");
            }
            GComponent r = UIPackage.CreateObject("heroget", "HeroUpPanel").asCom;
            GRoot.inst.AddChild(r);
            Init(r);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
            control.StopReceivingTouch = true;
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            if (UIPackage.GetByName("heroget") != null)
            {
                UIPackage.RemovePackage("ui/heroget");
            }
            Dispose();

            if (!Guide03.GetInstance().guideOver)
            {
                GameManager.GetInstance().CheckGuide();
            }
        }

    }

}
/// <summary>
/// Pairs a hero's save after a change with its save from before; this pair is Refresh's input.
/// </summary>
public struct HeroStageUpInfo
{
    public HeroSave save;
    public HeroSave oldSave;
    public HeroStageUpInfo(HeroSave _save, HeroSave _oldSave)
    {
        this.save = _save;
        this.oldSave = _oldSave;
    }
}
