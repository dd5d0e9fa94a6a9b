/*
 * Shows the pre-battle preview. The player's team is on one side and the opponent's team on the
 * other, each with a total fight power. Init wraps each child of the "self" and "enemy" lists in a
 * PreviewBtn and sorts both lists into board-position order. The Refresh overloads fill the enemy
 * side and store fightAct, which the fight button calls. RefreshAll fills the player side on every
 * refresh and again when the panel is returned to. Slots 0–5 hold normal heroes, and slots 6–8
 * hold the three special heroes.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattlePreviewPanel : GPanelBase
{
	/// <summary>
	/// Once SortTeamList has run, index i is the i-th board position, not the i-th child of the
	/// GList.
	/// </summary>
	private List<PreviewBtn> selfbtnlist = new List<PreviewBtn>();

	private List<PreviewBtn> enemybtnlist = new List<PreviewBtn>();

	private GList self;

	private GList enemy;

	private Action fightAct;

	private static BattlePreviewPanel _instance;

	public BattlePreviewPanel()
	{
	}

	public void FightBtn()
	{
		Debug.Log("开始战斗");
		if (this.fightAct != null)
		{
			this.fightAct();
		}
	}

	public static BattlePreviewPanel GetInstance()
	{
		if (BattlePreviewPanel._instance == null)
		{
			BattlePreviewPanel._instance = new BattlePreviewPanel();
		}
		return BattlePreviewPanel._instance;
	}

	/// <summary>
	/// The button lists are cleared as well, so the next Init starts from empty lists and does not
	/// append to stale wrappers.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		this.selfbtnlist.Clear();
		this.enemybtnlist.Clear();
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		List<TVBtnG> tVBtnGs = new List<TVBtnG>();
		ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject child = c.GetChild("CloseBtn");
		child.onClick.Add(this.Close);
		controlUITVG.backBtn = UIManager.GetInstance().AddTvBtnG(child);
		this.self = this.gcom.GetChild("self").asList;
		this.self.foldInvisibleItems = true;
		GObject[] children = this.self.GetChildren();
		for (int i = 0; i < children.Length; i++)
		{
			// initid records the 1-based child order before sorting. SortTeamList uses it to look
			// up each button's board position.
			PreviewBtn previewBtn = new PreviewBtn()
			{
				initid = i + 1
			};
			previewBtn.Init(children[i].asCom);
			this.selfbtnlist.Add(previewBtn);
		}
		this.enemy = this.gcom.GetChild("enemy").asList;
		this.enemy.foldInvisibleItems = true;
		GObject[] enemyChildren = this.enemy.GetChildren();
		for (int j = 0; j < enemyChildren.Length; j++)
		{
			PreviewBtn previewBtn = new PreviewBtn()
			{
				initid = j + 1
			};
			previewBtn.Init(enemyChildren[j].asCom);
			this.enemybtnlist.Add(previewBtn);
			// Enemy buttons set controller c1 to 1, which gives them a different look from the
			// player's own buttons.
			this.enemybtnlist[j].gcom.GetController("c1").selectedIndex = 1;
		}
		// The two power labels are made visible only in PVP.
		if (GameManager.GetInstance().gameType == GameType.PVP)
		{
			this.gcom.GetChild("powerself").visible = true;
			this.gcom.GetChild("powerenemy").visible = true;
		}
		// Sorting has to follow the two loops above, because it needs every button's initid in
		// place.
		this.SortTeamList();
		GObject fightBtn = this.gcom.GetChild("fightbtn");
		fightBtn.onClick.Add(this.FightBtn);
		tVBtnGs.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));
		// Coming back to this panel from another panel repaints the player's side.
		controlUITVG.onPanelBack = this.RefreshAll;
		controlUITVG.refreshButtonsTable(tVBtnGs, tVBtnGs.Count, 1, 1, 0, 0);
	}

	public void Refresh(LevelInfo levelinfo)
	{
		// Show(true) comes first because it builds the component and the button lists, which the
		// code below needs.
		this.Show(true);
		List<HeroIDLV> heroIDLVs = levelinfo.teamlist;
		this.RefreshAll();
		this.gcom.GetChild("SelfName").text = string.Concat("[color=#FFFFFF,#FFD500]", GameManager.savedata.account.nickname, "[/color]");
		this.gcom.GetChild("EnemyName").text = string.Concat("[color=#FFFFFF,#FFD500]", levelinfo.name, "[/color]");
		int enemyPower = 0;
		for (int i = 0; i < heroIDLVs.Count; i++)
		{
			// An empty enemy slot (id <= 0) is set to lock state 2.
			if (heroIDLVs[i].id <= 0)
			{
				this.enemybtnlist[i].GetController("lock").selectedIndex = 2;
			}
			else
			{
				this.enemybtnlist[i].Refresh(heroIDLVs[i].id, heroIDLVs[i].star, i + 1, heroIDLVs[i].lv);
				enemyPower = enemyPower + GameManager.GetInstance().GetHeroAttribute(heroIDLVs[i].id, heroIDLVs[i].lv, heroIDLVs[i].star, false, heroIDLVs[i].additionList, 0).fightpower;
				this.enemybtnlist[i].GetController("lock").selectedIndex = 0;
				// Uses the "-2" icon variant when the Lib package has one, and otherwise falls
				// back to the plain hero icon.
				string str = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(heroIDLVs[i].id).icon, "-2");
				if (UIPackage.GetItemByURL(str) == null)
				{
					this.enemybtnlist[i].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(heroIDLVs[i].id).icon);
				}
				else
				{
					this.enemybtnlist[i].gcom.icon = str;
				}
			}
		}
		// Slots 6–8 are filled from specialherolist[0..2]. The star value is both the special
		// hero's step and the key for its ID and power.
		for (int j = 6; j < 9; j++)
		{
			int specialStar = levelinfo.specialherolist[j - 6].star;
			this.enemybtnlist[j].gcom.visible = true;
			this.enemybtnlist[j].gcom.GetController("star").selectedIndex = 0;
			if (specialStar <= 0)
			{
				this.enemybtnlist[j].GetController("lock").selectedIndex = 2;
			}
			else
			{
				int specialHeroID = GameManager.GetInstance().GetSpecialHeroID(specialStar);
				int lv = levelinfo.specialherolist[j - 6].lv;
				this.enemybtnlist[j].Refresh(specialHeroID, specialStar, j + 1, lv);
				enemyPower = enemyPower + GameManager.GetInstance().GetSpecialPower(lv, specialStar);
				this.enemybtnlist[j].GetController("lock").selectedIndex = 0;
				// Only steps 1–3 set an icon, using the icon of hero 1001, 1002 or 1003. Any other
				// step keeps the icon the button already had.
				switch (specialStar)
				{
					case 1:
						{
							this.enemybtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1001).icon);
							break;
						}
					case 2:
						{
							this.enemybtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1002).icon);
							break;
						}
					case 3:
						{
							this.enemybtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1003).icon);
							break;
						}
				}
			}
		}
		this.gcom.GetChild("powerenemy").text = string.Concat(enemyPower);
		// The closure captures levelinfo, so the fight button starts the level this preview was
		// built for. Show(false) disposes the panel before any other panel is closed or the battle
		// starts.
		this.fightAct = () => {
			this.Show(false);
			if (levelinfo.isDaily)
			{
				// Daily levels record the attempt and charge power by map scene rather than by
				// level.
				MapSceneInfo mapSceneInfo = GameManager.localdata.GetMapSceneInfo(levelinfo.mapID);
				GameManager.savedata.AddMapChallengeTimes(mapSceneInfo.id, 1);
				GameManager.savedata.UsePower(mapSceneInfo.usePower);
				ChooseDailyPanel.GetInstance().Close();
				DailyLevelDetailPanel.GetInstance().Close();
				LevelDetailPanel.GetInstance().Close();
			}
			else
			{
				GameManager.savedata.AddLevelChallengeTimes(levelinfo.id, 1);
				// A big level costs 10 power, and any other level costs powerOnce. Power is
				// charged when guide[0] > 3, or when the balance is enough. For example, a big
				// level with guide[0] = 2 and 8 power charges nothing.
				if (GameManager.savedata.account.guide[0] > 3 || GameManager.savedata.account.power >= (!levelinfo.isBig ? GameManager.GetInstance().powerOnce : 10))
				{
					GameManager.savedata.UsePower((!levelinfo.isBig ? GameManager.GetInstance().powerOnce : 10));
				}
				// The equipment and hero panels are closed only when QuickGetPanel is open.
				if (QuickGetPanel.GetInstance().transform != null)
				{
					QuickGetPanel.GetInstance().Close();
					if (FixedEquipPanel.GetInstance().transform != null)
					{
						FixedEquipPanel.GetInstance().Close();
					}
					if (EquipPanel.GetInstance().transform != null)
					{
						EquipPanel.GetInstance().Close();
					}
					if (HeroPanel.GetInstance().transform != null)
					{
						HeroPanel.GetInstance().Show(false);
					}
					if (BagPanel.GetInstance().transform != null)
					{
						BagPanel.GetInstance().Close();
					}
					if (SpecialHeroPanel.GetInstance().transform != null)
					{
						SpecialHeroPanel.GetInstance().Close();
					}
					if (SpecialHeroStepPanel.GetInstance().transform != null)
					{
						SpecialHeroStepPanel.GetInstance().Close();
					}
				}
				if (ChooseLevelPanel.GetInstance().transform != null)
				{
					ChooseLevelPanel.GetInstance().CloseImmediately();
				}
				LevelDetailPanel.GetInstance().Close();
			}
			BattleManager.GetInstance().StartBattle(levelinfo);
		};
	}

	public void Refresh(List<HeroIDLV> enemylist)
	{
		this.Show(true);
		this.RefreshAll();
		int enemyPower = 0;
		// Every entry refreshes its slot, and PreviewBtn.Refresh clears slots whose id or star is
		// not positive. Only entries with id > 0 add to the enemy power. This overload does not
		// set lock states.
		for (int i = 0; i < enemylist.Count; i++)
		{
			this.enemybtnlist[i].Refresh(enemylist[i].id, enemylist[i].star, i + 1, enemylist[i].lv);
			if (enemylist[i].id > 0)
			{
				enemyPower = enemyPower + GameManager.GetInstance().GetHeroAttribute(enemylist[i].id, enemylist[i].lv, enemylist[i].star, false, enemylist[i].additionList, 0).fightpower;
			}
		}
		this.gcom.GetChild("powerenemy").text = string.Concat(enemyPower);
		this.fightAct = () => {
			this.Show(false);
			BattleManager.GetInstance().StartBattleTest(enemylist);
		};
	}

	private void RefreshAll()
	{
		this.gcom.GetChild("powerself").text = string.Concat(GameManager.GetInstance().GetFightPower());
		List<int> teamlist = GameManager.savedata.account.teamlist;
		// The team list must hold at least six entries. A value of 0 or less means the slot is
		// empty.
		for (int i = 0; i < 6; i++)
		{
			if (teamlist[i] <= 0)
			{
				this.selfbtnlist[i].GetController("lock").selectedIndex = 2;
			}
			else
			{
				HeroSave heroSave = GameManager.savedata.GetHeroSave(teamlist[i]);
				this.selfbtnlist[i].Refresh(heroSave.id, heroSave.star, i + 1, heroSave.lv);
				this.selfbtnlist[i].GetController("lock").selectedIndex = 0;
				this.selfbtnlist[i].gcom.icon = string.Concat("ui://Lib/", heroSave.GetInfo().icon);
			}
		}
		for (int j = 6; j < 9; j++)
		{
			// Special heroes are looked up by number 1–3, so slot j maps to j - 5.
			SpecialHeroSave specialHeroSave = GameManager.savedata.GetSpecialHeroSave(j - 5);
			this.selfbtnlist[j].gcom.visible = true;
			this.selfbtnlist[j].gcom.GetController("star").selectedIndex = 0;
			if (specialHeroSave == null || !specialHeroSave.on)
			{
				// A special hero that exists but is switched off shows lock state 1. One with no
				// save at all shows lock state 2.
				this.selfbtnlist[j].GetController("lock").selectedIndex = (specialHeroSave != null ? 1 : 2);
			}
			else
			{
				int specialHeroID = GameManager.GetInstance().GetSpecialHeroID(specialHeroSave.step);
				this.selfbtnlist[j].Refresh(specialHeroID, specialHeroSave.step, j + 1, specialHeroSave.lv);
				this.selfbtnlist[j].GetController("lock").selectedIndex = 0;
				switch (specialHeroSave.step)
				{
					case 1:
						{
							this.selfbtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1001).icon);
							break;
						}
					case 2:
						{
							this.selfbtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1002).icon);
							break;
						}
					case 3:
						{
							this.selfbtnlist[j].gcom.icon = string.Concat("ui://Lib/", GameManager.localdata.GetHeroInfo(1003).icon);
							break;
						}
				}
			}
		}
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			UIPackage.AddPackage("ui/leveldetail");
			GComponent gComponent = UIPackage.CreateObject("leveldetail", "BattlePreviewPanel").asCom;
			GRoot.inst.AddChild(gComponent);
			this.Init(gComponent);
			this.gcom.fairyBatching = true;
			this.gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			// Hero, bag and equip panels are hidden while the preview is open and shown again when
			// it closes.
			if (HeroPanel.GetInstance().transform != null)
			{
				HeroPanel.GetInstance().gcom.visible = false;
			}
			if (BagPanel.GetInstance().transform != null)
			{
				BagPanel.GetInstance().gcom.visible = false;
			}
			if (EquipPanel.GetInstance().transform != null)
			{
				EquipPanel.GetInstance().gcom.visible = false;
			}
			UIControlG.GetInstance().addUI(this);
		}
		else
		{
			if (BagPanel.GetInstance().transform != null)
			{
				BagPanel.GetInstance().gcom.visible = true;
			}
			if (EquipPanel.GetInstance().transform != null)
			{
				EquipPanel.GetInstance().gcom.visible = true;
			}
			// The hero panel comes back only when no equip panel exists, so it does not appear on
			// top of the equip panel.
			if (HeroPanel.GetInstance().transform != null && EquipPanel.GetInstance().transform == null)
			{
				HeroPanel.GetInstance().gcom.visible = true;
			}
			UIControlG.GetInstance().closeUI(this.transform.gameObject);
			this.Dispose();
		}
	}

	/// <summary>
	/// Bubble-sorts both lists in ascending order of GameManager.selfpos or enemypos, indexed by
	/// initid - 1. Example: if selfpos starts {2, 0, 1}, the order becomes initid 2, then 3, then
	/// 1.
	/// </summary>
	private void SortTeamList()
	{
		for (int i = 0; i < this.selfbtnlist.Count; i++)
		{
			for (int j = 0; j < this.selfbtnlist.Count - 1 - i; j++)
			{
				if (GameManager.selfpos[this.selfbtnlist[j].initid - 1] > GameManager.selfpos[this.selfbtnlist[j + 1].initid - 1])
				{
					PreviewBtn item = this.selfbtnlist[j];
					this.selfbtnlist[j] = this.selfbtnlist[j + 1];
					this.selfbtnlist[j + 1] = item;
				}
			}
		}
		for (int k = 0; k < this.enemybtnlist.Count; k++)
		{
			for (int l = 0; l < this.enemybtnlist.Count - 1 - k; l++)
			{
				if (GameManager.enemypos[this.enemybtnlist[l].initid - 1] > GameManager.enemypos[this.enemybtnlist[l + 1].initid - 1])
				{
					PreviewBtn previewBtn = this.enemybtnlist[l];
					this.enemybtnlist[l] = this.enemybtnlist[l + 1];
					this.enemybtnlist[l + 1] = previewBtn;
				}
			}
		}
	}
}
