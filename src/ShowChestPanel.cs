/*
 * Reveals exactly ten rewards one after another. Refresh fills the ten item slots, queues one
 * reward process per item and starts ShowItem. ShowItem plays each item's animation, then ShowPub
 * either hands that item's process to ShowAllRewardManager or moves straight on. When the
 * control's onPanelBack fires, ShowItem resumes with the next item; after the tenth, the close
 * button appears and touch is enabled again. Show(true) resets the index, blocks touch and lowers
 * the volume, and Show(false) unloads the package and disposes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ShowChestPanel : GPanelBase
{
	public bool isshowover;

	private ControlUITVG control;

	private static ShowChestPanel _instance;

	private List<RewardItem> rewarditemlist = new List<RewardItem>();

	private MonoComponent mono;

	/// <summary>
	/// Index of the last Equip or Hero reward, or -1 if there is none. That item gets a sound and a
	/// delayed handoff.
	/// </summary>
	private int wholeIndex;

	private List<Reward> rewardlist;

	/// <summary>
	/// This is fixed at 10, so Refresh needs at least ten rewards and Init at least ten item
	/// children.
	/// </summary>
	private int showcount = 10;

	private int showNowIndex;

	private Queue<List<RewardProcess>> processList = new Queue<List<RewardProcess>>();

	private List<RewardProcess> process;

	private GObject closebtn;

	public static ShowChestPanel GetInstance()
	{
		if (ShowChestPanel._instance == null)
		{
			ShowChestPanel._instance = new ShowChestPanel();
		}
		return ShowChestPanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		this.closebtn = c.GetChild("CloseBtn");
		this.closebtn.onClick.Add(this.Close);
		TVBtnG tVBtnG = UIManager.GetInstance().AddTvBtnG(this.closebtn);
		this.control.backBtn = tVBtnG;
		this.closebtn.visible = false;
		this.rewarditemlist.Clear();
		for (int i = 0; i < 10; i++)
		{
			RewardItem rewardItem = new RewardItem();
			rewardItem.Init(c.GetChild("item" + (i + 1)).asCom);
			this.rewarditemlist.Add(rewardItem);
		}
		List<TVBtnG> list = new List<TVBtnG>();
		list.Add(tVBtnG);
		this.control.refreshButtonsTable(list, list.Count, 1, 1, 0, 0);
		this.mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
		this.control.onPanelBack = delegate
		{
			this.mono.StartCoroutine(this.ShowItem());
		};
	}

	public void Refresh(List<Reward> _rewardlist)
	{
		this.Show(true);
		this.isshowover = false;
		this.rewardlist = _rewardlist;
		this.closebtn.visible = false;
		this.wholeIndex = -1;
		for (int i = 0; i < this.showcount; i++)
		{
			this.rewarditemlist[i].Refresh(this.rewardlist[i], 2);
			if (this.rewardlist[i].type == RewardType.Equip || this.rewardlist[i].type == RewardType.Hero)
			{
				this.wholeIndex = i;
				this.rewarditemlist[i].SetControllerState("c4", 1);
			}
		}
		// The coroutine can start before the queue is filled because, at index 0, ShowItem yields
		// for 50 fixed steps before its first Dequeue.
		this.mono.StartCoroutine(this.ShowItem());
		this.processList.Clear();
		for (int j = 0; j < this.showcount; j++)
		{
			List<Reward> list = new List<Reward>();
			list.Add(this.rewardlist[j]);
			List<RewardProcess> item = GameManager.GetInstance().ToGetReward(list, true);
			this.processList.Enqueue(item);
		}
	}

	public void OpenAction()
	{
		this.isshowover = true;
		this.closebtn.visible = true;
		this.control.showChooseBtn(true);
	}

	private void ShowPub()
	{
		if (this.process.Count > 0)
		{
			// showNowIndex has already been incremented, so this test matches the item just shown.
			// For example, wholeIndex 4 meets showNowIndex 5 here.
			if (this.wholeIndex + 1 == this.showNowIndex)
			{
				this.mono.StartCoroutine(this.WaitShow());
			}
			else
			{
				ShowAllRewardManager.GetInstance().BeginShow(this.process, false, null, true);
				ShowAllRewardManager.GetInstance().needRemovePackage = false;
			}
		}
		else
		{
			this.mono.StartCoroutine(this.ShowItem());
		}
	}

	private IEnumerator WaitShow()
	{
		// Waits 25 fixed steps before the handoff, giving the Equip or Hero item extra time on
		// screen.
		int sum = 0;
		while (sum < 25)
		{
			yield return new WaitForFixedUpdate();
			sum++;
		}
		ShowAllRewardManager.GetInstance().BeginShow(this.process, false, null, true);
		ShowAllRewardManager.GetInstance().needRemovePackage = false;
		yield break;
	}

	private IEnumerator ShowItem()
	{
		// Only the first item waits, for 50 fixed steps after the openAct transition started in
		// Show.
		if (this.showNowIndex == 0)
		{
			int sum = 0;
			while (sum < 50)
			{
				yield return new WaitForFixedUpdate();
				sum++;
			}
		}
		if (this.showNowIndex < this.showcount)
		{
			this.process = this.processList.Dequeue();
			if (this.wholeIndex == this.showNowIndex)
			{
				AudioClip clip = Resources.Load("sgry/sound/ui/z_ui_chouka") as AudioClip;
				AudioSource.PlayClipAtPoint(clip, new Vector3(0f, 0f, -10f));
			}
			this.rewarditemlist[this.showNowIndex].gcom.GetTransition("t0").Play(null);
			this.showNowIndex++;
			int sum = 0;
			while (sum < 15)
			{
				yield return new WaitForFixedUpdate();
				sum++;
			}
			this.ShowPub();
		}
		else
		{
			// Past the last item, the volume goes from 0.3 back to 0.7 and touch, blocked by
			// Show(true), is restored.
			AudioManager.GetInstance().SetVolume(0.7f);
			this.OpenAction();
			this.control.StopReceivingTouch = false;
			this.gcom.touchable = true;
			this.SetControllerState("c2", 1);
		}
		yield break;
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			if (UIPackage.GetByName("rewardget") == null)
			{
				UIPackage.AddPackage("ui/rewardget");
			}
			GComponent gcom = UIPackage.CreateObject("rewardget", "ShowChestPanel").asCom;
			GRoot.inst.AddChild(gcom);
			this.Init(gcom);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			UIControlG.GetInstance().addUI(this);
			this.control.StopReceivingTouch = true;
			this.gcom.touchable = false;
			this.showNowIndex = 0;
			AudioManager.GetInstance().SetVolume(0.3f);
			this.gcom.GetTransition("openAct").Play();
		}
		else
		{
			UIControlG.GetInstance().closeUI(this.transform.gameObject);
			if (UIPackage.GetByName("rewardget") != null)
			{
				UIPackage.RemovePackage("ui/rewardget");
			}
			base.Dispose();
		}
	}
}
