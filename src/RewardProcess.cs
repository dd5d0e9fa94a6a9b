/// <summary>
/// Pairs a reward with how it is handled, plus optional hero or equipment save data and an unlock
/// id; the setters store new save objects built from their arguments.
/// </summary>
public class RewardProcess
{
	public Reward rewarddata;
	public RewardActionType actiontype;
	public HeroSave herosave;
	public EquipSave equipsave;
	public int unlockid;
	public int UpCount = 1;
	public RewardProcess(Reward _reward, RewardActionType _actiontype)
	{
		this.rewarddata = _reward;
		this.actiontype = _actiontype;
	}
	public void SetHeroSave(HeroSave _herosave)
	{
		this.herosave = new HeroSave(_herosave);
	}
	public void SetEquipSave(EquipSave _equipsave)
	{
		this.equipsave = new EquipSave(_equipsave);
	}
}
