/*
 * One hero slot in the battle preview. Refresh shows a hero's name, level, quality and stars, or
 * clears the slot, and records its 1-based position. A click on one of the first six positions is
 * passed on to TeamPanel.
 */
using FairyGUI;
using System.Linq;
using UnityEngine;

public class PreviewBtn : GPanelBase
{
	/// <summary>
	/// The button's 1-based child order before sorting, used as its index into the position tables.
	/// </summary>
	public int initid;

	public int posid;

	private HeroInfo info;

	public PreviewBtn()
	{
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		c.onClick.Add(this.OnClick);
	}

	private void OnClick()
	{
		// Positions 7–9 are special-hero slots and do not respond to clicks.
		if (this.posid > 6)
		{
			return;
		}
		TeamPanel.GetInstance().OnClick(this.posid);
	}

	public void Refresh(int id, int star, int pos, int lv)
	{
		this.posid = pos;
		// A missing id or a star of 0 or less empties the slot. The lv label is left unchanged.
		if (id <= 0 || star <= 0)
		{
			this.info = null;
			this.gcom.text = string.Empty;
			this.SetControllerState("quality", 0);
			this.SetControllerState("star", 0);
			return;
		}
		this.info = GameManager.localdata.GetHeroInfo(id);
		this.gcom.text = this.info.name;
		// FAR2 heroes never show stars.
		if (this.info.fighttype == FightType.FAR2)
		{
			this.SetControllerState("star", 0);
		}
		else
		{
			this.SetControllerState("star", star);
		}
		this.gcom.GetChild("lv").text = string.Concat("LV.", lv);
		this.SetControllerState("quality", (int)this.info.quality);
	}
}
