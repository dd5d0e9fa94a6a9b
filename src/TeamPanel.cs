/*
 * Drives the team formation screen as a singleton. Show builds the view, and Init turns each child
 * of the team group into a TeamBtn whose slot id comes from GameManager.selfpos. OnClick records
 * currentposid for a clicked slot and opens a choice dialog, the hero picker or the special hero
 * panel. The actions passed to those screens change the save data, report the fight power change
 * and call RefreshAll. Slot ids 1 to 6 are heroes kept in teamlist, and ids above 6 are special
 * heroes at index posid - 6.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using FairyGUI;

public class TeamPanel : GPanelBase
{

    private static TeamPanel _instance;
    /// <summary>
    /// Allows the cheaper level-up offer only once per opening of the screen; Show(true) sets it
    /// back to true.
    /// </summary>
    private bool canQuickFlag = true;

    public System.Collections.Generic.List<TeamBtn> btnlist = new System.Collections.Generic.List<TeamBtn>();
    public ControlUITVG control;
    public HeroDetail heropaneldetail = new HeroDetail();
    /// <summary>
    /// The hero last shown in the detail panel, or 0 while the panel is slid out. RefreshAttribute
    /// uses it to skip repeated refreshes and to decide when to slide the panel in.
    /// </summary>
    private int heroidOld;
    /// <summary>
    /// The slot chosen by the last OnClick; every later dialog action works on this slot.
    /// </summary>
    private int currentposid;
    private int currentheroid;
    /// <summary>
    /// The running slide tween of the detail panel, killed before a new one starts.
    /// </summary>
    private GTweener tweener;

    public TeamPanel()
    {
    }

    public static TeamPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TeamPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // Clears buttons left from an earlier view so that no slot is listed twice.
        this.btnlist.Clear();
        this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        this.control.backBtn = UIManager.GetInstance().AddTvBtnG(backbtn);
        List<TVBtnG> list = new List<TVBtnG>();
        GGroup group = this.gcom.GetChild("teamgroup").asGroup;
        int n = this.gcom.numChildren;
        int m = 1;
        // Walks the children in display order. The m-th child in the team group becomes slot
        // selfpos[m - 1], so selfpos needs at least as many entries as the group has children.
        for (int i = 0; i < n; i++)
        {
            //添加按钮的操作
            GObject item = this.gcom.GetChildAt(i);
            if (item.group == group)
            {
                list.Add(UIManager.GetInstance().AddTvBtnG(item));
                TeamBtn teamBtn = new TeamBtn();
                teamBtn.posid = GameManager.selfpos[m - 1];
                teamBtn.Init(item.asCom);
                m++;
                this.btnlist.Add(teamBtn);
            }
        }
        this.heropaneldetail.Init(this.gcom.GetChild("detailsui").asCom);
        AccountUI account = new AccountUI();
        account.Init(this.gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
        // Lays the slots out three per row; for example, nine slots give three rows.
        this.control.refreshButtonsTable(list, list.Count, 3, list.Count / 3, 2, 1);
        // Returning from another panel redraws all slots.
        this.control.onPanelBack = RefreshAll;
    }

    private void ChooseHero()
    {
        ChooseHeroPanel.GetInstance().RefreshByTeam(this.currentposid, this.currentheroid);
    }

    public void ClickHero(int heroid)
    {
        // Power is sampled before and after the move; for example, 1000 before and 1200 after
        // reports +200.
        int old = GameManager.GetInstance().GetFightPower();
        // Takes the hero off any slot it already held, so one hero never stands in two slots. A
        // positive result is the slot it left.
        int posid = GameManager.savedata.SetHeroOffByHero(heroid);
        if (posid > 0)
        {
            RefreshAll();
        }
        GameManager.savedata.SetHeroOn(this.currentposid, heroid, false);
        PowerChangePanel.GetInstance().Refresh((GameManager.GetInstance().GetFightPower() - old));
        RefreshAll();
        RefreshAttribute(heroid);
        CheckQuickLevelUp(heroid);
    }

    private void CheckQuickLevelUp(int heroid)
    {
        // The offer needs a hero that is not in training, not of Blue quality and below level 30,
        // and lv + upLevel must not pass the highest level in the team. With upLevel 5, a level 20
        // hero qualifies only if some fielded hero is level 25 or more. The hero just placed
        // counts toward that maximum.
        if (canQuickFlag && !GameManager.savedata.IsOnTrain(heroid))
        {
            int upLevel = StrongPanel.GetInstance().upLevel;
            HeroSave hero = GameManager.savedata.GetHeroSave(heroid);
            if (hero.GetInfo().quality != Quality.Blue && hero.lv < 30 && hero.lv + upLevel <= GetHighestLevelInTeam())
            {
                int price = GetQuickPrice(hero.lv, upLevel);
                // The preview save carries the raised level, and a copy of the current save goes
                // along as the before state.
                HeroSave newherosave = new HeroSave(hero.id, hero.lv + upLevel, hero.star);
                StrongPanel.GetInstance().Open(new HeroStageUpInfo(newherosave, new HeroSave(hero)), price);
                canQuickFlag = false;
            }
        }
    }

    //训练价格减半，但只能训练到上阵武将的最高等级
    private int GetQuickPrice(int lv, int upLevel)
    {
        // Half the normal training price from lv to lv + upLevel, rounded to the nearest ten with
        // 5 rounding up. For example, 250 halves to 125 and becomes 130, and 248 halves to 124 and
        // becomes 120. Integer division drops an odd unit first, so 251 also gives 125.
        int price = GameManager.localdata.GetTrainPrice(lv, lv + upLevel) / 2;
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~" + price);
        if (price - price / 10 * 10 >= 5)
        {
            price = (price / 10) * 10 + 10;
        }
        else
        {
            price = (price / 10) * 10;
        }
        return price;
    }

    private int GetHighestLevelInTeam()
    {
        // Zero entries are empty slots and are skipped, so an empty team gives 0.
        int junzhu = 0;
        for (int i = 0; i < GameManager.savedata.account.teamlist.Count; i++)
        {
            int _id = GameManager.savedata.account.teamlist[i];
            if (_id != 0)
            {
                HeroSave hero = GameManager.savedata.GetHeroSave(_id);
                if (hero.lv > junzhu)
                {
                    junzhu = hero.lv;
                }
            }
        }
        return junzhu;
    }

    private void HeroOff()
    {
        int old = GameManager.GetInstance().GetFightPower();
        // Empties the current slot; RefreshAttribute(0) then slides the detail panel out.
        GameManager.savedata.SetHeroOffByPos(currentposid);
        PowerChangePanel.GetInstance().Refresh((GameManager.GetInstance().GetFightPower() - old));
        RefreshAll();
        RefreshAttribute(0);
    }

    private void SpecialUp()
    {
        int old = GameManager.GetInstance().GetFightPower();

        // Special slots map to special hero index posid - 6, so slot 7 is index 1. A hero that is
        // already fielded opens its own panel, focused on it; otherwise it is simply fielded.
        if(GameManager.savedata.GetSpecialHeroSave(currentposid - 6).on)
        {
            SpecialHeroPanel.GetInstance().OpenImme();
            SpecialHeroPanel.GetInstance().RefreshFromTeam(currentposid - 6);
            SpecialHeroPanel.GetInstance().control.nowBtn.ChooseNow(true, false);
        }
        else
        {
            GameManager.savedata.SetSpecialHeroOn(currentposid - 6, true);
        }
        PowerChangePanel.GetInstance().Refresh((GameManager.GetInstance().GetFightPower() - old));
        RefreshAll();
    }

    private void SpecialDown()
    {
        // Takes the special hero in the current slot off the field without reporting a fight power
        // change.
        GameManager.savedata.SetSpecialHeroOn(currentposid - 6, false);
        RefreshAll();
    }

    public void OnClick(int posid)
    {
        currentposid = posid;
        if (posid > 6)
        {
            // While guide[1] is 0, the special slots are locked and only the unlock tip is shown.
            if (GameManager.savedata.account.guide[1] == 0)
            {
                NoticePanel.GetInstance().Refresh(GameManager.GetInstance().GetUnlockTips(UnlockModelType.SpecialHero, UnlockBuildingType.Daily, false));
            }
            else
            {
                SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(posid - 6);
                if (save != null)
                {//有英雄
                    // An owned but unfielded hero gets a dialog with only the up action, a
                    // relabelled up button and a grayed down button. A fielded hero gets both up
                    // and down.
                    if (!GameManager.savedata.GetSpecialHeroSave(currentposid - 6).on)
                    {//没上阵
                        DirChoosePanel.GetInstance().Refresh(() => SpecialUp(), null, null, null, posid - 6, DirChooseType.SPECIALHERO);
                        DirChoosePanel.GetInstance().gcom.GetChild("Up").text = "[color=#FFFFFF,#FFD500]上 阵[/color]";
                        DirChoosePanel.GetInstance().down.grayed = true;
                    }
                    else
                    {//上阵
                        DirChoosePanel.GetInstance().Refresh(() => SpecialUp(), () => SpecialDown(), null, null, posid - 6, DirChooseType.SPECIALHERO);
                    }
                }
                else
                {//没有英雄
                    // With no save for this index, the special hero panel opens on it directly.
                    SpecialHeroPanel.GetInstance().OpenImme();
                    SpecialHeroPanel.GetInstance().RefreshFromTeam(posid - 6);
                    SpecialHeroPanel.GetInstance().control.nowBtn.ChooseNow(true, false);

                }
            }
        }
        else
        {
            // Hero slots index teamlist from 1, so slot 1 reads teamlist[0]. An occupied slot
            // offers replace or remove, and an empty one goes straight to the hero picker.
            this.currentheroid = GameManager.savedata.account.teamlist[posid - 1];
            if (this.currentheroid > 0)
            {
                DirChoosePanel.GetInstance().Refresh(() => ChooseHero(), () => HeroOff(), null, null, this.currentheroid, DirChooseType.HERO);
            }
            else
            {
                ChooseHeroPanel.GetInstance().RefreshByTeam(this.currentposid, this.currentheroid);
            }
        }
    }

    public void RefreshAll()
    {
        this.gcom.visible = true;
        // A single check for the whole team decides whether empty slots may show their red point.
        bool canup = GameManager.GetInstance().CheckCanUpHero();
        for (int i = 0; i < this.btnlist.Count; i++)
        {
            this.btnlist[i].Refresh(canup);
        }
        UIManager.GetInstance().RefreshAccount();
    }

    /// <summary>
    /// Redraws only the slot with this id. Refresh runs with its default value, so that slot shows
    /// no red point.
    /// </summary>
    public void Refresh(int posid)
    {
        for (int i = 0; i < this.btnlist.Count; i++)
        {
            if (this.btnlist[i].posid == posid)
            {
                this.btnlist[i].Refresh();
            }
        }
    }

    public void RefreshAttribute(int heroid)
    {
        // Id 0 means no hero, so the detail panel slides to x 1188 over half a second. Kill(true)
        // first jumps any running slide to its end.
        if (heroid == 0)
        {
            heroidOld = heroid;
            if (tweener != null)
                tweener.Kill(true);
            tweener = this.heropaneldetail.gcom.TweenMoveX(1188, 0.5f);
        }
        else
        {
            // Nothing changes during guide control or for the same hero. Only a change from no
            // hero slides the panel in to x 803 before its content is refreshed.
            if (!UIControlG.IsOnGuideControl && heroidOld != heroid)
            {
                if (heroidOld == 0)
                {
                    if (tweener != null)
                        tweener.Kill(true);
                    if (!UIControlG.IsOnGuideControl)
                    {
                        tweener = this.heropaneldetail.gcom.TweenMoveX(803, 0.5f);
                    }
                }
                heroidOld = heroid;
                this.heropaneldetail.Refresh(heroid, true);
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/team");
            GComponent c = (GComponent)UIPackage.CreateObject("team", "TeamPanel");
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);
        if (b)
        {
            // Each opening allows the cheaper level-up offer again and treats the detail panel as
            // slid out.
            canQuickFlag = true;
            this.heroidOld = 0;
            this.RefreshAll();
            UIControlG.GetInstance().addUI(this);
            int[] teampos = GameManager.selfpos;
            // Focuses the first occupied team entry: for index i it finds j with selfpos[j] == i +
            // 1 and chooses button j + 1. For example, an empty teamlist[0] and a filled
            // teamlist[1] make it search selfpos for 2. An empty team leaves focus unchanged.
            for (int i = 0; i < GameManager.savedata.account.teamlist.Count; i++)
            {
                int heroid = GameManager.savedata.account.teamlist[i];
                if (heroid > 0)
                {
                    for (int j = 0; j < teampos.Length; j++)
                    {
                        if (teampos[j] == i + 1)
                        {
                            this.transform.GetComponent<ControlUITVG>().ChangeChooseBtn(j + 1);
                            break;
                        }
                    }
                    break;
                }
            }

            // Panels underneath are hidden while the screen is open and shown again on close; each
            // one is touched only if its transform exists.
            MainMenu.GetInstance().gcom.visible = false;
            if (SpecialHeroPanel.GetInstance().transform != null) SpecialHeroPanel.GetInstance().gcom.visible = false;
            if (ChooseDailyPanel.GetInstance().transform != null) ChooseDailyPanel.GetInstance().gcom.visible = false;
            if (LevelDetailPanel.GetInstance().transform != null) LevelDetailPanel.GetInstance().gcom.visible = false;
            if (ChooseLevelPanel.GetInstance().transform != null) ChooseLevelPanel.GetInstance().gcom.visible = false;
            if (HeroPanel.GetInstance().transform != null) HeroPanel.GetInstance().gcom.visible = false;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = false;
                EquipPanel.GetInstance().gcom.visible = false;
            }
        }
        else
        {
            if (tweener != null)
                tweener.Kill(true);
            // HeroPanel comes back only when FixedEquipPanel also exists.
            if (HeroPanel.GetInstance().transform != null && FixedEquipPanel.GetInstance().transform != null)
                HeroPanel.GetInstance().gcom.visible = true;
            if (ChooseDailyPanel.GetInstance().transform != null) ChooseDailyPanel.GetInstance().gcom.visible = true;
            if (ChooseLevelPanel.GetInstance().transform != null) ChooseLevelPanel.GetInstance().gcom.visible = true;
            if (SpecialHeroPanel.GetInstance().transform != null) SpecialHeroPanel.GetInstance().gcom.visible = true;
            if (LevelDetailPanel.GetInstance().transform != null) LevelDetailPanel.GetInstance().gcom.visible = true;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = true;
                EquipPanel.GetInstance().gcom.visible = true;
            }
            if (CountryFightDetailPanel.GetInstance().transform != null)
            {
                CountryFightDetailPanel.GetInstance().gcom.visible = true;
                CountryFightPanel.GetInstance().gcom.visible = true;
            }
            if (CountrySpecialFightPanel.GetInstance().transform != null)
            {
                CountrySpecialFightPanel.GetInstance().gcom.visible = true;
                CountryFightPanel.GetInstance().gcom.visible = true;
            }
            // Teardown closes the UI, unloads the team package and disposes the panel.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/team");
            this.Dispose();
        }
    }
}
