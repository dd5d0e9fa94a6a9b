/*
 * Shows the detail popup for one mystery shop item, with its icon, name, owned count, price and
 * description, and lets the player buy it. Refresh is the entry point: it shows the panel,
 * registers it with UIControlG and stores the reward, price and shop slot that Buy later uses.
 * Show(true) alone does none of that. For equipment pieces, the description names the hero linked
 * to the item through the fate table. For hero and equipment pieces, it also appends owned and
 * required counts. The component comes from the main package's ShopDetailPanel.
 */
using UnityEngine;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class MysteryDetailPanel : GPanelBase
{
    private static MysteryDetailPanel _instance;
    private Reward reward;
    private int price;
    private int shopIndex;
    private TVBtnG checkBtnG;

    public MysteryDetailPanel() : base()
    {
    }

    public static MysteryDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new MysteryDetailPanel();
        }
        return _instance;
    }
    #region ControlUITVG
    public override void Init(GComponent c)
    {
        base.Init(c);
        // Both close buttons call Close. CloseBtn2 becomes the TV back button, while CloseBtn
        // joins checkBtn and buyBtn in the navigable table.
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtnO = c.GetChild("CloseBtn");
        closeBtnO.onClick.Add(Close);
        GObject closeBtnO2 = c.GetChild("CloseBtn2");
        closeBtnO2.onClick.Add(Close);
        GObject buyBtnO = c.GetChild("buyBtn");
        buyBtnO.onClick.Add(Buy);
        GObject checkBtnO = c.GetChild("checkBtn");
        checkBtnO.onClick.Add(CheckHero);
        List<TVBtnG> temptvbtn = new List<TVBtnG>();
        // checkBtnG is kept so that Refresh can toggle whether the button can be chosen.
        checkBtnG = UIManager.GetInstance().AddTvBtnG(checkBtnO);
        temptvbtn.Add(checkBtnG);
        temptvbtn.Add(UIManager.GetInstance().AddTvBtnG(buyBtnO));
        TVBtnG backBtnG = UIManager.GetInstance().AddTvBtnG(closeBtnO2);
        temptvbtn.Add(UIManager.GetInstance().AddTvBtnG(closeBtnO));
        control.backBtn = backBtnG;
        control.refreshButtonsTable(temptvbtn, temptvbtn.Count, 3, 1, 1);
    }
    #endregion

    private void CheckHero()
    {
        // Looks up the hero by reward.id, then hides this panel and MysteryPanel instead of
        // closing them, so they stay behind the dictionary detail.
        DicDetailPanel.GetInstance().Refresh(GameManager.localdata.GetHeroInfo(reward.id));
        MysteryPanel.GetInstance().gcom.visible = false;
        gcom.visible = false;
    }

    public void Refresh(Reward reward, int index, int price)
    {
        Show(true);
        // c1 is 2 for hero pieces, 0 for chests and 1 for every other type. The check button is
        // choosable only in the first two cases.
        if (reward.type == RewardType.HeroPiece)
        {
            this.SetControllerState("c1", 2);
            checkBtnG.canchoose = true;
        }
        else if (reward.type == RewardType.Chest)
        {
            this.SetControllerState("c1", 0);
            checkBtnG.canchoose = true;
        }
        else
        {
            this.SetControllerState("c1", 1);
            checkBtnG.canchoose = false;
        }

        UIControlG.GetInstance().addUI(this);
        this.reward = reward;
        gcom.text = reward.GetName();
        shopIndex = index;
        this.price = price;
        gcom.GetChild("amount").text = reward.count + "";

        //缘分神兵针对武将显示,显示对应武将名
        string herowithequipname = string.Empty;
        // Works in two passes. The first fate whose equip equals reward.id gives fateid, then the
        // first hero whose fatelist contains that id gives the name. The outer loop stops once a
        // name is found.
        if (reward.type == RewardType.EquipPiece)
        {
            int fateid = 0;
            for (int i = 0; i < GameManager.localdata.fatelist.Count; i++)
            {
                if (reward.id == GameManager.localdata.fatelist[i].equip)
                {
                    fateid = GameManager.localdata.fatelist[i].id;
                    break;
                }
            }
            for (int i = 0; i < GameManager.localdata.herolist.Count; i++)
            {
                if (herowithequipname.Equals(string.Empty))
                {
                    for (int j = 0; j < GameManager.localdata.herolist[i].fatelist.Count; j++)
                    {
                        if (fateid == GameManager.localdata.herolist[i].fatelist[j])
                        {
                            herowithequipname = GameManager.localdata.herolist[i].name;
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }

        gcom.GetChild("price").text = price + "";
        // have defaults to "0" and is overwritten only when a save entry exists with a count above
        // zero.
        gcom.GetChild("have").text = "0";
        RewardItem rewardItem = new RewardItem();
        rewardItem.Init(gcom.GetChild("item").asCom);
        rewardItem.Refresh(reward, 0);
        this.SetControllerState("quality", (int)reward.GetQuality());


        // Chests and other types without a case here keep "0".
        switch (reward.type)
        {
            case RewardType.HeroPiece:
                HeroPieceSave heropiece = GameManager.savedata.GetHeroPieceSave(reward.id);
                if (heropiece != null)
                {
                    if (heropiece.count > 0)
                    {
                        gcom.GetChild("have").text = heropiece.count + "";
                    }
                }
                break;
            case RewardType.EquipPiece:
                EquipPieceSave equippiece = GameManager.savedata.GetEquipPieceSave(reward.id);
                if (equippiece != null)
                {
                    if (equippiece.count > 0)
                    {
                        gcom.GetChild("have").text = equippiece.count + "";
                    }
                }
                break;
            case RewardType.Material:
                MaterialSave materiel = GameManager.savedata.GetMaterialSave(reward.id);
                if (materiel != null)
                {
                    if (materiel.count > 0)
                    {
                        gcom.GetChild("have").text = materiel.count + "";
                    }
                }
                break;
            default:
                break;
        }

        // The required total uses the star of the owned equipment or hero, or 0 when none is
        // owned.
        int heroStar = 0;    //合成所需总数按已有的神兵或武将星级计算
        if (reward.type == RewardType.EquipPiece)        //神兵碎片
        {
            EquipSave eqsave = GameManager.savedata.GetEquipSave(reward.id);
            if (eqsave != null)
            {
                heroStar = eqsave.star;
            }
        }
        else if (reward.type == RewardType.HeroPiece)    //武将碎片
        {
            HeroSave hesave = GameManager.savedata.GetHeroSave(reward.id);
            if (hesave != null)
            {
                heroStar = hesave.star;
            }
        }

        // The leading spaces indent the first line. Equipment pieces also add the linked hero's
        // name.
        gcom.GetChild("note").asTextField.text = "       " + (reward.GetDesBig()) + ((reward.type == RewardType.EquipPiece) ? "," + herowithequipname + "的缘分神兵" : string.Empty);
        if (reward.type == RewardType.EquipPiece || reward.type == RewardType.HeroPiece)    //神兵碎片和武将碎片显示已有数量/合成所需总数
        {
            GTextField textField = gcom.GetChild("note").asTextField;
            string str = textField.text;
            // This reads have after the switch has set it, so the suffix is, for example, "(3/10)"
            // for 3 owned pieces and a required total of 10.
            textField.text = str + "(" + gcom.GetChild("have").text + "/" + GameManager.localdata.GetComposeAllCount(reward.GetQuality(), heroStar) + ")";
        }
    }

    private void Buy()
    {
        // IsMoneyEnough is given the stored price. When it returns false, Buy does nothing
        // further.
        if (GameManager.GetInstance().IsMoneyEnough(2, price, true))
        {
            // Daily task progress is counted and saved before the reward display starts.
            GameManager.savedata.dailytaskprogress.mysterybuytimes += 1;
            GameManager.savedata.SaveDailyTaskProgress();

            List<Reward> datalist = new List<Reward>();
            datalist.Add(reward);
            ShowAllRewardManager.GetInstance().BeginShow(datalist, true);

            // The slot index stored by Refresh marks which shop entry is sold.
            GameManager.savedata.SetMysteryItemBuy(shopIndex);
            Close();
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            GComponent go = UIPackage.CreateObject("main", "ShopDetailPanel").asCom;
            GRoot.inst.AddChild(go);
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
        }
        else
        {
            // Hiding closes the UI entry and disposes the component.
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            Dispose();
        }
    }
}
