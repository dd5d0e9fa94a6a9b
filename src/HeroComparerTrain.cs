/// <summary>
/// Orders heroes for training. Slotted heroes come first, by ascending slot. Free heroes below
/// level 100 follow, by higher quality, then higher level, then lower hero info id. Free level 100
/// heroes go last, by info id.
/// </summary>
public class HeroComparerTrain : System.Collections.Generic.IComparer<HeroSave>
{
	public HeroComparerTrain()
	{
	}
	/// <summary>
	/// There is no same-object check; the same hero compares equal through equal slots or equal
	/// info ids.
	/// </summary>
	public int Compare(HeroSave a, HeroSave b)
	{
		int aSlot = GameManager.savedata.IsOnBattle(a.id);
		int bSlot = GameManager.savedata.IsOnBattle(b.id);
		HeroInfo aInfo = GameManager.localdata.GetHeroInfo(a.id);
		HeroInfo bInfo = GameManager.localdata.GetHeroInfo(b.id);
		int result;
		if (aSlot == 0 && bSlot != 0)
		{
			result = 1;
		}
		else
		{
			if ((aSlot == 0) == (bSlot == 0))
			{
				if (aSlot != 0)
				{
					result = aSlot.CompareTo(bSlot);
					return result;
				}
				// Free heroes at exactly level 100 drop behind every free hero at any other level.
				if (a.lv == 100 && b.lv != 100)
				{
					result = 1;
					return result;
				}
				if (a.lv != 100 && b.lv == 100)
				{
					result = -1;
					return result;
				}
				if (a.lv == 100 && b.lv == 100)
				{
					result = aInfo.id.CompareTo(bInfo.id);
					return result;
				}
				if (aInfo.quality < bInfo.quality)
				{
					result = 1;
					return result;
				}
				if (aInfo.quality == bInfo.quality)
				{
					if (a.lv < b.lv)
					{
						result = 1;
						return result;
					}
					if (a.lv == b.lv)
					{
						result = aInfo.id.CompareTo(bInfo.id);
						return result;
					}
				}
			}
			result = -1;
		}
		return result;
	}
}
