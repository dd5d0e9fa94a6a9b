/*
 * Shows a list of equipment the player can put on the selected hero. open stores the hero's
 * attributes before any change, builds the panel and fills the list. Refresh rebuilds the item
 * wrappers and sorts the equipment with EquipComparer. It lists only gear not already worn by this
 * hero, and wires each item's click and focus callbacks. changeClick equips the item, closes the
 * panel and shows the attribute change. If the item completes one of the hero's fates, it first
 * shows a fate-unlock popup.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChangeEquipPanel : GPanelBase
{
	public List<ChangeEquipPanelItem> equipitemlist = new List<ChangeEquipPanelItem>();

	private ControlUITVG control;

	public int heroid;

	private GList itemlistObj;

	/// <summary>
	/// Set in open before any change and compared with afterAttribute once an item is worn.
	/// </summary>
	private Attribute beforAttribute;

	private Attribute afterAttribute;

	private static ChangeEquipPanel _instance;

	public ChangeEquipPanel()
	{
	}

	public void changeClick(EquipSave selectequip)
	{
		if (selectequip != null)
		{
			GameManager.savedata.WearEquipToHeroPos(this.heroid, selectequip.id);
			AudioManager.GetInstance().PlaySound("ui/z_daobing");
			this.Show(false);
			HeroPanel.GetInstance().EquipChangedRefresh();
			// Computed after WearEquipToHeroPos, so it includes the new item.
			this.afterAttribute = GameManager.GetInstance().GetHeroAttribute(GameManager.savedata.GetHeroSave(this.heroid));
			for (int i = 0; i < GameManager.localdata.GetHeroInfo(this.heroid).fatelist.Count; i++)
			{
				// At the first fate whose equip matches the worn item, the attribute change is
				// delayed until the fate popup's callback runs. The return stops the plain call
				// below, so the change is shown only once.
				if (GameManager.localdata.GetFateInfo(GameManager.localdata.GetHeroInfo(this.heroid).fatelist[i]).equip == selectequip.id)
				{
					UnlockFatePanel.GetInstance().Refresh(this.heroid, GameManager.localdata.GetHeroInfo(this.heroid).fatelist[i], () => {
						this.ShowAttributeChange();
						UnlockFatePanel.GetInstance().Close();
					});
					return;
				}
			}
			this.ShowAttributeChange();
		}
	}

	private void ShowAttributeChange()
	{
		HeroPanel.GetInstance().ShowAttributeChange(this.beforAttribute, this.afterAttribute);
	}

	public void chooseItem(int pos, bool anim)
	{
		// Item indexes start at 1 and list indexes start at 0.
		this.itemlistObj.ScrollToView(pos - 1, anim, true);
	}

	public static ChangeEquipPanel GetInstance()
	{
		if (ChangeEquipPanel._instance == null)
		{
			ChangeEquipPanel._instance = new ChangeEquipPanel();
		}
		return ChangeEquipPanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject child = c.GetChild("CloseBtn");
		child.onClick.Add(this.Close);
		this.control.backBtn = UIManager.GetInstance().AddTvBtnG(child);
		this.itemlistObj = c.GetChild("itemList").asList;
	}

	public void open(int _heroid, bool hasEquip)
	{
		// Must be read before Refresh or any wear call changes the hero.
		this.beforAttribute = GameManager.GetInstance().GetHeroAttribute(GameManager.savedata.GetHeroSave(_heroid));
		this.Show(true);
		this.Refresh(_heroid);
		if (hasEquip)
		{
			this.SetControllerState("c1", 1, false);
		}
		else
		{
			this.SetControllerState("c1", 0, false);
		}
	}

	public void Refresh(int _heroid)
	{
		this.heroid = _heroid;
		this.itemlistObj.RemoveChildren();
		foreach (ChangeEquipPanelItem changeEquipPanelItem in this.equipitemlist)
		{
			changeEquipPanelItem.Dispose();
		}
		this.equipitemlist.Clear();
		List<EquipSave> equipSaveLists = GameManager.savedata.GetEquipSaveList();
		int heroFateEquip = GameManager.localdata.GetHeroFateEquip(this.heroid);
		// Both names refer to the same list, so the in-place sort below sets the order the loop
		// walks.
		List<EquipSave> equipSaves = equipSaveLists;
		List<string> strs = new List<string>()
		{
			"own",
			"host",
			"qua",
			"id"
		};
		// Sort keys in order: the hero's fate equip first, then unworn before worn, then higher
		// quality, then lower id.
		equipSaves.Sort(new EquipComparer(strs, this.heroid, heroFateEquip));
		List<TVBtnG> tVBtnGs = new List<TVBtnG>();
		int count = 0;
		for (int i = 0; i < equipSaveLists.Count; i++)
		{
			// Gear already worn by this hero is left out, so count and Index cover only the items
			// shown.
			if (equipSaveLists[i].host != this.heroid)
			{
				GObject gObject = UIPackage.CreateObject("main", "EquipItem");
				GObject child = this.itemlistObj.AddChild(gObject);
				ChangeEquipPanelItem equipitem = new ChangeEquipPanelItem()
				{
					Index = count + 1
				};
				equipitem.Init(child.asCom);
				equipitem.RefreshChangeEquip(equipSaveLists[i], heroFateEquip);
				// equipitem is declared inside the loop, so each lambda captures its own item.
				equipitem.onclick = () => this.changeClick(equipitem.equipsave);
				equipitem.onchoose = () => this.chooseItem(equipitem.Index, true);
				tVBtnGs.Add(equipitem.tvbtnG);
				this.equipitemlist.Add(equipitem);
				count++;
			}
		}
		this.control.refreshButtonsTable(tVBtnGs, tVBtnGs.Count, 2, 0, 0, 0);
		// Controller c2 switches to state 1 when eight or fewer items are listed, and to state 0
		// above that.
		if (count <= 8)
		{
			this.SetControllerState("c2", 1, false);
		}
		else
		{
			this.SetControllerState("c2", 0, false);
		}
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/hero");
			GComponent gComponent = UIPackage.CreateObject("hero", "ChangeEquipPanel").asCom;
			GRoot.inst.AddChild(gComponent);
			this.Init(gComponent);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			UIControlG.GetInstance().addUI(this);
		}
		else
		{
			UIControlG.GetInstance().closeUI(this.transform.gameObject);
			this.Dispose();
		}
	}
}
