/*
 * Shows a hero piece stack in a list with a new-item marker, and forwards selection and clicks to
 * delegates the owner assigns. Init hooks the component into the UI manager's TV button group and
 * caches its text children; Refresh sets itemtype to piece and fills name, progress, icon and
 * quality.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class HeroItem : GPanelBase
{
	public enum ItemType
	{
		hero,
		piece
	}
	public int Index;
	public TVBtnG tvbtnG;
	public HeroSave herosave;
	public HeroPieceSave piecesave;
	public ItemType itemtype;
	public Action onchoose;
	public new Action onclick;
	public FairyGUI.GObject title;
	public FairyGUI.GObject des;
	public FairyGUI.GObject counttext;
	public FairyGUI.GObject ownertext;
	public override void Init(GComponent c)
	{
		base.Init(c);
		tvbtnG = UIManager.GetInstance().AddTvBtnG(gcom);
		gcom.onClick.Clear();
		gcom.onClick.Add(onClick);
		tvbtnG.tvonchoose = onChoose;
		title = c.GetChild("title");
		des = c.GetChild("des");
		ownertext = c.GetChild("owner");
		counttext = c.GetChild("count");
	}
	
	public void Refresh(HeroPieceSave _piecesave)
	{
		piecesave = _piecesave;
		itemtype = ItemType.piece;
		// Controller c1 state 1 is the piece layout, and the new controller mirrors the save's
		// isNew flag.
		SetControllerState("c1",1);
		if(piecesave.isNew)
		{
			SetControllerState("new",1);
		}
		else
		{
			SetControllerState("new",0);
		}
		
		HeroInfo info = piecesave.GetInfo();
		title.text = info.name+"碎片";
		// Pieces needed follow the equipment-piece rule: the star-0 count without a hero save, 0
		// at star 5, else the count for the current star; a target of 0 shows "X" plus the amount.
		int nu = GameManager.localdata.GetComposeAllCount(info.quality,0);
		if(GameManager.savedata.GetHeroSave(info.id) != null)
		{
			if(GameManager.savedata.GetHeroSave(info.id).star == 5)
			{
				nu = 0;
			}
			else
			{
				nu = GameManager.localdata.GetComposeAllCount(info.quality,GameManager.savedata.GetHeroSave(info.id).star);
			}
		}	
		if(nu == 0)
		{
			counttext.text = "X"+piecesave.count;
		}
		else
		{
			counttext.text = piecesave.count+"/"+nu;
		}
		gcom.GetChild("icon").icon = "ui://Lib/"+info.icon;
		if(info == null)
		{
			SetControllerState("quality", 0);
		}
		else
		{
			SetControllerState("quality", (int)info.quality);
		}
	}
	
	void onChoose()
	{
		// Choosing clears the new marker both on screen and in the save, but only when an onchoose
		// handler is assigned.
		if(onchoose != null)
		{
			SetControllerState("new",0);
			piecesave.isNew = false;
			onchoose();
		}
	}

	public virtual void onClick()
	{
		if(onclick != null)
		{
			onclick();
		}
	}
}
