/// <summary>
/// Orders heroes for healing: living wounded heroes by ascending HP percent, then heroes at or
/// below 0, then heroes at 100 or above.
/// </summary>
public class HeroComparerRecoverHp : System.Collections.Generic.IComparer<Hero>
{
	public HeroComparerRecoverHp()
	{
	}
	public int Compare(Hero a, Hero b)
	{
		int result;
		if (a == b)
		{
			result = 0;
		}
		else if (a.attribute.GetHpPercent() > b.attribute.GetHpPercent())
		{
			// Example: with a at 50 and b at 0 the result is -1, so the wounded hero goes first;
			// with a at 100 and b at 0 it is 1.
			if (b.attribute.GetHpPercent() <= 0f)
			{
				if (a.attribute.GetHpPercent() < 100f)
				{
					result = -1;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 1;
			}
		}
		else if (a.attribute.GetHpPercent() < b.attribute.GetHpPercent())
		{
			if (a.attribute.GetHpPercent() <= 0f)
			{
				if (b.attribute.GetHpPercent() > 0f && b.attribute.GetHpPercent() < 100f)
				{
					result = 1;
				}
				else
				{
					result = -1;
				}
			}
			else
			{
				result = -1;
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}
}
