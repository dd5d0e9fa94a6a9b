/// <summary>
/// Orders heroes for a mission: heroes in no battle slot come first, then heroes of campCountry,
/// then higher fight power, then lower id.
/// </summary>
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
			int aSlot = GameManager.savedata.IsOnBattle(a.id);
			int bSlot = GameManager.savedata.IsOnBattle(b.id);
			HeroInfo aInfo = GameManager.localdata.GetHeroInfo(a.id);
			HeroInfo bInfo = GameManager.localdata.GetHeroInfo(b.id);
			// Fight power is recomputed on every comparison, so each compare calls
			// GetHeroAttribute twice.
			int aFightPower = GameManager.GetInstance().GetHeroAttribute(a).fightpower;
			int bFightPower = GameManager.GetInstance().GetHeroAttribute(b).fightpower;
			// Slot values count only as zero or nonzero, so any two slotted heroes fall through to
			// the country test.
			if (aSlot != 0 && bSlot == 0)
			{
				result = 1;
			}
			else if (aSlot == bSlot || (aSlot != 0 && bSlot != 0))
			{
				if (aInfo.country != this.campCountry && bInfo.country == this.campCountry)
				{
					result = 1;
				}
				else if (aInfo.country == this.campCountry && bInfo.country != this.campCountry)
				{
					result = -1;
				}
				else
				{
					if (aFightPower < bFightPower)
					{
						result = 1;
						return result;
					}
					if (aFightPower == bFightPower)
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
				// Reached when a has no slot and b has one, putting the free hero first.
				result = -1;
			}
		}
		return result;
	}
}
