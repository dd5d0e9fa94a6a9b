/*
 * Shows either an owned equipment or an equipment piece stack in a list, recording which in
 * itemtype so handlers read equipsave or piecesave accordingly. Init hooks the component into the
 * UI manager's TV button group and caches its text children; one Refresh overload per save type
 * then sets controller c1, quality, icon and texts. Selection and clicks are forwarded to the
 * onchoose and onclick delegates the owner assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class EquipItem : GPanelBase
{
	public enum ItemType
	{
		equip,
		piece
	}
	public int Index;
	public TVBtnG tvbtnG;
	public EquipSave equipsave;
	public EquipPieceSave piecesave;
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
	public void Refresh(EquipSave _equipsave)
	{
		// Controller c1 state 0 is the equipment layout; the piece overload uses state 1.
		SetControllerState("c1", 0);
		equipsave = _equipsave;
		itemtype = ItemType.equip;
		EquipInfo info = (equipsave == null ? null :equipsave.GetInfo());
		if(info == null)
		{
			SetControllerState("quality", 0);
		}
		else
		{
			SetControllerState("quality", (int)info.quality);
		}
		if(equipsave != null)
		{
			gcom.GetChild("lv").text = "LV."+equipsave.lv;
			// The step child's own c1 controller is set to the star count, so star values must be
			// valid indexes of that controller.
			gcom.GetChild("step").asCom.GetController("c1").selectedIndex = equipsave.star;
			title.text = info.name;
			List<AddtionInfo> addlist = GameManager.GetInstance().GetEquipAddition(equipsave);
			string durr = string.Empty;

			// Builds the bonus text from GameManager's addition list: a separator precedes entries
			// 1 and 4 and a newline follows entry 1, so five entries A to E read "A，B", newline,
			// "CD，E". AddType values outside the switch add nothing but their separators.
			for (int i = 0; i < addlist.Count; i++)
			{
				if(i==1 || i==4)
					durr+="，";
				switch(addlist[i].addtype)
				{
				case AddType.HP:
					durr += "生命+"+addlist[i].addvalue;
					break;
				case AddType.ATT:
					durr += "攻击+"+addlist[i].addvalue;
					break;
				case AddType.DEF1:
					durr += "防御+"+addlist[i].addvalue;
					break;
				case AddType.DEF2:
					durr += "技能抗性+"+addlist[i].addvalue;
					break;
				case AddType.CRITALUP:
					durr += "暴击+"+addlist[i].addvalue;
					break;
				}
				if(i==1)
				{
					durr += "\n";
				}
			}
			des.text = durr;
			gcom.icon = "ui://Lib/"+info.icon;
		}
		else
		{
			// A null save clears the icon but leaves the level, step, title and description from
			// an earlier refresh.
			gcom.icon = string.Empty;
		}
	}
	
	public void Refresh(EquipPieceSave _piecesave)
	{
		piecesave = _piecesave;
		itemtype = ItemType.piece;
		SetControllerState("c1",1);
		if(piecesave.isNew)
		{
			SetControllerState("new",1);
		}
		else
		{
			SetControllerState("new",0);
		}
		
		EquipInfo info = piecesave.GetInfo();
		title.text = info.name+"碎片";
		// Pieces needed: the star-0 compose count when the equipment is not owned, 0 at star 5,
		// otherwise the count for the current star.
		int nu = GameManager.localdata.GetComposeAllCount(info.quality,0);
		if(GameManager.savedata.GetEquipSave(info.id) != null)
		{
			if(GameManager.savedata.GetEquipSave(info.id).star == 5)
			{
				nu = 0;
			}
			else
			{
				nu = GameManager.localdata.GetComposeAllCount(info.quality,GameManager.savedata.GetEquipSave(info.id).star);
			}
		}	
		// A target of 0 shows only the amount, e.g. "X7"; otherwise progress, e.g. "7/20" for 7
		// pieces of 20.
		if(nu == 0)
		{
			counttext.text = "X"+piecesave.count;
		}
		else
		{
			counttext.text = piecesave.count+"/"+nu;
		}
		gcom.icon = "ui://Lib/"+info.icon;
		SetControllerState("quality", (int)info.quality);
	}
	
	void onChoose()
	{
		if(onchoose != null)
		{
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
