/*
 * Shows one item slot of the rank shop or the mystery shop and opens the matching purchase panel
 * when clicked. Refresh stores the shop type and save, looks up the item data in that shop's
 * table, builds a Reward for icon, name and quality, and computes the price as count times unit
 * price. OnClick uses the reward, price and shopSave that Refresh sets, so Refresh must run before
 * the first click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class ItemShopIcon : GPanelBase {

	public ShopSave shopSave;
	GObject itemName,priceText,icon,num;
	Reward reward;
	int price;
	ShopType shopType;
	public int Index;
	public override void Init(GComponent c)
	{
		base.Init(c);
		itemName = gcom.GetChild("itemName");
		priceText = gcom.GetChild("price");
		icon = gcom.GetChild("icon");
		num = gcom.GetChild("num");
		gcom.onClick.Add(OnClick);
	}

	/// <summary>
	/// Every shop type other than RankShop is looked up in the mystery table.
	/// </summary>
	ShopItemInfo GetItemInfo(int infoID)
	{
		if(shopType == ShopType.RankShop)
			return GameManager.localdata.GetRankShopItemInfo(infoID);
		else
			return GameManager.localdata.GetMysteryItemInfo(infoID);
	}
	public void Refresh(ShopSave save,ShopType shopType)
	{
		this.shopType = shopType;
		shopSave = save;
		ShopItemInfo itemInfo = GetItemInfo(shopSave.infoID);
		//以下是颜值优化的逻辑
		if(itemInfo.rewardType == RewardType.Material || 
		(itemInfo.rewardType == RewardType.Chest &&
		GameManager.localdata.GetChestById(shopSave.itemID).chestType == ChestType.Material))
		{
			// The recommend marker is hidden for material rewards and for chests whose chest type
			// is material, and shown for everything else.
			gcom.GetChild("recommand").visible = false;
		}
		else
			gcom.GetChild("recommand").visible = true;


		reward = new Reward(itemInfo.rewardType,shopSave.itemID,shopSave.count);
		// The inner item's c2 controller is 1 for hero and equipment pieces and 0 for other
		// rewards.
		if(itemInfo.rewardType == RewardType.HeroPiece || itemInfo.rewardType == RewardType.EquipPiece)
		{
			gcom.GetChild("item").asCom.GetController("c2").selectedIndex = 1;
		}
		else
			gcom.GetChild("item").asCom.GetController("c2").selectedIndex = 0;
			
		gcom.GetChild("item").asCom.GetController("quality").selectedIndex = (int)reward.GetQuality();

  	 	SetControllerState("quality",(int)reward.GetQuality());
		gcom.GetChild("item").icon = reward.GetIconUrl();
		// Price is count times unit price cast to int, dropping the fraction: 3 items at 2.5 give
		// 7.
		price = (int)(shopSave.count * itemInfo.price);
		itemName.text = reward.GetName();

		if(shopType == ShopType.RankShop)
		{
			if(itemInfo.isDiamond)
				SetControllerState("c3",0);
			else
				SetControllerState("c3",1);
			
			//原价的位数
			if(price >= 10000)
				SetControllerState("c2",3);
			else if(price >= 1000)
				SetControllerState("c2",2);
			else if(price >= 100)
				SetControllerState("c2",1);
			else
				SetControllerState("c2",0);
	   	 	// The full price goes to priceBefore, with c2 set above from its digit count, so 1234
	   	 	// selects state 2 and 10000 or more state 3.
	   	 	gcom.GetChild("priceBefore").text = price+"";
			// The discount for the player's rank is read at index rank minus 1 and used as a
			// percent, truncated: price 1000 at discount 80 shows 800, price 999 at 75 shows 749.
			priceText.text = (int)(price*GameManager.localdata.ranks[GameManager.savedata.account.rank-1].discount/100.0f)+"";
		}
		else
		{
			priceText.text = price+"";
			num.text = "数量：" + shopSave.count + "";
		}

		if(save.canbuy == true)
		{
			SetControllerState("c1",0);
		}
		else
		{
			SetControllerState("c1",1);
		}
	
		// Only buyable slots get a click sound; the rest stay silent and OnClick plays a refusal
		// sound instead.
		if(shopSave.canbuy)
		{
			gcom.asButton.sound = UIPackage.GetItemAsset("Lib", "btn1") as NAudioClip;
		}
		else
		{
			gcom.asButton.sound = null;
		}
	}

	private void OnClick()
	{
		if(shopType == ShopType.RankShop)
		{
			if(shopSave.canbuy)
				RankShopDetailPanel.GetInstance().Refresh(reward,shopSave.id,price,GetItemInfo(shopSave.infoID).isDiamond);
			else
				AudioManager.GetInstance().PlaySound("ui/cant");
		}
		else
		{
			if(shopSave.canbuy)
				MysteryDetailPanel.GetInstance().Refresh(reward,shopSave.id,price);
			else
				AudioManager.GetInstance().PlaySound("ui/cant");
		}
	}
}
