/*
 * Shows equipment star-up results one at a time from a queue. Callers add results with AddItem and
 * start with CheckShowFirst, which also stores an optional close action. Each later Close shows
 * the next queued result, and the panel closes only once the queue is empty. refresh fills in the
 * item, name, star counts and up to three attribute rows, pairing values for the new stage with
 * values from the saved equipment. Hiding unloads the package and disposes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

/// <summary>
/// One queued star-up result: the equipment record and its star count before and after.
/// </summary>
public struct EquipStageUpInfo
{
	public EquipSave save;

	public int oldstage;

	public int nowstage;

	public EquipStageUpInfo(EquipSave save, int oldstage, int nowstage)
	{
		this.save = save;
		this.oldstage = oldstage;
		this.nowstage = nowstage;
	}
}

public class StageEquipPanel : GPanelBase
{
	/// <summary>
	/// Set by CheckShowFirst and cleared in Close once the queue is empty. While it is set, the
	/// back button runs it instead of Close.
	/// </summary>
	private System.Action OnCloseAction;

	private Queue<EquipStageUpInfo> rewardQue = new Queue<EquipStageUpInfo>();

	private RewardItem rewardItem;

	private static StageEquipPanel _instance;

	private List<GObject> afterText = new List<GObject>();

	private MonoComponent mono;

	public static StageEquipPanel GetInstance()
	{
		if (StageEquipPanel._instance == null)
		{
			StageEquipPanel._instance = new StageEquipPanel();
		}
		return StageEquipPanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject gObject = c.GetChild("CloseBtn");
		gObject.onClick.Add(this.onbackBtn);
		TVBtnG tVBtnG = UIManager.GetInstance().AddTvBtnG(gObject);
		controlUITVG.backBtn = tVBtnG;
		this.rewardItem = new RewardItem();
		this.rewardItem.Init(c.GetChild("Item").asCom);
		List<TVBtnG> list = new List<TVBtnG>();
		list.Add(tVBtnG);
		controlUITVG.refreshButtonsTable(list, list.Count, 1, 1, 0, 0);
		this.mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
		this.afterText.Clear();
		for (int i = 1; i <= 3; i++)
		{
			this.afterText.Add(this.gcom.GetChild("text" + i));
		}
	}

	public void onbackBtn()
	{
		if (this.OnCloseAction != null)
		{
			this.OnCloseAction();
		}
		else
		{
			this.Close();
		}
	}

	/// <summary>
	/// Close first tries to show the next result. With two results still queued after the first one
	/// is shown, the panel closes only on the third Close call.
	/// </summary>
	public override void Close()
	{
		if (this.CheckShow())
		{
			return;
		}
		this.OnCloseAction = null;
		base.Close();
	}

	public void ClearRewardQue()
	{
		this.rewardQue.Clear();
	}

	public void AddItem(EquipSave equip, int oldstage, int nowstage)
	{
		this.rewardQue.Enqueue(new EquipStageUpInfo(equip, oldstage, nowstage));
	}

	/// <summary>
	/// Returns false and shows nothing when the queue is empty, but the close action is stored
	/// either way.
	/// </summary>
	public bool CheckShowFirst(System.Action _OnCloseAction = null)
	{
		this.OnCloseAction = _OnCloseAction;
		if (this.rewardQue.Count > 0)
		{
			this.Show(true);
			EquipStageUpInfo stageUpInfo = this.rewardQue.Dequeue();
			this.refresh(stageUpInfo);
			return true;
		}
		return false;
	}

	public bool CheckShow()
	{
		if (this.rewardQue.Count > 0)
		{
			this.Show(true);
			EquipStageUpInfo stageUpInfo = this.rewardQue.Dequeue();
			this.refresh(stageUpInfo);
			return true;
		}
		return false;
	}

	private void refresh(EquipStageUpInfo stageUpInfo)
	{
		Debug.Log(" StageEquipPanel ~" + stageUpInfo.oldstage + " =>" + stageUpInfo.nowstage);
		this.rewardItem.Refresh(new Reward(RewardType.Equip, stageUpInfo.save.id, 1), 0);
		EquipInfo info = stageUpInfo.save.GetInfo();
		this.gcom.GetChild("title").text = info.name;
		this.gcom.GetChild("step").asCom.GetController("c1").selectedIndex = stageUpInfo.oldstage;
		this.gcom.GetChild("oldNum").text = stageUpInfo.oldstage + "星";
		this.gcom.GetChild("newNum").text = stageUpInfo.nowstage + "星";
		// c3 takes oldstage minus one, so a one-star item selects state 0.
		this.SetControllerState("c3", stageUpInfo.oldstage - 1);
		// Attribute values at the new stage for the equipment's current level. afterText has three
		// entries, so at most three additions can be listed.
		List<AddtionInfo> equipAddition = GameManager.GetInstance().GetEquipAddition(stageUpInfo.save.id, stageUpInfo.save.lv, stageUpInfo.nowstage);
		int slot = 1;
		for (int i = 0; i < equipAddition.Count; i++)
		{
			switch (equipAddition[i].addtype)
			{
			case AddType.HP:
				this.gcom.GetChild("icon" + slot).icon = "ui://main/UI_wjxq_sm";
				this.gcom.GetChild("textPre" + slot).text = "生命：";
				this.afterText[i].text = string.Empty + equipAddition[i].addvalue;
				break;
			case AddType.ATT:
				this.gcom.GetChild("icon" + slot).icon = "ui://main/UI_wjxq_gj";
				this.gcom.GetChild("textPre" + slot).text = "攻击：";
				this.afterText[i].text = string.Empty + equipAddition[i].addvalue;
				break;
			case AddType.DEF1:
				this.gcom.GetChild("icon" + slot).icon = "ui://main/UI_wjxq_wf";
				this.gcom.GetChild("textPre" + slot).text = "防御：";
				this.afterText[i].text = string.Empty + equipAddition[i].addvalue;
				break;
			case AddType.DEF2:
				this.gcom.GetChild("icon" + slot).icon = "ui://main/UI_wjxq_ff";
				this.gcom.GetChild("textPre" + slot).text = "技能抗性：";
				this.afterText[i].text = string.Empty + equipAddition[i].addvalue;
				break;
			}
			// slot advances even for unmatched types, so the slot number stays equal to the list
			// position plus one.
			slot++;
		}
		// The before column is filled from the saved equipment record, using the same slot
		// numbering.
		equipAddition = GameManager.GetInstance().GetEquipAddition(stageUpInfo.save);
		slot = 1;
		for (int j = 0; j < equipAddition.Count; j++)
		{
			switch (equipAddition[j].addtype)
			{
			case AddType.HP:
				this.gcom.GetChild("textbefore" + slot).text = string.Empty + equipAddition[j].addvalue;
				break;
			case AddType.ATT:
				this.gcom.GetChild("textbefore" + slot).text = string.Empty + equipAddition[j].addvalue;
				break;
			case AddType.DEF1:
				this.gcom.GetChild("textbefore" + slot).text = string.Empty + equipAddition[j].addvalue;
				break;
			case AddType.DEF2:
				this.gcom.GetChild("textbefore" + slot).text = string.Empty + equipAddition[j].addvalue;
				break;
			}
			slot++;
		}
		// All three value fields get the width of the widest one (for example, 40, 55 and 32 all
		// become 55), so the after column lines up.
		List<float> widths = new List<float>();
		widths.Add(this.afterText[0].asTextField.width);
		widths.Add(this.afterText[1].asTextField.width);
		widths.Add(this.afterText[2].asTextField.width);
		widths.Sort();
		this.afterText[0].asTextField.width = widths[2];
		this.afterText[1].asTextField.width = widths[2];
		this.afterText[2].asTextField.width = widths[2];
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			if (UIPackage.GetByName("rewardget") == null)
			{
				UIPackage.AddPackage("ui/rewardget");
			}
			GComponent gcom = UIPackage.CreateObject("rewardget", "StageEquipPanel").asCom;
			GRoot.inst.AddChild(gcom);
			this.Init(gcom);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
			// Assigned once when the panel is built; it sets controller c2 to state 1.
			this.openAct = delegate
			{
				this.SetControllerState("c2", 1);
			};
		}
		base.Show(b);
		if (b)
		{
			UIControlG.GetInstance().addUI(this);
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
