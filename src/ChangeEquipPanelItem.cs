/*
 * An equipment list item for the change-equip panel. It plays a sound and forwards clicks to the
 * callback the panel sets, marks the hero's fate equip, and shows which hero, if any, is wearing
 * the item.
 */
using FairyGUI;
using UnityEngine;

public class ChangeEquipPanelItem : EquipItem
{
	public ChangeEquipPanelItem()
	{
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
	}

	public override void onClick()
	{
		// With no callback set, a click does nothing, and no sound plays either.
		if (this.onclick != null)
		{
			AudioManager.GetInstance().PlaySound("ui/ui_equip");
			this.onclick();
		}
	}

	public void RefreshChangeEquip(EquipSave _equipsave, int _equipID)
	{
		this.Refresh(_equipsave);
		if (_equipID == _equipsave.id)
		{
			this.SetControllerState("fate", 1);
		}
		else
		{
			this.SetControllerState("fate", 0);
		}
		// A host of 0 or less means nobody wears the item, so the owner label is cleared.
		if (base.equipsave.host <= 0)
		{
			this.SetControllerState("c2", 0);
			this.ownertext.text = string.Empty;
			return;
		}
		this.SetControllerState("c2", 1);
		this.ownertext.text = GameManager.localdata.GetHeroInfo(base.equipsave.host).name;
	}
}
