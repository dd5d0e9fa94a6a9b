/*
 * class HeroPanel (this file is HeroPanelMain.cs because HeroPanel.cs already holds HeroIcon,
 * FixedEquipItem, SkillItem and the other hero-screen items). The hero screen: the owned heroes
 * (HeroIcon list) and, for the chosen one, HeroDetail, the basic equipment (FixedEquipItem ->
 * FixedEquipPanel), the divine weapon (EquipPanel / ChangeEquipPanel), skills, talents and fates.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class HeroPanel : GPanelBase
{
    private static HeroPanel _instance;
    private ControlUITVG control;
    private GList heroList;
    /// <summary>
    /// Created once with the panel object, but bound to a new component on each Init, because
    /// Show(false) disposes the UI.
    /// </summary>
    private HeroDetail detail = new HeroDetail();
    private List<HeroIcon> iconlist = new List<HeroIcon>();
    /// <summary>
    /// Holds one item per fixedequipN child found in Init. OpenByBackType indexes it with
    /// backEquipIndex - 1.
    /// </summary>
    public List<FixedEquipItem> fixedlist = new List<FixedEquipItem>();
    private List<SkillItem> skilllist = new List<SkillItem>();
    private List<TalentItem> talentlist = new List<TalentItem>();
    private List<FateItem> fatelist = new List<FateItem>();
    /// <summary>
    /// Show(false) resets nowIcon but not this id, so the next RefreshList chooses the same hero
    /// again.
    /// </summary>
    private int nowHeroId;
    public HeroIcon nowIcon;
    /// <summary>
    /// Public so GuideTreasure can point its hand at the divine weapon slot.
    /// </summary>
    public GObject equipBtn;

    /// <summary>
    /// 返回时打开的装备：1-6 基础装备，0 神兵
    /// </summary>
    public int backEquipIndex;

    public static HeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new HeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        heroList = c.GetChild("heroList").asList;
        detail.Init(c.GetChild("detail").asCom);
        equipBtn = c.GetChild("equipBtn");
        equipBtn.onClick.Add(EquipBtn);
        GObject changebtn = c.GetChild("changeBtn");
        // The second argument tells ChangeEquipPanel whether the current hero already wears a
        // divine weapon.
        changebtn.onClick.Add(() => ChangeEquipPanel.GetInstance().open(nowHeroId, GameManager.savedata.GetEquipSaveByHero(nowHeroId) != null));

        // Init runs each time Show rebuilds the component, so items bound to the previous
        // component are dropped first.
        fixedlist.Clear();
        skilllist.Clear();
        talentlist.Clear();
        fatelist.Clear();
        // Children fixedequip1, fixedequip2 and so on are bound until the first missing name. Six
        // children give six items; a gap at fixedequip4 would stop at three.
        for (int i = 1; c.GetChild("fixedequip" + i) != null; i++)
        {
            FixedEquipItem item = new FixedEquipItem();
            item.Init(c.GetChild("fixedequip" + i).asCom);
            fixedlist.Add(item);
        }
        for (int i = 1; c.GetChild("skill" + i) != null; i++)
        {
            SkillItem item = new SkillItem();
            // skillindex and talentindex are zero based, while the child names start at 1.
            item.skillindex = i - 1;
            item.Init(c.GetChild("skill" + i).asCom);
            skilllist.Add(item);
        }
        for (int i = 1; c.GetChild("talent" + i) != null; i++)
        {
            TalentItem item = new TalentItem();
            item.talentindex = i - 1;
            item.Init(c.GetChild("talent" + i).asCom);
            talentlist.Add(item);
        }
        for (int i = 1; c.GetChild("fate" + i) != null; i++)
        {
            FateItem item = new FateItem();
            item.Init(c.GetChild("fate" + i).asCom);
            fatelist.Add(item);
        }
        // Runs when a panel above returns to this one. It makes the screen visible again and
        // redraws the current hero, so changes made there show up.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            RefreshHero();
        };

        // Each Init adds a new AccountUI to UIManager.accountlist, so RefreshAccount also updates
        // this panel's account bar.
        AccountUI account = new AccountUI();
        account.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
    }

    public void Open()
    {
        Show(true);
        RefreshList();
        // Guide03 takes priority, and GuideTreasure is offered only once Guide03 is over. Each
        // guide's Show(true) does nothing when that guide cannot start.
        if (!Guide03.GetInstance().guideOver)
        {
            Guide03.GetInstance().Show(true);
        }
        else if (!GuideTreasure.GetInstance().guideOver)
        {
            GuideTreasure.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// 战斗返回：回到上次的武将和装备，再打开材料获取面板
    /// </summary>
    public void OpenByBackType()
    {
        Show(true);
        RefreshList();
        // A value above 0 clicks that basic slot again before FixedEquipPanel reopens. For
        // example, 3 clicks fixedlist[2].
        if (backEquipIndex > 0)
        {
            fixedlist[backEquipIndex - 1].OnClick();
            FixedEquipPanel.GetInstance().OpenByBackType();
        }
        else
        {
            EquipSave equip = GameManager.savedata.GetEquipSaveByHero(nowHeroId);
            if (equip != null)
            {
                EquipPanel.GetInstance().Refresh(equip);
                EquipPanel.GetInstance().OpenByBackType();
            }
        }
    }

    private void RefreshList()
    {
        // Old icons are disposed and the list is rebuilt from the save each time, so heroes gained
        // since the last refresh appear.
        heroList.RemoveChildren();
        for (int i = 0; i < iconlist.Count; i++)
        {
            iconlist[i].Dispose();
        }
        iconlist.Clear();
        nowIcon = null;
        // A copy is sorted, so GameManager.savedata.herolist keeps its own order.
        List<HeroSave> saves = new List<HeroSave>(GameManager.savedata.herolist);
        saves.Sort(new HeroComparerTeamAlreadyHave());
        List<TVBtnG> btns = new List<TVBtnG>();
        HeroIcon choose = null;
        for (int i = 0; i < saves.Count; i++)
        {
            HeroIcon icon = new HeroIcon();
            // Index is 1-based; ChooseIcon subtracts 1 when scrolling the list.
            icon.Index = i + 1;
            icon.Init(heroList.AddChild(UIPackage.CreateObject("hero", "HeroIcon")).asCom);
            icon.Refresh(saves[i]);
            icon.onchoose = () => ChooseIcon(icon);
            icon.onclick = () =>
            {
                control.ChangeChooseBtn(icon.tvbtnG);
                ChooseIcon(icon);
            };
            btns.Add(icon.tvbtnG);
            iconlist.Add(icon);
            // choose starts as the first sorted hero and is replaced by the one whose id equals
            // nowHeroId. If that hero is gone, the first stays chosen; an empty list leaves choose
            // null and nothing is selected.
            if (choose == null || saves[i].id == nowHeroId)
            {
                choose = icon;
            }
        }
        for (int i = 0; i < fixedlist.Count; i++)
        {
            btns.Add(UIManager.GetInstance().AddTvBtnG(fixedlist[i].gcom));
        }
        btns.Add(UIManager.GetInstance().AddTvBtnG(equipBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("changeBtn")));
        control.refreshButtonsTable(btns, btns.Count, 1, 0, 1, 0);
        if (choose != null)
        {
            control.ChangeChooseBtn(choose.tvbtnG);
            ChooseIcon(choose);
        }
    }

    private void ChooseIcon(HeroIcon icon)
    {
        // Choosing the current icon again returns early, so its animation and the detail redraw
        // are not restarted.
        if (nowIcon == icon)
        {
            return;
        }
        if (nowIcon != null && nowIcon.chooseTween != null)
        {
            // Kill(true) completes the previous icon's choose tween before the new icon animates.
            nowIcon.chooseTween.Kill(true);
        }
        nowIcon = icon;
        nowHeroId = icon.herosave.id;
        heroList.ScrollToView(icon.Index - 1, true, false);
        icon.ChooseAniPing();
        RefreshHero();
    }

    /// <summary>
    /// 刷新当前武将的详情、装备、技能、天赋和缘分
    /// </summary>
    private void RefreshHero()
    {
        HeroSave save = GameManager.savedata.GetHeroSave(nowHeroId);
        // If the hero is no longer in the save, the screen is left as it was.
        if (save == null)
        {
            return;
        }
        HeroInfo info = save.GetInfo();
        detail.Refresh(save.id, false);
        nowIcon.Refresh(save);
        RefreshFixedEquip(true);
        RefreshEquip();
        for (int i = 0; i < skilllist.Count; i++)
        {
            // Slots past the hero's own lists get id 0. A skill slot unlocks once save.star
            // reaches GetUnlockStar for that slot and quality; talents use save.lv against
            // GetUnlockLv in the same way.
            int skillid = i < info.skilllist.Count ? info.skilllist[i] : 0;
            skilllist[i].Refresh(info.quality, skillid, save.star >= GameManager.GetInstance().GetUnlockStar(i, info.quality));
        }
        for (int i = 0; i < talentlist.Count; i++)
        {
            int talentid = i < info.talentlist.Count ? info.talentlist[i] : 0;
            talentlist[i].Refresh(info.quality, talentid, save.lv >= GameManager.GetInstance().GetUnlockLv(i));
        }
        for (int i = 0; i < fatelist.Count; i++)
        {
            fatelist[i].Refresh(save.id, i < info.fatelist.Count ? info.fatelist[i] : 0);
        }
    }

    public void RefreshFixedEquip(bool redpoint)
    {
        HeroSave save = GameManager.savedata.GetHeroSave(nowHeroId);
        for (int i = 0; i < fixedlist.Count; i++)
        {
            // Items past the hero's fixedequiplist count are hidden but still refreshed. For
            // example, a hero with 4 basic items hides items 5 and 6.
            fixedlist[i].gcom.visible = i < save.GetInfo().fixedequiplist.Count;
            fixedlist[i].Refresh(save, i, redpoint);
        }
    }

    private void RefreshEquip()
    {
        EquipSave equip = GameManager.savedata.GetEquipSaveByHero(nowHeroId);
        if (equip == null)
        {
            // With no divine weapon, the slot shows no icon, placeholder text and quality page 0.
            equipBtn.icon = string.Empty;
            equipBtn.text = "未装备";
            equipBtn.asCom.GetController("quality").selectedIndex = 0;
        }
        else
        {
            EquipInfo info = equip.GetInfo();
            equipBtn.icon = "ui://Lib/" + info.icon;
            equipBtn.text = info.name;
            // The quality enum value selects the frame's controller page directly.
            equipBtn.asCom.GetController("quality").selectedIndex = (int)info.quality;
        }
    }

    /// <summary>
    /// 神兵栏：已装备时打开神兵升级，否则选择神兵
    /// </summary>
    public void EquipBtn()
    {
        // Clicking this slot sets the return target to the divine weapon, so OpenByBackType later
        // reopens EquipPanel for the hero's weapon.
        backEquipIndex = 0;
        EquipSave equip = GameManager.savedata.GetEquipSaveByHero(nowHeroId);
        if (equip == null)
        {
            ChangeEquipPanel.GetInstance().open(nowHeroId, false);
        }
        else
        {
            EquipPanel.GetInstance().Refresh(equip);
        }
    }

    public void EquipChangedRefresh()
    {
        RefreshHero();
        UIManager.GetInstance().RefreshAccount();
    }

    public void FixedChangedRefresh()
    {
        RefreshHero();
        UIManager.GetInstance().RefreshAccount();
    }

    /// <summary>
    /// 显示装备变化带来的战力变化
    /// </summary>
    public void ShowAttributeChange(Attribute before, Attribute after)
    {
        RefreshHero();
        // Only the difference is passed. For example, fightpower 1200 before and 1350 after passes
        // 150.
        PowerChangePanel.GetInstance().Refresh(after.fightpower - before.fightpower);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("hero") == null)
            {
                UIPackage.AddPackage("ui/hero");
            }
            GComponent c = UIPackage.CreateObject("hero", "HeroPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // MainMenu stays hidden while this screen is shown.
            MainMenu.GetInstance().gcom.visible = false;
            UIManager.GetInstance().RefreshAccount();
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // The package is removed after Dispose, so the next Show(true) adds it again before
            // creating the panel.
            iconlist.Clear();
            nowIcon = null;
            Dispose();
            UIPackage.RemovePackage("ui/hero");
        }
    }
}
