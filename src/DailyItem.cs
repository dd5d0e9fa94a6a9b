/*
 * Displays one daily stage: its name, the attempts left today and, for the third stage only, chest
 * rewards. Init must run before Refresh, since it creates the three RewardItem slots from children
 * item1 to item3. Refresh(mapSave, index) must run before Refresh() or OnClick, because both read
 * mapSave.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class DailyItem : GPanelBase
{
	public int MapID;
	public MapSceneSave mapSave;
	public int index;
	List<RewardItem> rewardirtems=new List<RewardItem>();
	public override void Init(GComponent c)
	{
		base.Init(c);

		for(int i = 0; i < 3; i++)
		{
			RewardItem rewardItem=new RewardItem();
			rewardItem.Init(gcom.GetChild("item"+(i+1)).asCom);
			rewardirtems.Add(rewardItem);
		}
	}
	public void Refresh(MapSceneSave mapSave,int index)
	{
		this.index = index;
		this.mapSave = mapSave;
		gcom.text = "[color=#FFFFFF,#FFD500]" + mapSave.GetInfo().name + "[/color]";
		Refresh();
	}
	public void Refresh()
	{
		// Attempts left are MaxLevelChallengeTimes minus challengeTimes. With a maximum of 3 and
		// one used, the text shows 2/3.
		if(mapSave.challengeTimes==GameManager.GetInstance().MaxLevelChallengeTimes)
		{
			gcom.GetChild("challengeTimes").text = "今日挑战次数：0/" + GameManager.GetInstance().MaxLevelChallengeTimes;
		}
		else
		{
			gcom.GetChild("challengeTimes").text = "今日挑战次数：" + (GameManager.GetInstance().MaxLevelChallengeTimes - mapSave.challengeTimes) + "/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        }
		// Only index 2 gets chests. Slot k gets chest id k when all equipment of the k-th quality
		// (Blue, Purple, Orange) is owned, and the other slots are left as they were.
		if(index==2)
		{
			if(GameManager.savedata.HasAllEquipByQuality(Quality.Blue))
			{
				Reward reward = new Reward();
				reward.type = RewardType.Chest;
				reward.id = 1;
				reward.count = 1;
				rewardirtems[0].Refresh(reward, 2);
			}
			if (GameManager.savedata.HasAllEquipByQuality(Quality.Purple))
			{
				Reward reward = new Reward();
				reward.type = RewardType.Chest;
				reward.id = 2;
				reward.count = 1;
				rewardirtems[1].Refresh(reward, 2);
			}
			if (GameManager.savedata.HasAllEquipByQuality(Quality.Orange))
			{
				Reward reward = new Reward();
				reward.type = RewardType.Chest;
				reward.id = 3;
				reward.count = 1;
				rewardirtems[2].Refresh(reward, 2);
			}
		}
	}
	public void OnClick()
	{
		// When the used count equals the maximum, a click only shows a notice; otherwise the
		// detail panel is refreshed with this stage.
		if (mapSave.challengeTimes == GameManager.GetInstance().MaxLevelChallengeTimes)
		{
			NoticePanel.GetInstance().Refresh("今日次数已用完");
			return;
		}
		DailyLevelDetailPanel.GetInstance().Refresh(mapSave);
	}
}
