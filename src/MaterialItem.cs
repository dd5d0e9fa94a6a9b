/*
 * Shows one saved material as a UI entry. Init routes the component's click and TV-choose events
 * to the optional onclick and onchoose callbacks and caches the child text fields. Refresh must
 * run after Init and fills quality, texts and icon from the save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class MaterialItem : GPanelBase
{
	public int Index;
	public TVBtnG tvbtnG;
	public MaterialSave materialsave;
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
		// Clearing first stops a repeated Init from stacking click handlers.
		gcom.onClick.Clear();
		gcom.onClick.Add(onClick);
		tvbtnG.tvonchoose = onChoose;
		title = c.GetChild("title");
		des = c.GetChild("des");
		ownertext = c.GetChild("owner");
		counttext = c.GetChild("count");
	}
	
	public void Refresh(MaterialSave _metiarialsave, bool simple = false)
	{
		materialsave = _metiarialsave;
		// A null save, or a save whose info is null, gets quality 0 and an empty icon, and the
		// title and description keep their old text.
		MaterialInfo info = (materialsave == null ? null : materialsave.GetInfo());
		if(info == null)
		{
			Debug.Log("为什么有空的材料。");
			SetControllerState("quality", 0);
		}
		else
		{
			SetControllerState("quality", (int)info.quality);
		}
		if(simple)
		{
			SetControllerState("c1", 0);
		}
		else
		{
			// Full mode, controller c1 state 2, writes the name and count, e.g. "Iron X3".
			SetControllerState("c1", 2);
			if(info != null)
			{
				title.text = info.name + " X" + materialsave.count;
				des.text = info.des;
			}
		}
		if(info != null)
		gcom.icon = "ui://Lib/"+info.icon;
		else
			gcom.icon = string.Empty;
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
