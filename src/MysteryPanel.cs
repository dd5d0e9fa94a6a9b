/*
 * Runs the mystery shop window: it builds eighteen item cells once, fills them from the saved
 * mystery-shop entries, and lets the player reroll those entries for free or for diamonds. Show
 * builds the UI on first use and loads the saved list through RefreshShop. RefreshShop stores the
 * list, asks save data to replace unwanted piece offers, sorts it, then redraws. A refresh
 * confirmed through a notice dialog goes to RefreshAction, which regenerates the list in save data
 * and feeds it back through RefreshShop. MysteryItemCompare sets the display order, with materials
 * placed after every other reward type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using UnityEngine.Events;

public class MysteryPanel : GPanelBase
{
    /// <summary>
    /// Number of shop cells created in Init; Refresh pairs each cell with the save entry at the
    /// same index.
    /// </summary>
    public int mysteryItemNum = 18;
    GList itemList;
    GObject updateBtn;
    GObject price;
    List<ShopSave> saveList;
    List<ItemShopIcon> shopiconList = new List<ItemShopIcon>();
    /// <summary>
    /// Backing field for GetInstance, created lazily on first call.
    /// </summary>
    static MysteryPanel _instance;
    
    public MysteryPanel()
    {
    }

    public static MysteryPanel GetInstance()
    {
        if (_instance == null)
            _instance = new MysteryPanel();

        return _instance;
    }

    /// <summary>
    /// Builds the window once: navigation buttons, the eighteen cells, the refresh button and the
    /// account bar.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        controlUITVG.backBtn = UIManager.GetInstance().AddTvBtnG(backbtn);

        List<TVBtnG> tvbtnlist = new List<TVBtnG>();

        updateBtn = gcom.GetChild("scaler").asCom.GetChild("updateBtn");
        price = gcom.GetChild("scaler").asCom.GetChild("price");
        TVBtnG tvbtnG = UIManager.GetInstance().AddTvBtnG(updateBtn);
        tvbtnG.noAniFlag = true;
        tvbtnG.AppointDownBtn = 0;
        updateBtn.onClick.Add(UpdateBtnAction);

        shopiconList.Clear();
        itemList = gcom.GetChild("scaler").asCom.GetChild("ItemList").asList;
        // The loop runs from 1 so each icon's Index is 1-based; the scroll callback subtracts 1 to
        // get the list's 0-based child index.
        for (int i = 1; i <= mysteryItemNum; i++)
        {
            GObject item = UIPackage.CreateObject("mystery", "MysteryShopItem");
            itemList.AddChild(item);
            TVBtnG tvbtng = UIManager.GetInstance().AddTvBtnG(item);
            tvbtnlist.Add(tvbtng);

            ItemShopIcon shopicon = new ItemShopIcon();
            shopicon.Index = i;
            // When navigation focus lands on a cell, the list scrolls so that cell is visible.
            tvbtng.tvonchoose = () =>
            {
                itemList.ScrollToView(shopicon.Index - 1, true, true);
            };

            shopicon.Init(item.asCom);

            item.asCom.displayObject.gameObject.name = "ItemShopIcon " + i;
            shopiconList.Add(shopicon);
            // After every third cell the refresh button's entry is appended, so 18 cells give 24
            // entries in a repeating pattern of three cells plus the refresh button.
            if (i % 3 == 0)
            {
                tvbtnlist.Add(tvbtnG);
            }
        }

        // The table is built from all 24 entries with a width of 4, which matches that
        // three-cells-plus-button grouping.
        controlUITVG.refreshButtonsTable(tvbtnlist, tvbtnlist.Count, 4);
        // Returning to this panel redraws it from the stored list without regenerating it.
        controlUITVG.onPanelBack = Refresh;


        AccountUI accountui = new AccountUI();
        accountui.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(accountui);
    }

    /// <summary>
    /// The refresh count sets the cost: at 0 the dialog's confirm calls RefreshAction directly with
    /// no charge; otherwise the cost is count × 5 diamonds, e.g. count 2 costs 10.
    /// </summary>
    void UpdateBtnAction()
    {
        if (GameManager.savedata.account.mysteryShopUpdate == 0)
        {
            NoticePanel.GetInstance().Refresh("是否刷新商品？\n（每日第一次免费）"
                                , true
                                , () =>
                                {
                                    RefreshAction();
                                }
                                , false
                                , false
                                , null);
        }
        else
        {
            int value = GameManager.savedata.account.mysteryShopUpdate * 5;
            NoticePanel.GetInstance().Refresh("是否花费" + GameManager.GetInstance().GetPictrue(RewardType.Diamond) + "X" + value + "刷新商品？"
                                , true
                                , BuyRefresh
                                , false
                                , false
                                , null);
        }    
    }

    /// <summary>
    /// Only refreshes when the money check for currency type 2 passes, at the same count × 5 price
    /// shown in the dialog.
    /// </summary>
    void BuyRefresh()
    {
        if (GameManager.GetInstance().IsMoneyEnough(2, GameManager.savedata.account.mysteryShopUpdate * 5))
        {
            RefreshAction();
        }
    }

    /// <summary>
    /// In internet mode a detected disconnect aborts the refresh before save data is touched.
    /// </summary>
    void RefreshAction()
    {
        if(GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
        {
            if(NetManager.IsDisconnected(true))
            {
                return;
            }
        }

        // The update flag is set before the shop is regenerated, and the new list is then shown
        // and confirmed to the player.
        GameManager.savedata.SetUpdateMysteryShop(true);
        List<ShopSave> tsaveList = GameManager.savedata.UpdateMysteryShop(false, false);
        RefreshShop(tsaveList);
        NoticePanel.GetInstance().Refresh("刷新成功", false);
    }

    /// <summary>
    /// CheckFull runs before the sort so that any replacement offers are ordered with the rest.
    /// </summary>
    public void RefreshShop(List<ShopSave> saveList)
    {
        this.saveList = saveList;
        CheckFull(saveList);
        this.saveList.Sort(new MysteryItemCompare());
        Refresh();
    }

    /// <summary>
    /// For each buyable equipment-piece or hero-piece offer whose target already has 5 stars, save
    /// data regenerates that slot; slot numbers are 1-based, so entry 0 is slot 1.
    /// </summary>
    void CheckFull(List<ShopSave> saveList)
    {
        for (int i = 0; i < saveList.Count; i++)
        {
            ShopSave ss = saveList[i];
            if (ss.canbuy)
            {
                ShopItemInfo ssinfo = GameManager.localdata.GetMysteryItemInfo(ss.infoID);
                if (ssinfo.rewardType == RewardType.EquipPiece)
                {
                    if (GameManager.savedata.GetEquipSave(ss.itemID) != null
                   && GameManager.savedata.GetEquipSave(ss.itemID).star == 5)
                    {
                        ss = GameManager.savedata.UpdateMysteryShopByID(i + 1, ssinfo);
                    }
                }
                else if (ssinfo.rewardType == RewardType.HeroPiece)
                {
                    if (GameManager.savedata.GetHeroSave(ss.itemID) != null
                   && GameManager.savedata.GetHeroSave(ss.itemID).star == 5)
                    {
                        ss = GameManager.savedata.UpdateMysteryShopByID(i + 1, ssinfo);
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty list leaves the cells as they were.
    /// </summary>
    void Refresh()
    {
        if (saveList.Count > 0)
        {
            for (int i = 0; i < shopiconList.Count; i++)
            {
                shopiconList[i].Refresh(saveList[i], ShopType.MysteryShop);
            }
        }

        // Once the player has refreshed at least once, controller c1 switches to the paid state
        // and the price label shows count × 5.
        if (GameManager.savedata.account.mysteryShopUpdate > 0)
        {
            gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 1;
            price.text = "" + GameManager.savedata.account.mysteryShopUpdate * 5;
        }
    }

    /// <summary>
    /// A missing component or transform means the window was disposed or never built, so the
    /// package is loaded and everything is rebuilt.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/mystery");
            GComponent com = UIPackage.CreateObject("mystery", "MysteryPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // Closing removes the window from the UI stack, disposes it and unloads the package,
            // so the next Show goes through the build path again.
            closeAct = () => { 
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();

                UIPackage.RemovePackage("ui/mystery");
            };
        }
        base.Show(b);
        if (b)
        {
            // Each time the window opens it reloads from the saved mystery entries.
            RefreshShop(GameManager.savedata.mysterysaves);
            AudioManager.GetInstance().PlaySound("z_jz_shichang");

            UIControlG.GetInstance().addUI(this);
            if (UIManager.GetInstance())
            {
                UIManager.GetInstance().RefreshAccount();
            }
        }
        else
        {
        }

    }
}

/// <summary>
/// Orders shop entries for display: non-material rewards come first by ascending id, then materials
/// by descending quality and then ascending id.
/// </summary>
public class MysteryItemCompare : IComparer<ShopSave>
{
    public MysteryItemCompare()
    {
    }

    public int Compare(ShopSave x, ShopSave y)
    {
        RewardType trx = GameManager.localdata.GetMysteryItemInfo(x.infoID).rewardType;
        RewardType trY = GameManager.localdata.GetMysteryItemInfo(y.infoID).rewardType;
        // A material compared with a non-material always sorts after it.
        if (trx == RewardType.Material && trY != RewardType.Material)
        {
            return 1;
        }
        else if (trx != RewardType.Material && trY == RewardType.Material)
        {
            return -1;
        }
        else if (trx == RewardType.Material && trY == RewardType.Material)
        {
            Quality qx = GameManager.localdata.GetMaterialById(x.itemID).quality;
            Quality qy = GameManager.localdata.GetMaterialById(y.itemID).quality;
            // Higher quality sorts earlier, e.g. a material with quality above the other's returns
            // -1 and appears first.
            if (qx > qy)
            {
                return -1;
            }
            else if (qx < qy)
            {
                return 1;
            }
            else
            {
                // Equal quality falls back to ascending id.
                if (x.id > y.id)
                {
                    return 1;
                }
                else if (x.id == y.id)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
        else
        {
            // Two non-materials are ordered by ascending id.
            if (x.id > y.id)
            {
                return 1;
            }
            else if (x.id == y.id)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
