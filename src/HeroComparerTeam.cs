public class HeroComparerTeam : System.Collections.Generic.IComparer<HeroSave>
{
	public HeroComparerTeam()
	{
	}
	public int Compare(HeroSave a, HeroSave b)
	{
		int result;
		if (a == b)
		{
			result = 0;
		}
		else
		{
			int num = GameManager.savedata.IsOnBattle(a.id);
			int num2 = GameManager.savedata.IsOnBattle(b.id);
			HeroInfo heroInfo = GameManager.localdata.GetHeroInfo(a.id);
			HeroInfo heroInfo2 = GameManager.localdata.GetHeroInfo(b.id);
			bool flag3 = GameManager.savedata.IsOnCountryMission(a.id);
			bool flag4 = GameManager.savedata.IsOnCountryMission(b.id);
			if (flag3 && !flag4)
			{
				result = 1;
			}
			else if (!flag3 && flag4)
			{
				result = -1;
			}
			else if (!flag3 && !flag4)
			{
				if (num != 0 && num2 == 0)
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
						if (heroInfo.quality < heroInfo2.quality)
						{
							result = 1;
							return result;
						}
						if (heroInfo.quality == heroInfo2.quality && a.id > b.id)
						{
							result = 1;
							return result;
						}
					}
					result = -1;
				}
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}
}
