public class HeroComparerMissionSend : System.Collections.Generic.IComparer<HeroSave>
{
	private Country campCountry;
	public HeroComparerMissionSend(Country _campCountry)
	{
		this.campCountry = _campCountry;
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
			int fightpower = GameManager.GetInstance().GetHeroAttribute(a).fightpower;
			int fightpower2 = GameManager.GetInstance().GetHeroAttribute(b).fightpower;
			if (num != 0 && num2 == 0)
			{
				result = 1;
			}
			else if (num == num2 || (num != 0 && num2 != 0))
			{
				if (heroInfo.country != this.campCountry && heroInfo2.country == this.campCountry)
				{
					result = 1;
				}
				else if (heroInfo.country == this.campCountry && heroInfo2.country != this.campCountry)
				{
					result = -1;
				}
				else
				{
					if (fightpower < fightpower2)
					{
						result = 1;
						return result;
					}
					if (fightpower == fightpower2)
					{
						if (a.id > b.id)
						{
							result = 1;
						}
						else if (a.id < b.id)
						{
							result = -1;
						}
						else
						{
							result = 0;
						}
						return result;
					}
					result = -1;
				}
			}
			else
			{
				result = -1;
			}
		}
		return result;
	}
}
