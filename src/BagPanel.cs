/*
 * Bag over the main menu, in four pages (controller c1, tab buttons tab0..tab3): items (materials
 * and chests), hero pieces, divine-weapon pieces and divine weapons. An item opens BagDetailPanel
 * (sell, open chests, view the hero) or EquipPanel; BagDetailPanel opens chests through OpenChest.
 * New pieces light the red points of their pages.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BagPanel : GPanelBase
{
    /// <summary>
    /// Single shared panel; GetInstance creates it on first use, and Show builds and disposes its
    /// FairyGUI component.
    /// </summary>
    private static BagPanel _instance;
    private ControlUITVG control;
    private GList itemList;
    /// <summary>
    /// The four tab buttons in order tab0..tab3; Refresh reads entries 1 and 2 for the hero-piece
    /// and weapon-piece red points.
    /// </summary>
    private List<GObject> tablist = new List<GObject>();
    /// <summary>
    /// Item wrappers of the current page, kept so Refresh can dispose all of them before it builds
    /// the next list.
    /// </summary>
    private List<GPanelBase> itemlist = new List<GPanelBase>();
    /// <summary>
    /// 0 items, 1 hero pieces, 2 divine-weapon pieces; any other value, such as 3, goes to the
    /// default case and lists divine weapons.
    /// </summary>
    private int page;
    public bool heroPieceRedPoint;
    public bool equipPieceRedPoint;

    public static BagPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BagPanel();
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
        itemList = c.GetChild("itemList").asList;
        tablist.Clear();
        for (int i = 0; i < 4; i++)
        {
            // Copies the loop index so each tab's lambda keeps its own page; capturing i would
            // leave every tab on 4.
            int p = i;
            GObject tab = c.GetChild("tab" + i);
            tab.onClick.Add(() => ChangePage(p));
            tablist.Add(tab);
        }
        // After a child panel returns, the bag is shown again and rebuilt, so sold or opened
        // counts appear at once.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            Refresh();
        };
        AccountUI account = new AccountUI();
        account.Init(c.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
    }

    public void Open()
    {
        // Opening always starts on the items page, whatever page was shown last.
        page = 0;
        Show(true);
        Refresh();
    }

    private void ChangePage(int p)
    {
        page = p;
        Refresh();
    }

    private void Refresh()
    {
        SetControllerState("c1", page);
        // The page being viewed clears its own flag before the tab dots are set, so the dot goes
        // out on the tab just opened.
        if (page == 1)
        {
            heroPieceRedPoint = false;
        }
        else if (page == 2)
        {
            equipPieceRedPoint = false;
        }
        tablist[1].asCom.GetController("redpoint").selectedIndex = heroPieceRedPoint ? 1 : 0;
        tablist[2].asCom.GetController("redpoint").selectedIndex = equipPieceRedPoint ? 1 : 0;

        // Old rows are removed from the list and their wrappers disposed before new ones are made,
        // so nothing from the previous page is left.
        itemList.RemoveChildren();
        for (int i = 0; i < itemlist.Count; i++)
        {
            itemlist[i].Dispose();
        }
        itemlist.Clear();
        // Navigation order for the remote: the four tabs first, then one button per item in
        // display order, as Add appends them.
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < tablist.Count; i++)
        {
            btns.Add(UIManager.GetInstance().AddTvBtnG(tablist[i]));
        }
        SaveData save = GameManager.savedata;
        switch (page)
        {
            case 0:
                for (int i = 0; i < save.chestsaves.Count; i++)
                {
                    // Stacks with count 0 are skipped, so an item sold or opened to zero leaves
                    // the list; chests come before materials on this page.
                    if (save.chestsaves[i].count > 0)
                    {
                        ChestItem item = new ChestItem();
                        item.Init(NewItem());
                        item.Refresh(save.chestsaves[i]);
                        // item is declared inside the loop, so each closure opens the detail view
                        // for its own entry.
                        item.onclick = () => BagDetailPanel.GetInstance().Refresh(item.chestsave);
                        Add(item, item.tvbtnG, btns);
                    }
                }
                for (int i = 0; i < save.materialsaves.Count; i++)
                {
                    if (save.materialsaves[i].count > 0)
                    {
                        MaterialItem item = new MaterialItem();
                        item.Init(NewItem());
                        item.Refresh(save.materialsaves[i]);
                        item.onclick = () => BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.Material, item.materialsave.id, item.materialsave.count));
                        Add(item, item.tvbtnG, btns);
                    }
                }
                break;
            case 1:
                for (int i = 0; i < save.heropiecesaves.Count; i++)
                {
                    if (save.heropiecesaves[i].count > 0)
                    {
                        HeroItem item = new HeroItem();
                        item.Init(NewItem());
                        item.Refresh(save.heropiecesaves[i]);
                        item.onchoose = () => { };
                        item.onclick = () => BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.HeroPiece, item.piecesave.id, item.piecesave.count));
                        Add(item, item.tvbtnG, btns);
                    }
                }
                break;
            case 2:
                for (int i = 0; i < save.equippiecesaves.Count; i++)
                {
                    if (save.equippiecesaves[i].count > 0)
                    {
                        EquipItem item = new EquipItem();
                        item.Init(NewItem());
                        item.Refresh(save.equippiecesaves[i]);
                        item.onclick = () => BagDetailPanel.GetInstance().Refresh(new Reward(RewardType.EquipPiece, item.piecesave.id, item.piecesave.count));
                        Add(item, item.tvbtnG, btns);
                    }
                }
                break;
            default:
                // Divine weapons have no count filter: every entry from GetEquipSaveList gets a
                // row and opens EquipPanel.
                List<EquipSave> equips = save.GetEquipSaveList();
                for (int i = 0; i < equips.Count; i++)
                {
                    EquipItem item = new EquipItem();
                    item.Init(NewItem());
                    item.Refresh(equips[i]);
                    item.onclick = () => EquipPanel.GetInstance().Refresh(item.equipsave);
                    Add(item, item.tvbtnG, btns);
                }
                break;
        }
        control.refreshButtonsTable(btns, btns.Count, 4, 0, 1, 0);
        // The empty controller switches to 1 only when no row was added on this page.
        SetControllerState("empty", itemlist.Count == 0 ? 1 : 0);
    }

    private GComponent NewItem()
    {
        // The row is added to the list when created, so display order follows the loops above.
        return itemList.AddChild(UIPackage.CreateObject("bag", "BagItem")).asCom;
    }

    /// <summary>
    /// Keeps itemlist and the navigation list in step for every row.
    /// </summary>
    private void Add(GPanelBase item, TVBtnG btn, List<TVBtnG> btns)
    {
        itemlist.Add(item);
        btns.Add(btn);
    }

    /// <summary>
    /// 打开count个宝箱：1个逐个展示奖励，10个用宝箱展示面板
    /// </summary>
    public void OpenChest(ChestInfo info, int count)
    {
        // Rewards are rolled before either display, so one list feeds both the single display and
        // the chest display.
        List<Reward> rewards = RollChest(info, count);
        if (count == 1)
        {
            ShowAllRewardManager.GetInstance().BeginShow(rewards);
        }
        else
        {
            ShowChestPanel.GetInstance().Refresh(rewards);
        }
        // The bag is rebuilt only while its component exists, so chest counts refresh when the bag
        // is open and nothing is drawn when it is closed.
        if (transform != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// 每个宝箱开出一份奖励：铜钱宝箱为count范围内的铜钱，神兵碎片和材料宝箱从equip中随机一种，数量在count范围内
    /// </summary>
    private List<Reward> RollChest(ChestInfo info, int count)
    {
        List<Reward> rewards = new List<Reward>();
        for (int i = 0; i < count; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so +1 makes count[1]
            // reachable; count [5,10] gives 5 to 10.
            int num = UnityEngine.Random.Range(info.count[0], info.count[1] + 1);
            // Each chest rolls on its own: opening 10 chests makes 10 separate rewards.
            if (info.chestType == ChestType.Coin)
            {
                rewards.Add(new Reward(RewardType.Coin, 0, num));
            }
            else
            {
                // Any non-coin chest picks one id from equip with equal chance; types other than
                // EquipPiece give Material rewards.
                int id = info.equip[UnityEngine.Random.Range(0, info.equip.Count)];
                rewards.Add(new Reward(info.chestType == ChestType.EquipPiece ? RewardType.EquipPiece : RewardType.Material, id, num));
            }
        }
        return rewards;
    }

    public override void Show(bool b)
    {
        // The component is built on demand from the bag package whenever it is missing, such as
        // after the last hide disposed it.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/bag");
            GComponent c = UIPackage.CreateObject("bag", "BagPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIManager.GetInstance().RefreshAccount();
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // Hiding releases everything: the component is disposed and the package unloaded, so
            // the next Show builds from scratch; main menu red points are then redrawn.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            itemlist.Clear();
            Dispose();
            UIPackage.RemovePackage("ui/bag");
            MainMenu.GetInstance().RefreshRedPoint();
        }
    }
}
