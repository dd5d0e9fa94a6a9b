/// <summary>
/// Orders heroes for the team list. Heroes on a country mission go last, and free heroes come
/// before slotted ones. Slotted heroes sort by ascending slot, and free heroes by higher quality,
/// then lower id.
/// </summary>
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
			int aSlot = GameManager.savedata.IsOnBattle(a.id);
			int bSlot = GameManager.savedata.IsOnBattle(b.id);
			HeroInfo aInfo = GameManager.localdata.GetHeroInfo(a.id);
			HeroInfo bInfo = GameManager.localdata.GetHeroInfo(b.id);
			bool aOnMission = GameManager.savedata.IsOnCountryMission(a.id);
			bool bOnMission = GameManager.savedata.IsOnCountryMission(b.id);
			// Two heroes both on a mission compare equal, leaving their order to the sort.
			if (aOnMission && !bOnMission)
			{
				result = 1;
			}
			else if (!aOnMission && bOnMission)
			{
				result = -1;
			}
			else if (!aOnMission && !bOnMission)
			{
				if (aSlot != 0 && bSlot == 0)
				{
					result = 1;
				}
				else
				{
					// Reached when both heroes are slotted or both are free; a free hero facing a
					// slotted one gets -1 below.
					if ((aSlot == 0) == (bSlot == 0))
					{
						if (aSlot != 0)
						{
							result = aSlot.CompareTo(bSlot);
							return result;
						}
						if (aInfo.quality < bInfo.quality)
						{
							result = 1;
							return result;
						}
						if (aInfo.quality == bInfo.quality && a.id > b.id)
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
