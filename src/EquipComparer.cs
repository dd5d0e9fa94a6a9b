using System.Collections.Generic;

public class EquipComparer : IComparer<EquipSave>
{
	private List<string> mlist;

	private int mheroid;

	private int mequipID;

	public EquipComparer(List<string> list, int heroid = 0, int equipID = 0)
	{
		this.mlist = list;
		this.mheroid = heroid;
		this.mequipID = equipID;
	}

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
		for (int i = 0; i < this.mlist.Count; i++)
		{
			if (this.mlist[i] == "own" && this.mheroid > 0)
			{
				int num = this.CompareOwn(a, b);
				if (num != 0)
				{
					return num;
				}
			}
			else if (this.mlist[i] == "host")
			{
				int num1 = this.CompareHost(a, b);
				if (num1 != 0)
				{
					return num1;
				}
			}
			else if (this.mlist[i] == "qua")
			{
				int num2 = this.CompareQua(a, b);
				if (num2 != 0)
				{
					return num2;
				}
			}
			else if (this.mlist[i] == "id")
			{
				int num3 = this.CompareID(a, b);
				if (num3 != 0)
				{
					return num3;
				}
			}
			else if (this.mlist[i] == "step")
			{
				int num4 = this.CompareStep(a, b);
				if (num4 != 0)
				{
					return num4;
				}
			}
		}
		return 0;
	}
}
