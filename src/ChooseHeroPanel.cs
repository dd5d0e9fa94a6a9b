/*
 * Hero picker. RefreshByTeam lists the heroes for a team slot (TeamPanel.ClickHero receives the
 * choice); RefreshByMissionSend lists them for a country mission and RefreshByTrain for a training
 * slot (the callback receives the hero id). Focusing a hero (ChooseHeroBtn) scrolls to it and
 * shows its details.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ChooseHeroPanel : GPanelBase
{
    private static ChooseHeroPanel _instance;
    private ControlUITVG control;
    private GList heroList;
    /// <summary>
    /// Created once with the singleton; Init binds it to the newly created component after each
    /// rebuild.
    /// </summary>
    private HeroDetail detail = new HeroDetail();
    /// <summary>
    /// At most one of missionAct and trainAct is set. ClickHero checks trainAct first, then
    /// missionAct, and with neither set it treats the pick as a team slot.
    /// </summary>
    private Action<int> missionAct;
    private Action<int> trainAct;
    /// <summary>
    /// Kept only in mission mode, so ClickHero can reject heroes already in that mission's team.
    /// </summary>
    private CountryMissionSave missionsave;
    public List<ChooseHeroBtn> btnlist = new List<ChooseHeroBtn>();

    public static ChooseHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ChooseHeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        heroList = c.GetChild("heroList").asList;
        detail.Init(c.GetChild("detail").asCom);
    }

    /// <summary>
    /// 布阵选择武将，heroid为该位置当前的武将
    /// </summary>
    public void RefreshByTeam(int posid, int heroid)
    {
        // Clearing both callbacks routes ClickHero to TeamPanel.
        missionAct = null;
        trainAct = null;
        missionsave = null;
        List<HeroSave> list = new List<HeroSave>();
        // The hero already in the slot is left out; if no hero has that id, every hero is listed.
        for (int i = 0; i < GameManager.savedata.herolist.Count; i++)
        {
            if (GameManager.savedata.herolist[i].id != heroid)
            {
                list.Add(GameManager.savedata.herolist[i]);
            }
        }
        list.Sort(new HeroComparerTeam());
        Refresh(list, ChooseHeroType.TEAM);
        if (!Guide02.GetInstance().guideOver)
        {
            Guide02.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 主公府任务选择武将
    /// </summary>
    public void RefreshByMissionSend(Action<int> act, CountryMissionSave save)
    {
        missionAct = act;
        missionsave = save;
        trainAct = null;
        // The sort works on a copy, so the order of the saved hero list is left unchanged.
        List<HeroSave> list = new List<HeroSave>(GameManager.savedata.herolist);
        list.Sort(new HeroComparerMissionSend(save.GetInfo().heroCamp));
        Refresh(list, ChooseHeroType.MISSION);
        if (!GuideCountry.GetInstance().guideOver)
        {
            GuideCountry.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 训练营选择武将：未满级且不在训练中的武将
    /// </summary>
    public void RefreshByTrain(Action<int> act)
    {
        missionAct = null;
        missionsave = null;
        trainAct = act;
        // Keeps only heroes below HeroMaxLevel and not already training.
        List<HeroSave> list = GameManager.savedata.herolist.FindAll(p => p.lv < GameManager.GetInstance().HeroMaxLevel && !GameManager.savedata.IsOnTrain(p.id));
        list.Sort(new HeroComparerTrain());
        Refresh(list, ChooseHeroType.TRAIN);
    }

    private void Refresh(List<HeroSave> list, ChooseHeroType type)
    {
        // Show comes first so that heroList and control exist before the list is rebuilt.
        Show(true);
        heroList.RemoveChildren();
        // The wrappers from the previous listing are disposed before the list is filled again.
        for (int i = 0; i < btnlist.Count; i++)
        {
            btnlist[i].Dispose();
        }
        btnlist.Clear();
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < list.Count; i++)
        {
            GComponent item = heroList.AddChild(UIPackage.CreateObject("choosehero", "ChooseHeroBtn")).asCom;
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
            ChooseHeroBtn btn = new ChooseHeroBtn();
            btn.Init(item);
            // Index is 1-based; ChooseHero subtracts one to get the list position to scroll to.
            btn.Index = i + 1;
            btn.Refresh(list[i], type);
            btnlist.Add(btn);
        }
        // Four columns, with focus starting at x=1, the second hero, clamped to 0 when only one
        // hero is listed; the detail pane, however, starts on list[0].
        control.refreshButtonsTable(btns, btns.Count, 4, 0, 1, 0);
        if (list.Count > 0)
        {
            detail.Refresh(list[0].id, true);
        }
        // Controller page 1 is the empty state.
        SetControllerState("c1", list.Count == 0 ? 1 : 0);
    }

    /// <summary>
    /// 选中武将：滚动到该武将并显示详情
    /// </summary>
    public void ChooseHero(int index, bool anim, int heroid)
    {
        heroList.ScrollToView(index - 1, anim, false);
        detail.Refresh(heroid, false);
    }

    public void ClickHero(HeroSave save)
    {
        // A hero on a country mission is refused in every mode, before any callback is used.
        if (GameManager.savedata.IsOnCountryMission(save.id))
        {
            NoticePanel.GetInstance().Refresh("该武将正在执行任务", false);
            return;
        }
        if (trainAct != null)
        {
            // The callback is copied to a local and runs after Close, so whatever it opens comes
            // after this panel is removed.
            Action<int> act = trainAct;
            Close();
            act(save.id);
        }
        else if (missionAct != null)
        {
            if (missionsave.heroIdList.Contains(save.id))
            {
                NoticePanel.GetInstance().Refresh("该武将已在队伍中", false);
                return;
            }
            Action<int> act = missionAct;
            Close();
            act(save.id);
            if (!GuideCountry.GetInstance().guideOver)
            {
                GuideCountry.GetInstance().Show(true);
            }
        }
        else
        {
            Close();
            TeamPanel.GetInstance().ClickHero(save.id);
            if (!Guide02.GetInstance().guideOver)
            {
                Guide02.GetInstance().Show(true);
            }
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/choosehero");
            GComponent c = UIPackage.CreateObject("choosehero", "ChooseHeroPanel").asCom;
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
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // The wrappers are dropped here without being disposed; the package is removed only
            // after Dispose.
            btnlist.Clear();
            Dispose();
            UIPackage.RemovePackage("ui/choosehero");
        }
    }
}
