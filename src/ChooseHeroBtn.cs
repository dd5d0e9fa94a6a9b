/*
 * Drives a hero button in the hero selection panel: Refresh shows a HeroSave's icon, level, star,
 * quality and status, and choosing or clicking reports the hero to ChooseHeroPanel. Selection runs
 * an endless bob of the upGroup child between y 12 and 0, and deselection drops it to y 21. The
 * two tween fields are the shared state: the bob loop only continues while unchooseTween is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FairyGUI;

public class ChooseHeroBtn : GPanelBase
{
	public HeroSave herosave;
	
	public int Index;
	
	public GTweener chooseTween;
	public GTweener unchooseTween;
	
	/// <summary>
	/// ChooseAniPing and ChooseAniPang chain each other through OnComplete, each tween taking 0.5
	/// s, so the loop ends once unchooseTween is set.
	/// </summary>
	public void ChooseAniPing()
	{
		if(unchooseTween == null)
		chooseTween = gcom.GetChild("upGroup").TweenMoveY(12,0.5f).SetEase(EaseType.Linear).OnComplete(ChooseAniPang);
	}

	void ChooseAniPang()
	{
		if(unchooseTween == null)
		chooseTween = gcom.GetChild("upGroup").TweenMoveY(0,0.5f).SetEase(EaseType.Linear).OnComplete(ChooseAniPing);
	}

	public override void Init(GComponent c)
	{
		base.Init(c);

		// The TV button handlers and the click handler are wired only when the display object's
		// GameObject already has a TVBtnG component.
		TVBtnG tvbtng = c.displayObject.gameObject.GetComponent<TVBtnG>();
		if(tvbtng)
		{
			tvbtng.tvonchoose = OnChoose;
			tvbtng.tvchoosefalse = ChooseFalse;
			c.onClick.Add(OnClick);
		}
	}
	public void Refresh(HeroSave save,ChooseHeroType type)
	{
		Show(true);
		herosave = save;
		HeroInfo info = GameManager.localdata.GetHeroInfo(save.id);
		gcom.GetChild("icon").icon = "ui://Lib/"+info.icon;
		gcom.text = info.name;
		gcom.GetChild("lv").text = "Lv"+save.lv;
		SetControllerState("star",save.star);
		SetControllerState("quality",(int)info.quality);
		int nu = GameManager.savedata.IsOnBattle(save.id);
		// Status controller c1: the TRAIN type always shows 0; otherwise 0 when IsOnBattle returns
		// 0, 1 when it is non-zero, and 2 when the hero is on a country mission, which overrides
		// the battle state.
		if(type == ChooseHeroType.TRAIN)
		{
			SetControllerState("c1",0);
		}
		else
		{
			if(nu == 0)
				SetControllerState("c1",0);
			else 
				SetControllerState("c1",1);
			if(GameManager.savedata.IsOnCountryMission(save.id))
				SetControllerState("c1",2);
		}
	}
	
	public void OnChoose()
	{
		// Empty slots, with no save or an id of 0 or below, neither report a choice nor animate.
		if(herosave != null && herosave.id > 0)
		{
			ChooseHeroPanel.GetInstance().ChooseHero(GetComponent<TVBtnG>().btnIndex,true,herosave.id);
			OnChooseAni();
		}
	}

	void OnChooseAni()
	{
		// The select animation plays only after all three guides are finished.
		if(Guide03.GetInstance().guideOver&&GuideCountry.GetInstance().guideOver&&Guide02.GetInstance().guideOver)
		{
			if(unchooseTween != null)
			{
				// Kill(true) completes the drop tween, so upGroup ends at its drop position before
				// the new tween moves it to 0 and starts the bob loop.
				unchooseTween.Kill(true);
				unchooseTween = null;
			}
			chooseTween = gcom.GetChild("upGroup").TweenMoveY(0,0.5f).OnComplete(()=>{
				ChooseAniPing();
			});
		}
	}

	void ChooseFalse()
	{
		// unchooseTween is assigned before chooseTween is killed: Kill(true) fires the bob's
		// completion callback, and with unchooseTween already set that callback starts no new
		// tween, which stops the loop.
		unchooseTween = gcom.GetChild("upGroup").TweenMoveY(21,0.2f).OnComplete(()=>{unchooseTween = null;});
		if(chooseTween != null)
			chooseTween.Kill(true);
	}

	public void OnClick()
	{
		if(herosave != null && herosave.id > 0)
		{
			ChooseHeroPanel.GetInstance().ClickHero(herosave);
		}
	}
}
