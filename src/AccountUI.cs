/*
 * Fills an account header component with save data (currency, nickname, fight power, power and a
 * leader icon) or, through the three-argument overload, with values passed in directly. The
 * parameterless Refresh reads GameManager.savedata, and Init adds nothing to the base setup, so
 * any Refresh can run once Init has run.
 */
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class AccountUI : GPanelBase
{
	public override void Init(GComponent c)
	{
		base.Init(c);
	}
	
	public void Refresh()
	{
		Refresh(GameManager.savedata);
	}
	
	public void Refresh(SaveData saveData)
	{
		// Every child lookup is guarded, so one method serves layouts that contain only some of
		// these fields.
		if(gcom != null)
		{
			if(gcom.GetChild("diamond") != null)
				gcom.GetChild("diamond").text =  saveData.account.diamond + "";
			if(gcom.GetChild("coin") != null)
				gcom.GetChild("coin").text = saveData.account.coin + "";
			if(gcom.GetChild("nickname") != null)
				gcom.GetChild("nickname").text = saveData.account.nickname + "";
			if(gcom.GetChild("fightpower") != null)
				gcom.GetChild("fightpower").text = GameManager.GetInstance().GetFightPower(saveData)+ "";
			if(gcom.GetChild("power") != null)
				gcom.GetChild("power").text = saveData.account.power + "/" + GameManager.GetInstance().MaxPower;
			// GetTeamBest is called twice; the icon is set only when it returns a hero, otherwise
			// the previous icon stays.
			if(gcom.GetChild("leader") != null && GameManager.GetInstance().GetTeamBest(null,saveData)!=null)
				gcom.GetChild("leader").icon = "ui://Lib/"+GameManager.GetInstance().GetTeamBest(null,saveData).icon;
		}
	}
	public void Refresh(string leader, string nickname, int fightpower)
	{
		if(gcom != null)
		{
			// Switches controller c2 to state 1 and writes the nickname2 and fightpower2 children;
			// these lookups are unguarded, so the layout must contain those children and leader.
			SetControllerState("c2", 1);
			gcom.GetChild("leader").asLoader.url = "ui://Lib/"+leader;
			gcom.GetChild("nickname2").text = nickname + "";
			gcom.GetChild("fightpower2").text = fightpower + "";
		}
	}
	
}
