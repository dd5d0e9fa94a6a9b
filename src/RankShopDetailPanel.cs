/*
 * Shows the detail dialog for one rank-shop item and handles buying it at the player's rank
 * discount. Refresh opens the dialog and fills it with the reward, slot and base price. Buy
 * charges the discounted price, grants the reward, marks the slot as bought and closes. Hiding the
 * dialog disposes it, so each later Show rebuilds it from the package.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

public class RankShopDetailPanel : GPanelBase
{
    Reward reward;
    int price;
    int shopIndex;
    bool isDiamond = false;

    static RankShopDetailPanel _instance;
    
    public RankShopDetailPanel()
    {
    }

    public static RankShopDetailPanel GetInstance()
    {
        if (_instance == null)
            _instance = new RankShopDetailPanel();

        return _instance;
    }

    /// <summary>
    /// Wires both close buttons and the buy button. The second close button acts as the back
    /// button, while navigation covers the buy button and the first close button.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);

        GObject closebtn2 = c.GetChild("CloseBtn2");
        closebtn2.onClick.Add(Close);

        GObject buybtn = c.GetChild("buyBtn");
        buybtn.onClick.Add(Buy);

        List<TVBtnG> tvbtnlist = new List<TVBtnG>();
        tvbtnlist.Add(UIManager.GetInstance().AddTvBtnG(buybtn));
        TVBtnG closetvbtn2 = UIManager.GetInstance().AddTvBtnG(closebtn2);
        tvbtnlist.Add(UIManager.GetInstance().AddTvBtnG(closebtn));

        controlUITVG.backBtn = closetvbtn2;
        controlUITVG.refreshButtonsTable(tvbtnlist, tvbtnlist.Count, 2,1,0,0);

        
    }

    /// <summary>
    /// Show(true) runs first so gcom exists before any controller or child is set.
    /// </summary>
    public void Refresh(Reward reward, int index, int price, bool isDiamond)
    {
        Show(true);
        this.isDiamond = isDiamond;
        // Controller c2 selects the currency display: state 0 for diamonds, state 1 for the other
        // currency.
        if(isDiamond)
        {
            SetControllerState("c2", 0);
        }
        else
        {
            SetControllerState("c2", 1);
        }
        SetControllerState("c1", 0);
        this.reward = reward;
        gcom.text = reward.GetName();
        shopIndex = index;
        this.price = price;

        gcom.GetChild("amount").text = "1";

        gcom.GetChild("note").asTextField.text = "       " + reward.GetDesBig();

        // Ranks are 1-based, so index rank − 1 reads the player's rank entry. The displayed price
        // uses integer division, e.g. base 150 at discount 80 shows 120, and base 15 at discount
        // 80 shows 12.
        int discount = GameManager.localdata.ranks[GameManager.savedata.account.rank - 1].discount;
        gcom.GetChild("price").text = (price * discount / 100) + "";

        RewardItem item = new RewardItem();
        item.Init(gcom.GetChild("item").asCom);
        item.Refresh(reward, 0);
        SetControllerState("quality", (int)reward.GetQuality());

    }

    /// <summary>
    /// Currency type 1 is charged unless the item is priced in diamonds, which uses type 2.
    /// </summary>
    void Buy()
    {
        int typeId = 1; 
        if (isDiamond)
        {
            typeId = 2;
        }
        // The charge uses the same price × discount / 100 formula as the displayed price, so the
        // shown and charged amounts match.
        int discount = GameManager.localdata.ranks[GameManager.savedata.account.rank - 1].discount;
        if (GameManager.GetInstance().IsMoneyEnough(typeId, price * discount / 100))
        {
            List<Reward> rewardList = new List<Reward>();
            rewardList.Add(reward);
            ShowAllRewardManager.GetInstance().BeginShow(rewardList, true);
            // Records the purchase by slot index only after the money check passes.
            GameManager.savedata.SetRankItemBuy(shopIndex);
            Close();
        }

    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("main", "ShopDetailPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        // Hiding the dialog removes it from the UI stack and disposes it, so the next Show takes
        // the build path.
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }

    }
}
