/*
 * Plays a full-screen cloud transition that covers a switch between screens. t0 plays forward to
 * cover the screen. The unused assets are then unloaded and the caller's action runs. The
 * transition plays back, and afterwards the panel hides and runs guide and panel follow-ups. TV
 * key input is blocked from Show(true) until Show(false).
 */
using FairyGUI;
using System;
using UnityEngine;

public class CloudPanel : GPanelBase
{
	private static CloudPanel _instance;

	public CloudPanel()
	{
	}

	public static CloudPanel GetInstance()
	{
		if (CloudPanel._instance == null)
		{
			CloudPanel._instance = new CloudPanel();
		}
		return CloudPanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
	}

	public void Refresh(Action action)
	{
		this.Show(true);
		this.gcom.GetTransition("t0").Play(new PlayCompleteCallback(() => {
			// Runs while the clouds cover the screen. Garbage collection is skipped when
			// skiploading is set.
			Resources.UnloadUnusedAssets();
			if (!GameManager.GetInstance().skiploading)
			{
				GC.Collect();
			}
			action();
			// Input is blocked again after action runs, so keys stay off through the reverse play
			// until Show(false) turns them back on.
			UIControlG.CanResponseKeyControlUITV = false;
			this.gcom.GetTransition("t0").PlayReverse(1, 1f, new PlayCompleteCallback(() => {
				this.Show(false);
				if (!Guide01.GetInstance().guideOver || !Guide02.GetInstance().guideOver || !GuideSpecial.GetInstance().guideOver)
				{
					GameManager.GetInstance().CheckGuide();
				}
				if (GameManager.savedata.account.guide[9] == 0 && CountryFightPanel.GetInstance().gcom != null && CountryFightPanel.GetInstance().gcom.visible)
				{
					GuideCountryFight.GetInstance().Show(true);
				}
				if (ChooseLevelPanel.GetInstance().transform != null)
				{
					ChooseLevelPanel.GetInstance().CheckBox();
				}
				if (CountryFightPanel.GetInstance().transform != null)
				{
					CountryFightPanel.GetInstance().OpenComplete();
				}
			}));
		}));
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/cloud");
			GComponent gComponent = UIPackage.CreateObject("cloud", "CloudPanel").asCom;
			GRoot.inst.AddChild(gComponent);
			// With sorting order 497, the clouds draw above GRoot children that have a lower
			// order.
			gComponent.sortingOrder = 497;
			this.Init(gComponent);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			UIControlG.CanResponseKeyControlUITV = false;
			return;
		}
		UIControlG.CanResponseKeyControlUITV = true;
		UIPackage.RemovePackage("ui/cloud");
		this.Dispose();
	}
}
