/*
 * Orders EquipSave items by a caller-given list of keys: "own", "host", "qua", "id" and "step".
 * Compare tries the keys in list order and returns the first result that is not zero. Unknown keys
 * are skipped. "own" is skipped when no hero id above 0 was given. Every helper treats two saves
 * with the same id as equal.
 */
using System.Collections.Generic;

public class EquipComparer : IComparer<EquipSave>
{
	private List<string> order;

	private int mheroid;

	private int mequipID;

	public EquipComparer(List<string> list, int heroid = 0, int equipID = 0)
	{
		this.order = list;
		this.mheroid = heroid;
		this.mequipID = equipID;
	}

	/// <summary>
	/// An unworn item (host 0) sorts before a worn one (host above 0). Any other pair, including
	/// negative hosts, counts as equal.
	/// </summary>
	private int CompareHost(EquipSave a, EquipSave b)
	{
		if (a.id == b.id)
		{
			return 0;
		}
		if (a.host > 0 && b.host == 0)
		{
			return 1;
		}
		if (a.host != 0 || b.host <= 0)
		{
			return 0;
		}
		return -1;
	}

	private int CompareID(EquipSave a, EquipSave b)
	{
		if (a.id == b.id)
		{
			return 0;
		}
		if (a.id > b.id)
		{
			return 1;
		}
		return -1;
	}

	/// <summary>
	/// The item whose id equals mequipID sorts first. For ChangeEquipPanel this is the hero's fate
	/// equip.
	/// </summary>
	private int CompareOwn(EquipSave a, EquipSave b)
	{
		if (a.id == b.id)
		{
			return 0;
		}
		if (a.id == this.mequipID && b.id != this.mequipID)
		{
			return -1;
		}
		if (a.id != this.mequipID && b.id == this.mequipID)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Higher quality sorts first.
	/// </summary>
	private int CompareQua(EquipSave a, EquipSave b)
	{
		if (a.id == b.id)
		{
			return 0;
		}
		EquipInfo info = a.GetInfo();
		EquipInfo equipInfo = b.GetInfo();
		if (info.quality > equipInfo.quality)
		{
			return -1;
		}
		if (info.quality < equipInfo.quality)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Despite the name, this compares star, with more stars first.
	/// </summary>
	private int CompareStep(EquipSave a, EquipSave b)
	{
		if (a.id == b.id)
		{
			return 0;
		}
		if (a.star > b.star)
		{
			return -1;
		}
		if (a.star < b.star)
		{
			return 1;
		}
		return 0;
	}

	public int Compare(EquipSave a, EquipSave b)
	{
		for (int i = 0; i < this.order.Count; i++)
		{
			// Example with order own, host, qua, id: for two unworn non-fate items of the same
			// quality, own and host return 0 and qua returns 0, so the lower id wins.
			if (this.order[i] == "own" && this.mheroid > 0)
			{
				int result = this.CompareOwn(a, b);
				if (result != 0)
				{
					return result;
				}
			}
			else if (this.order[i] == "host")
			{
				int result = this.CompareHost(a, b);
				if (result != 0)
				{
					return result;
				}
			}
			else if (this.order[i] == "qua")
			{
				int result = this.CompareQua(a, b);
				if (result != 0)
				{
					return result;
				}
			}
			else if (this.order[i] == "id")
			{
				int result = this.CompareID(a, b);
				if (result != 0)
				{
					return result;
				}
			}
			else if (this.order[i] == "step")
			{
				int result = this.CompareStep(a, b);
				if (result != 0)
				{
					return result;
				}
			}
		}
		return 0;
	}
}
