/*
 * Shows one chest entry in a list and forwards its selection and click to delegates the owner
 * assigns. Init registers the component with the UI manager's TV button group and caches its text
 * children; Refresh then sets quality, icon and text from a ChestSave.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class ChestItem : GPanelBase
{
	public int Index;
	public TVBtnG tvbtnG;
	public ChestSave chestsave;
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
		// Existing click listeners are cleared first so only onClick runs, which calls the public
		// onclick delegate if one is assigned.
		gcom.onClick.Clear();
		gcom.onClick.Add(onClick);
		tvbtnG.tvonchoose = onChoose;
		title = c.GetChild("title");
		des = c.GetChild("des");
		ownertext = c.GetChild("owner");
		counttext = c.GetChild("count");
	}
	
	public void Refresh(ChestSave _chestsave, bool simple = false)
	{
		chestsave = _chestsave;
		// A null save yields a null info, which resets quality to 0 and leaves the icon unchanged.
		ChestInfo info = (chestsave == null ? null : chestsave.GetInfo());
		if(info == null)
		{
			SetControllerState("quality", 0);
		}
		else
		{
			SetControllerState("quality", (int)info.quality);
			gcom.GetChild("icon").icon = "ui://Lib/"+info.icon;
		}
		// Simple mode sets c1 to 0 and leaves the texts as they were; otherwise c1 is 2 and the
		// title reads the name plus " X3" for a count of 3.
		if(simple)
		{
			SetControllerState("c1", 0);
		}
		else
		{
			SetControllerState("c1", 2);
			if(chestsave != null)
			{
				title.text = info.name + " X" + chestsave.count;
				des.text = info.des;
			}
		}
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
