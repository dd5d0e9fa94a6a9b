/*
 * Shows a detail popup for a bag item, either a chest or a reward, and makes its primary button
 * sell, open one chest, or show a hero, depending on the item. Refresh(ChestSave) and
 * Refresh(Reward) fill the panel and set controller "c1", and ClickButton reads that same state to
 * choose the action. Opening chests calls savedata.UseChest, then redraws the count or closes the
 * panel when none remain, and BagPanel shows what was opened. Selling needs materialInfo and
 * price, which only the Reward path fills in.
 */
using UnityEngine;
using FairyGUI;
using System;
using System.Collections.Generic;

public class BagDetailPanel : GPanelBase
{

	/// <summary>
	/// Single shared panel, created lazily by GetInstance.
	/// </summary>
	static BagDetailPanel _instance;
	ControlUITVG control;

	int price;

	const int price22 = 300;
	const int price23 = 500;

	MaterialInfo materialInfo;
	ChestSave chestSave;

	/// <summary>
	/// Focus order: sale button first, open-ten second; RefreshChestCount passes btns.Count so both
	/// are reachable, while other states pass 1.
	/// </summary>
	List<TVBtnG> btns;

	TVBtnG openTen;

	int openChestTen = 10;
	/// <summary>
	/// Focus before the last open: 1 for the primary button, 2 for open-ten; RefreshChestCount uses
	/// 2 to put focus back on open-ten.
	/// </summary>
	int oldBtn = 1;

	int heroID;

	public BagDetailPanel()
	{
	}

	public static BagDetailPanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = new BagDetailPanel();
		}
		return _instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);

		control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

		GObject closeBtn = c.GetChild("CloseBtn");
		closeBtn.onClick.Add(Close);
		control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

		gcom.GetChild("saleBtn").onClick.Add(ClickButton);
		gcom.GetChild("openTen").onClick.Add(OpenTen);

		btns = new List<TVBtnG>();
		btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("saleBtn")));

		openTen = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("openTen"));
		// Open-ten starts unselectable and is enabled only when ten or more chests are owned.
		openTen.canchoose = false;

		btns.Add(openTen);
	}


	void ClickButton()
	{
		// In online mode, clicks are ignored while disconnected.
		if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET && NetManager.IsDisconnected())
		{
			return;
		}

		// "c1" values set by the Refresh methods: 0 sell, 1 open one chest, 2 hero piece, 4 open
		// one with open-ten shown; 3 gives the button no action.
		int sellBtn = GetControllerIndex("c1");
		switch (sellBtn)
		{
			case 0:
				NoticePanel.GetInstance().Refresh("是否出售\n全部" + materialInfo.name + "？", true, SellAction, false, false, null);
				break;
			case 1:
				oldBtn = 1;
				GameManager.savedata.UseChest(chestSave.id);
				// count is read after UseChest, so the panel closes when the last chest was used.
				if (chestSave.count == 0)
				{
					Show(false);
				}
				else
				{
					RefreshChestCount();
				}
				BagPanel.GetInstance().OpenChest(chestSave.GetInfo(), 1);
				break;
			case 2:
				DicDetailPanel.GetInstance().Refresh(GameManager.localdata.GetHeroInfo(heroID));
				break;
			case 4:
				oldBtn = 1;
				GameManager.savedata.UseChest(chestSave.id);
				if (chestSave.count == 0)
				{
					Show(false);
				}
				else
				{
					RefreshChestCount();
				}
				BagPanel.GetInstance().OpenChest(chestSave.GetInfo(), 1);
				break;
		}
	}
    void OpenTen()
	{
		oldBtn = 2;
		// Uses openChestTen (10) chests at once.
		GameManager.savedata.UseChest(chestSave.id, openChestTen);
		if (chestSave.count == 0)
		{
			Show(false);
		}
		else
		{
			RefreshChestCount();
		}
		BagPanel.GetInstance().OpenChest(chestSave.GetInfo(), 10);
	}


	void SellAction()
	{

		// Coins are added and the panel closed only on success; price was fixed when
		// Refresh(Reward) ran.
		if (GameManager.savedata.UseMaterial(materialInfo.id, 0, true))
		{
			Show(false);
			GameManager.savedata.AddCoin(price);
			NoticePanel.GetInstance().Refresh("出售了所有的" + materialInfo.name + "，获得了" + GameManager.GetInstance().GetPictrue(RewardType.Coin) + "X" + price, false, null, false, false, null);
		}
		else
		{
			Debug.LogError("出售了并不存在的ID为" + materialInfo.id + "的材料！");
		}

	}

	public void Refresh(ChestSave chestSave)
	{
		Show(true);
		this.chestSave = chestSave;
		// Cleared so a material from an earlier reward view is not kept.
		materialInfo = null;
		ChestInfo chestinfo = chestSave.GetInfo();
		gcom.text = chestinfo.name;
		gcom.GetChild("note").text = chestinfo.desDetail;
		SetControllerState("quality", (int)chestinfo.quality);

		gcom.GetChild("item").asCom.GetController("quality").selectedIndex = ((int)chestinfo.quality);
		
		gcom.GetChild("item").icon = "ui://Lib/" + chestinfo.icon;

		RefreshChestCount();
	}

	void RefreshChestCount()
	{
		gcom.GetChild("count").text = "拥有：" + chestSave.count;
		// State 1 first, raised to 4 below when ten or more remain.
		SetControllerState("c1", 1);
		control.refreshButtonsTable(btns, btns.Count, 2, 0, 0, 0);
		control.nowBtn.ChooseNow();

		if(chestSave.count >= 10)
		{
			SetControllerState("c1", 4);
			openTen.canchoose = true;
			if(oldBtn == 2)
			{
				control.ChangeChooseBtn(openTen);
			}
		}
	}

	public void Refresh(Reward reward)
	{
		Show(true);
		gcom.text = reward.GetName();
		gcom.GetChild("note").asTextField.text = reward.GetDesBig();
		SetControllerState("quality", (int)reward.GetQuality());
		gcom.GetChild("item").asCom.GetController("quality").selectedIndex = ((int)reward.GetQuality());
		gcom.GetChild("item").icon = reward.GetIconUrl();
		gcom.GetChild("count").text = "拥有：" + reward.count;

		bool canSell = false;
		// Only materials 22 and 23 can be sold, and only when IsFullSpecialHero returns true for 2
		// or 3 respectively.
		if (reward.type == RewardType.Material)
		{
			switch (reward.id)
			{
				case 22:
					canSell = GameManager.GetInstance().IsFullSpecialHero(2);
					break;
				case 23:
					canSell = GameManager.GetInstance().IsFullSpecialHero(3);
					break;
			}
		}

		if (canSell)
		{
			SetControllerState("c1", 0);
			control.refreshButtonsTable(btns, 1, 1, 0, 0, 0);
			control.nowBtn.ChooseNow();

			if (reward.id == 22)
			{
				materialInfo = GameManager.localdata.GetMaterialById(22);
				// For example, 40 of id 22 gives 40 × 300 = 12000.
				price = reward.count * price22;
			}
			else
			{
				materialInfo = GameManager.localdata.GetMaterialById(23);
				price = reward.count * price23;
			}

			// Above 10000 the price is shown in 万: 12000 becomes 1.2万, while 10000 itself shows as
			// 10000.
			if (price > 10000)
			{
				gcom.GetChild("price").text = ((float)price) / 10000 + "万";
			}
			else
			{
				gcom.GetChild("price").text = string.Empty + price;
			}
		}
		else
		{
			SetControllerState("c1", 3);
			control.refreshButtonsTable(null, 0, 0, 0, 0, 0);
		}

		// Runs after the sell check, so for a hero piece the "c1" value 3 set above is replaced by
		// 2.
		if (reward.type == RewardType.HeroPiece)
		{
			heroID = reward.id;
			SetControllerState("c1", 2);
			control.refreshButtonsTable(btns, 1, 1, 0, 0, 0);
			control.nowBtn.ChooseNow();
		}
	}

	public override void Show(bool b)
	{
		// Builds the panel from the "bag" package when gcom or transform is null.
		if (gcom == null || transform == null)
		{
			GComponent panelGCom = UIPackage.CreateObject("bag", "BagDetailPanel").asCom;
			GRoot.inst.AddChild(panelGCom);
			Init(panelGCom);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
			// Each new showing starts with focus on the primary button.
			oldBtn = 1;
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose();
		}
	}
}
