public class HeroComparerTrain : System.Collections.Generic.IComparer<HeroSave>
{
	public HeroComparerTrain()
	{
	}
	public int Compare(HeroSave a, HeroSave b)
	{
		int num = GameManager.savedata.IsOnBattle(a.id);
		int num2 = GameManager.savedata.IsOnBattle(b.id);
		HeroInfo heroInfo = GameManager.localdata.GetHeroInfo(a.id);
		HeroInfo heroInfo2 = GameManager.localdata.GetHeroInfo(b.id);
		int result;
		if (num == 0 && num2 != 0)
		{
			result = 1;
		}
		else
		{
			if ((num == 0) == (num2 == 0))
			{
				if (num != 0)
				{
					result = num.CompareTo(num2);
					return result;
				}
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
					result = heroInfo.id.CompareTo(heroInfo2.id);
					return result;
				}
				if (heroInfo.quality < heroInfo2.quality)
				{
					result = 1;
					return result;
				}
				if (heroInfo.quality == heroInfo2.quality)
				{
					if (a.lv < b.lv)
					{
						result = 1;
						return result;
					}
					if (a.lv == b.lv)
					{
						result = heroInfo.id.CompareTo(heroInfo2.id);
						return result;
					}
				}
			}
			result = -1;
		}
		return result;
	}
}
