/*
 * Shows the AI battle defeat screen with the player's rank. Show(true) builds the FairyGUI
 * component on first use, locks input, plays the defeat sound and calls Refresh. Refresh picks an
 * opening transition from the current rank stars and rank. When that transition ends,
 * ShowButtonAct unlocks input, either directly or after the GoDown rank animation and a delay.
 * Hiding the panel removes the UI package and disposes the panel, so the next Show builds it
 * again.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AILosePanel : GPanelBase
{
	private RankUI rankui = new RankUI();

	private MonoComponent mono;

	private ControlUITVG control;

	private static AILosePanel _instance;

	public AILosePanel()
	{
	}

	public void DetailBtn()
	{
		BattleDetailPanel.GetInstance().Show(true);
	}

	public static AILosePanel GetInstance()
	{
		if (AILosePanel._instance == null)
		{
			AILosePanel._instance = new AILosePanel();
		}
		return AILosePanel._instance;
	}

	private IEnumerator ShowButton(float time)
	{
		// Turns seconds into fixed-update ticks, treating each tick as 0.02 s. For the 2 s that
		// GoDown passes, frames is 100, and because the loop runs while i <= frames it waits 101
		// ticks.
		float frames = time / 0.02f;
		for (int i = 0; i <= frames; i++)
		{
			yield return new WaitForFixedUpdate();
		}
		this.ShowButtonAct();
		yield break;
	}

	private void ShowButtonAct()
	{
		// This is the single place that gives input back after Show(true) took it away. It
		// switches controller c2 to show the buttons, focuses the current TV button and turns
		// touch back on.
		this.SetControllerState("c2", 1, false);
		this.control.nowBtn.ChooseNow(true, false);
		this.gcom.touchable = true;
		if (this.control)
		{
			this.control.StopReceivingTouch = false;
		}
	}

	public override void Show(bool b)
	{
		// The component is built here on the first Show, and again after a hide has disposed it.
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/battlelose");
			GComponent gComponent = UIPackage.CreateObject("battlelose", "AILosePanel").asCom;
			GRoot.inst.AddChild(gComponent);
			this.Init(gComponent);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			GameManager.savedata.SetAIBattling(false, false, false);
			// Touch and TV key input stay locked until ShowButtonAct runs at the end of the
			// opening animation.
			this.gcom.touchable = false;
			AudioManager.GetInstance().PlaySound("Defense_Fail");
			UIControlG.GetInstance().changeUIImmediatly(this);
			if (this.control)
			{
				this.control.StopReceivingTouch = true;
			}
			// Restores normal game speed in case the battle ended while time was scaled.
			Time.timeScale = 1f;
			this.Refresh();
			GameManager.GetInstance().backtype = BackMainType.AILOSE;
		}
		else
		{
			UIPackage.RemovePackage("ui/battlelose");
			this.Dispose();
		}
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		this.rankui.Init(c.GetChild("myrank").asCom);
		this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		// BackBtnCeshi gets a click handler but is left out of the TV navigation table, so only
		// Detail and Back can be reached with keys.
		GObject child = c.GetChild("BackBtnCeshi");
		child.onClick.Add(this.BackBtnCeshi);
		GObject gObject = c.GetChild("BackBtn");
		gObject.onClick.Add(this.BackBtn);
		GObject child1 = c.GetChild("DetailBtn");
		child1.onClick.Add(this.DetailBtn);
		List<TVBtnG> tVBtnGs = new List<TVBtnG>();
		tVBtnGs.Add(UIManager.GetInstance().AddTvBtnG(child1));
		tVBtnGs.Add(UIManager.GetInstance().AddTvBtnG(gObject));
		this.control.isGetOldBut = true;
		this.control.refreshButtonsTable(tVBtnGs, tVBtnGs.Count, tVBtnGs.Count, 1, 1, 0);
		this.mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
	}

	private void BackBtn()
	{
		this.Show(false);
		BattleManager.GetInstance().EndBattle();
		LoadingPanel.GetInstance().UnloadScene(() => MainMenu.GetInstance().Show(true));
	}

	private void BackBtnCeshi()
	{
		this.Show(false);
		UIControlG.GetInstance().changeUIImmediatly(TestPanel.GetInstance());
	}

	private void GoDown()
	{
		this.rankui.GoDown();
		this.mono.StartCoroutine(this.ShowButton(2f));
	}

	private void Refresh()
	{
		// When stars remain, controller c1 shows the star count before MinusRankStar is called, so
		// the animation starts from the old value.
		if (GameManager.savedata.account.rankstar != 0)
		{
			this.SetControllerState("c1", GameManager.savedata.account.rankstar, false);
			GameManager.savedata.MinusRankStar();
			this.rankui.Refresh(true, 3);
			this.gcom.GetTransition("openAct12").Play(this.ShowButtonAct);
		}
		else
		{
			this.rankui.Refresh(true, 3);
			// At rank 1 the rank cannot drop, so the buttons appear right after the transition. At
			// any other rank GoDown plays first.
			if (GameManager.savedata.account.rank == 1)
			{
				this.gcom.GetTransition("openAct0").Play(this.ShowButtonAct);
			}
			else
			{
				this.gcom.GetTransition("openAct0").Play(this.GoDown);
			}
			GameManager.savedata.MinusRankStar();
		}
	}
}
