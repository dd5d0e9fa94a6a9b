/*
 * Shows a hero's detail card, with a skeleton-animated model, name, level, star, piece progress,
 * attributes and fight power, and plays the hero's skill sound when the card is clicked.
 * Refresh(int, bool) rebuilds the model only when the hero changes or a rebuild is forced, records
 * the hero in currentid and then calls Refresh(int, int) with the saved level. The click handler
 * picks the sound from currentid, which stays 0 until the first model refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class HeroDetail : GPanelBase
{
	int currentid = 0;
	GTextField nameText;
	GTextField countText;
	GGraph iconGraph;
	GGraph fxGraph;
	GTextField attText;
	GTextField defText;
	GTextField hpText;
	GTextField def2Text;
	GTextField lvText;
	GComponent starCom;
	GComponent iconCom;
	GTextField fightpowerText;
	List<GComponent> skilllist = new List<GComponent>();
	public override void Init(GComponent c)
	{
		base.Init(c);
		// Clearing the skill list lets Init run again on the same panel without doubling its
		// entries.
		skilllist.Clear();
		nameText = gcom.GetChild("Name").asTextField;
		// count, graph, icon and star are optional in the layout; the other text children are read
		// unguarded and must exist.
		if(gcom.GetChild("count") != null)
			countText = gcom.GetChild("count").asTextField;
		if(gcom.GetChild("graph") != null)
			iconGraph = gcom.GetChild("graph").asGraph;
		gcom.onClick.Add(PlaySkillSound);
		if(gcom.GetChild("icon") != null)
			iconCom = gcom.GetChild("icon").asCom;
		if(gcom.GetChild("star") != null)
			starCom = gcom.GetChild("star").asCom;
		hpText = gcom.GetChild("Life").asTextField;
		attText = gcom.GetChild("Att").asTextField;
		defText = gcom.GetChild("Def").asTextField;
		def2Text = gcom.GetChild("Def2").asTextField;
		lvText = gcom.GetChild("lv").asTextField;
		fightpowerText = gcom.GetChild("fightpower").asTextField;
		// Collects up to three optional children, skill1 to skill3, skipping any that are missing.
		for (int i = 0; i < 3; i++) {
			if(c.GetChild("skill"+(i+1)) != null)
				skilllist.Add(c.GetChild("skill"+(i+1)).asCom);
		}
	}

	public void Refresh(int heroid,bool mustRefresh)
	{
		// Skips the model rebuild when the same hero is shown again, unless mustRefresh is set.
		if(currentid != heroid || mustRefresh)
		{
			if(iconGraph != null)
			{
				// Loads the prefab at sgry/hero0 followed by the id, e.g. sgry/hero05 for id 5,
				// and uses its child named skeleton.
				GameObject hero01 = (GameObject)GameObject.Instantiate(Resources.Load("sgry/hero0"+heroid));
				SkeletonAnimation skeletonAnimation1 = hero01.transform.Find("skeleton")
					.GetComponent<SkeletonAnimation>();
				// Controller c2 picks the pose: state 2 mirrors the model and freezes it with
				// timeScale 0, state 3 mirrors it, any other state shows it unmirrored; the size
				// of 100 per axis is the same in every case.
				if (GetControllerIndex("c2") == 2)
				{
					skeletonAnimation1.transform.localScale = new Vector3(-100, 100, 100);
					skeletonAnimation1.timeScale = 0;
				}
				else
				if (GetControllerIndex("c2") == 3)
				{
					skeletonAnimation1.transform.localScale = new Vector3(-100, 100, 100);
				}
				else
				{
					skeletonAnimation1.transform.localScale = new Vector3(100, 100, 100);
				}
				FairyGUI.GoWrapper wrap;
				wrap = new GoWrapper(skeletonAnimation1.gameObject);
				// The graph's previous display object is disposed before the new wrapper replaces
				// it, so earlier models are not left behind.
				if(iconGraph.displayObject != null)
					iconGraph.displayObject.Dispose();
				iconGraph.SetNativeObject(wrap);
				GameObject.Destroy(hero01);
			}
			currentid = heroid;

		}		
		Refresh(heroid,GameManager.savedata.GetHeroSave(heroid).lv);
	}
	/// <summary>
	/// lv only changes the level label; star, piece progress and attributes come from the hero's
	/// save.
	/// </summary>
	public void Refresh(int heroid,int lv)
	{
		HeroInfo info = GameManager.localdata.GetHeroInfo(heroid);
		HeroSave save = GameManager.savedata.GetHeroSave(heroid);
		SetControllerState("soldier",(int)GameManager.localdata.GetSoldierInfo(info.soldierid).type);
		SetControllerState("country",(int)info.country);
		if(GetController("quality") != null)
			SetControllerState("quality",(int)info.quality);
		if(countText != null)
		{
			// At star 5 the count shows a full-star label; otherwise owned pieces over pieces
			// needed, with 0 owned when there is no piece save, e.g. "0/30".
			if (save.star == 5)
			{
				countText.text = "已满星";
			}
			else
			{
				int nu = 0;
				HeroPieceSave savepiece = GameManager.savedata.GetHeroPieceSave(info.id);
				if(savepiece != null)
				{
					nu = savepiece.count;
				}
				countText.text = nu +"/"+GameManager.localdata.GetComposeAllCount(info.quality,save.star);
			}
		}
		if(starCom != null)
		{
			starCom.GetController("c1").SetSelectedIndex(save.star);
		}
		nameText.text = info.name;
		lvText.text = "等级：" + lv;
		Attribute att = GameManager.GetInstance().GetHeroAttribute(save);
		hpText.text = att.maxhp + "";
		attText.text = att.att + "";
		defText.text = att.def + "";
		def2Text.text = att.def2 + "";
		fightpowerText.text = "战斗力：" + att.fightpower +"";
	}

	void PlaySkillSound()
	{
		HeroInfo info = GameManager.localdata.GetHeroInfo(currentid);
		AudioManager.GetInstance().PlaySound("skill/"+info.skillsound);
	}
}
