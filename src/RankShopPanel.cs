/*
 * Runs the rank shop window: it builds eight item cells, fills them from saved rank-shop entries,
 * shows the player's rank and discount, and handles refreshing the offers. Show builds the UI on
 * first use and loads the saved list through RefreshShop, which stores the list and redraws. A
 * refresh confirmed through a notice dialog goes to RefreshAction, which regenerates the entries
 * in save data and redraws. ChooseBaoZi moves navigation focus to the first cell holding item id 9
 * or 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

public class RankShopPanel : GPanelBase
{
    /// <summary>
    /// Number of shop cells created in Init; Refresh pairs each cell with the save entry at the
    /// same index.
    /// </summary>
    public int shopItemNum = 8;
    GObject updateBtn;
    GObject price;
    List<ShopSave> saveList;
    GList itemList;
    /// <summary>
    /// Kept as a field so ChooseBaoZi can move the navigation focus after Init.
    /// </summary>
    ControlUITVG control;

    List<ItemShopIcon> shopiconList = new List<ItemShopIcon>();
    static RankShopPanel _instance;
    
    public RankShopPanel()
    {
    }

    public static RankShopPanel GetInstance()
    {
        if (_instance == null)
            _instance = new RankShopPanel();

        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backbtn);

        List<TVBtnG> tvbtnlist = new List<TVBtnG>();

        updateBtn = gcom.GetChild("scaler").asCom.GetChild("updateBtn");
        price = gcom.GetChild("scaler").asCom.GetChild("price");
        TVBtnG tvbtnG = UIManager.GetInstance().AddTvBtnG(updateBtn);
        tvbtnG.AppointDownBtn = 0;
        tvbtnG.noAniFlag = true;
        updateBtn.onClick.Add(UpdateBtnAction);
        
        shopiconList.Clear();
        itemList = gcom.GetChild("scaler").asCom.GetChild("ItemList").asList;
        // Icons are numbered from 1; the scroll callback converts the number back to a 0-based
        // child index.
        for (int i = 1; i <= shopItemNum; i++)
        {
            GObject item = UIPackage.CreateObject("arena", "RankShopItem");
            itemList.AddChild(item);
            TVBtnG tvbtng = UIManager.GetInstance().AddTvBtnG(item);
            tvbtnlist.Add(tvbtng);

            ItemShopIcon shopicon = new ItemShopIcon();
            shopicon.Index = i;
            tvbtng.tvonchoose = () =>
            {
                itemList.ScrollToView(shopicon.Index - 1, true, true);
            };
           
            shopicon.Init(item.asCom);

            shopiconList.Add(shopicon);
            // After every second cell the refresh button's entry is appended, so 8 cells give 12
            // entries grouped as two cells plus the button.
            if (i%2==0)
            {
                tvbtnlist.Add(tvbtnG);
            }
        }

        // The table width of 3 matches the two-cells-plus-button grouping of the 12 entries.
        control.refreshButtonsTable(tvbtnlist, tvbtnlist.Count, 3,4,0,0);
        // Returning to this panel redraws it from the stored list.
        control.onPanelBack = Refresh;
        AccountUI accountui = new AccountUI();
        accountui.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(accountui);
    }

    /// <summary>
    /// Searches the cells in display order and stops at the first match, so a later matching cell
    /// is never selected. If no cell matches, nothing changes.
    /// </summary>
    public void ChooseBaoZi()
    {
        for (int i = 0; i < shopiconList.Count; i++)
        {
            if(shopiconList[i].shopSave.itemID == 9 || shopiconList[i].shopSave.itemID == 10)
            {
                // The list only scrolls when the match is at index 2 or later.
                if(i > 1)
                {
                    itemList.ScrollToView(i, false, true);
                }
                control.ChangeChooseBtn(shopiconList[i].transform.GetComponent<TVBtnG>());
                return;
            }
        }
    }

    /// <summary>
    /// The first refresh is free; after that the cost is 5 × count diamonds, e.g. count 3 costs 15.
    /// </summary>
    void UpdateBtnAction()
    {
        if (GameManager.savedata.account.rankShopUpdate == 0)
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
            int value = 5 * GameManager.savedata.account.rankShopUpdate;
            NoticePanel.GetInstance().Refresh("是否花费" + GameManager.GetInstance().GetPictrue(RewardType.Diamond) + "X" + value + "刷新商品？"
                                , true
                                , BuyRefresh
                                , false
                                , false
                                , null);
        }
    }

    /// <summary>
    /// Refreshes only when the money check for currency type 2 passes at the same 5 × count price.
    /// </summary>
    void BuyRefresh()
    {
        if (GameManager.GetInstance().IsMoneyEnough(2, 5 * GameManager.savedata.account.rankShopUpdate))
        {
            RefreshAction();
        }
    }

    /// <summary>
    /// Sets the update flag, regenerates the entries in save data, shows them and reports success.
    /// </summary>
    void RefreshAction()
    {
        GameManager.savedata.SetUpdateRankShop(true);
        List<ShopSave> tsaveList = GameManager.savedata.UpdateRankShop(false, false);
        RefreshShop(tsaveList);
        NoticePanel.GetInstance().Refresh("刷新成功", false);
    }

    public void RefreshShop(List<ShopSave> saveList)
    {
        this.saveList = saveList;
        Refresh();
    }

    /// <summary>
    /// The discount is stored as a whole number and shown divided by 10, e.g. 85 is shown as 8.5 in
    /// the discount text.
    /// </summary>
    void Refresh()
    {
        string discountStr = "段位：" + GameManager.localdata.ranks[GameManager.savedata.account.rank - 1].name;
        int discount = GameManager.localdata.ranks[GameManager.savedata.account.rank - 1].discount;
        discountStr += "  折扣：" + discount / 10f + "折";
        gcom.GetChild("scaler").asCom.GetChild("DiscountText").text = discountStr;
        // An empty list leaves the cells unchanged. Unlike the mystery shop, entries are shown in
        // save order without sorting.
        if (saveList.Count > 0)
        {
            for (int i = 0; i < shopiconList.Count; i++)
            {
                shopiconList[i].Refresh(saveList[i], ShopType.RankShop);
            }
        }

        // After the first refresh, controller c1 switches to the paid state and the label shows
        // count × 5.
        if (GameManager.savedata.account.rankShopUpdate > 0)
        {
            gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 1;
            price.text = "" + GameManager.savedata.account.rankShopUpdate * 5;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("arena", "RankShopPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // Closing removes the window from the UI stack and disposes it, so the next Show
            // rebuilds it.
            closeAct = () => { UIControlG.GetInstance().closeUI(transform.gameObject); Dispose(); };
        }
        base.Show(b);
        if (b)
        {
            // Each time the window opens it reloads from the saved rank-shop entries.
            RefreshShop(GameManager.savedata.rankshopsaves);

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
