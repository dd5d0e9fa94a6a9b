/*
 * Hero screen UI pieces built on FairyGUI: list icons, fixed-equipment slots, skill, talent and
 * fate entries, and several popup panels. Each item gets its GComponent through GPanelBase.Init,
 * fills itself from save data or table data in Refresh, and on click hands the info it stored to a
 * singleton popup. The singleton panels create their component lazily in Show(true) whenever gcom
 * or transform is null and register with UIControlG. On Show(false) they close and dispose, and
 * some also remove their package, so the next Show builds them again and reruns Init. HeroIcon
 * reads HeroPanel's nowIcon to decide whether its bobbing tween keeps going, and FixedEquipItem
 * writes HeroPanel's backEquipIndex.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System.Collections.Generic;
using Spine.Unity;
using DragonBones;
using DG.Tweening;

public class HeroIcon : GPanelBase {
	public int Index;
	public HeroSave herosave;
	public System.Action onchoose;
	public System.Action onclick;
	public TVBtnG tvbtnG;
	public GTweener chooseTween;
	public GTweener unchooseTween;
	#region 面板控制
	/// <summary>
	/// Up half of the bobbing loop: moves "upGroup" to y 12 over 0.5 s, then chains to
	/// ChooseAniPang. Each half first checks that this icon is still HeroPanel's nowIcon, so the
	/// loop stops by itself once another icon is chosen. chooseTween always holds the latest half.
	/// </summary>
	public void ChooseAniPing() {
		if(HeroPanel.GetInstance().nowIcon == this) {
			chooseTween = gcom.GetChild("upGroup").TweenMoveY(12f, 0.5f).SetEase(EaseType.Linear).OnComplete(ChooseAniPang);
		}
	}
	/// <summary>
	/// Down half of the loop: returns upGroup to y 0, then calls ChooseAniPing again.
	/// </summary>
	private void ChooseAniPang() {
		if(HeroPanel.GetInstance().nowIcon == this) {
			chooseTween = gcom.GetChild("upGroup").TweenMoveY(0f, 0.5f).SetEase(EaseType.Linear).OnComplete(ChooseAniPing);
		}
	}
	#endregion
	/// <summary>
	/// Wires clicks and TV-remote focus (tvonchoose) to the two optional callbacks, and starts with
	/// c1 and quality at state 0.
	/// </summary>
	public override void Init(GComponent c) {
		base.Init(c);
		tvbtnG = UIManager.GetInstance().AddTvBtnG(gcom);
		gcom.onClick.Add(OnClick);
		tvbtnG.tvonchoose = OnChoose;
		SetControllerState("c1", 0);
		SetControllerState("quality", 0);
	}
	/// <summary>
	/// A null save shows the empty slot (text cleared, c1 state 3, quality 0) and reads nothing
	/// else. Otherwise the icon, name, level and quality come from the save and its HeroInfo.
	/// </summary>
	public void Refresh(HeroSave _save) {
		herosave = _save;
		if(herosave == null) {
			gcom.text = "";
			SetControllerState("c1", 3);
			SetControllerState("quality", 0);
			return;
		} else {
			SetControllerState("c1", 0);
		}
		HeroInfo heroinfo = herosave.GetInfo();
		// The star state is set only when the component has a "star" controller and the hero id is
		// below 1000.
		if(gcom.GetController("star") != null && herosave.id < 1000) {
			SetControllerState("star", herosave.star);
		}
		gcom.text = heroinfo.name;
		gcom.GetChild("icon").icon = "ui://Lib/" + heroinfo.icon;
		gcom.GetChild("lv").text = "LV." + herosave.lv;
		SetControllerState("quality", (int)heroinfo.quality);
	}
	/// <summary>
	/// Both callbacks are optional and null-checked, so an icon with no handlers ignores input.
	/// </summary>
	private void OnChoose() {
		if(onchoose != null)
			onchoose();
	}

	public void OnClick() {
		if(onclick != null) {
			onclick();
		}
	}
}
/// <summary>
/// 基础装备UI
/// </summary>
public class FixedEquipItem : GPanelBase {
	public int fixedEquipIndex;     //基础装备在英雄身上的排序    0.1.2.3
	private HeroSave herosave;      //英雄存储数据
	/// <summary>
	/// Table entry for this slot, filled by Refresh. OnClick opens nothing while it is still null.
	/// </summary>
	private FixedEquip equipInfo;
	private GTweener tween;
	public override void Init(GComponent c) {
		base.Init(c);
		gcom.onClick.Add(OnClick);
	}

	public void OnClick() {
		//设置英雄界面关闭时的回调
		HeroPanel.GetInstance().backEquipIndex = fixedEquipIndex + 1;
		if(equipInfo != null) {
			//刷新弹窗内容
			FixedEquipPanel.GetInstance().Refresh(equipInfo, herosave, fixedEquipIndex);
		}
	}

	/// <summary>
	/// Stores the slot index and save, then delegates to Refresh(bool). This must run before
	/// Refresh(bool) or OnClick, since both read herosave.
	/// </summary>
	public void Refresh(HeroSave heroSave, int fixedEquipIndex, bool fixedRedPoint) {
		this.fixedEquipIndex = fixedEquipIndex;
		this.herosave = heroSave;
		Refresh(fixedRedPoint);
	}
	/// <summary>
	/// 刷新图标和装备等级
	/// 装备是否能够升级
	/// </summary>
	public void Refresh(bool fixedRedPoint) {
		// Slots beyond the hero's fixedequiplist count are left untouched. Step values are
		// 1-based: step 2 picks icon[1] and also sets quality controller state 2.
		if(fixedEquipIndex < herosave.GetInfo().fixedequiplist.Count) {
			//获取装备数据
			equipInfo = GameManager.localdata.GetFixedEquip(herosave.GetInfo().fixedequiplist[fixedEquipIndex]);
			gcom.icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[fixedEquipIndex] - 1];
			SetControllerState("quality", herosave.fixedequipsteplist[fixedEquipIndex]);
			gcom.GetChild("lv").text = "LV." + herosave.fixedequiplvlist[fixedEquipIndex];
			if(fixedRedPoint) {
				RefreshRedPoint();
			}
		}
	}

	public void RefreshRedPoint() {
		// The red point is left as it is until both guides are over.
		if(!Guide03.GetInstance().guideOver || !GuideTreasure.GetInstance().guideOver) {
			return;
		}
		// Clears the red point and both n12 markers before the checks, so a hint from an earlier
		// refresh does not linger. A level of 50 then shows nothing.
		SetControllerState("redpoint", 0);
		gcom.GetChild("n12").asCom.GetChild("n1").alpha = 0;
		gcom.GetChild("n12").asCom.GetChild("n2").alpha = 0;
		//装备满级
		if(herosave.fixedequiplvlist[fixedEquipIndex] == 50) {
		}
		else if(herosave.fixedequiplvlist[fixedEquipIndex] % 10 == 0 && herosave.fixedequiplvlist[fixedEquipIndex] / 10 + 1 > herosave.fixedequipsteplist[fixedEquipIndex]) {
			// Reached when the level is a multiple of ten and level/10 + 1 exceeds the step. For
			// example, level 20 at step 2 gives 3 > 2, so a step upgrade is due. The materials
			// listed for the current step (index step-1) must be in stock, and marker state 2
			// marks the upgrade.
			if(GameManager.savedata.isMaterialEnough(equipInfo.materialID[herosave.fixedequipsteplist[fixedEquipIndex] - 1], equipInfo.materialCount[herosave.fixedequipsteplist[fixedEquipIndex] - 1])) {
				// The coroutine runs on HeroPanel's mono component, so that component must exist
				// while this item refreshes.
				HeroPanel.GetInstance().mono.StartCoroutine(SetRedPoint());
				gcom.GetChild("n12").asCom.GetController("c1").selectedIndex = 2;
			}
		}
		else if(GameManager.savedata.account.coin >= GameManager.localdata.GetFixedEquipPrice(herosave.fixedequiplvlist[fixedEquipIndex], herosave.GetInfo().quality)) {
			// Plain level-up case: shown when coins cover the price for the current level at the
			// hero's quality. It uses marker state 1.
			HeroPanel.GetInstance().mono.StartCoroutine(SetRedPoint());
			gcom.GetChild("n12").asCom.GetController("c1").selectedIndex = 1;
		}
	}

	/// <summary>
	/// Turns the red point on only at the end of the current frame. Any running tween is first
	/// killed with completion.
	/// </summary>
	private IEnumerator SetRedPoint() {
		yield return new WaitForEndOfFrame();
		if(tween != null) {
			tween.Kill(true);
		}
		SetControllerState("redpoint", 1);
	}


}

public class SkillItem : GPanelBase {
	public int skillindex;
	private SkillInfo info;
	private Quality quality;
	public override void Init(GComponent c) {
		base.Init(c);
		gcom.onClick.Add(OnClick);
	}

	/// <summary>
	/// A skill id with no table entry hides the item. A locked skill shows the star count needed,
	/// looked up from skillindex and quality, so skillindex must be set before Refresh.
	/// </summary>
	public void Refresh(Quality quality, int skillid, bool unlock) {
		info = GameManager.localdata.GetSkillInfo(skillid);
		if(info != null) {
			this.quality = quality;
			gcom.visible = true;
			gcom.text = info.name;
			gcom.GetController("quality").selectedIndex = (int)quality;
			gcom.GetChild("des").text = info.des;
			gcom.icon = "ui://Lib/" + info.icon;
			if(unlock) {
				SetControllerState("lock", 0);
			} else {
				SetControllerState("lock", 1);
				gcom.GetChild("lv").text = "(" + GameManager.GetInstance().GetUnlockStar(skillindex, quality) + "星解锁)";
			}
		} else {
			gcom.visible = false;
		}
	}

	/// <summary>
	/// Opens the skill popup with the info and quality from the last Refresh.
	/// </summary>
	private void OnClick() {
		SkillPanel.GetInstance().Refresh(info, quality);
	}
}

public class TalentItem : GPanelBase {
	private TalentInfo info;
	public int talentindex;
	private Quality quality;
	public override void Init(GComponent c) {
		base.Init(c);
		gcom.onClick.Add(OnClick);
	}
	/// <summary>
	/// Works like SkillItem, but a locked talent shows the level needed, looked up from
	/// talentindex.
	/// </summary>
	public void Refresh(Quality quality, int talentid, bool unlock) {
		info = GameManager.localdata.GetTalentInfo(talentid);
		if(info != null) {
			this.quality = quality;
			gcom.visible = true;
			gcom.text = info.name;
			gcom.GetController("quality").selectedIndex = (int)quality;
			gcom.icon = "ui://Lib/" + info.icon;
			gcom.GetChild("des").text = info.GetDes();
			if(unlock) {
				SetControllerState("lock", 0);
			} else {
				SetControllerState("lock", 1);
				gcom.GetChild("lv").text = "(" + GameManager.GetInstance().GetUnlockLv(talentindex) + "级解锁)";
			}
		} else {
			gcom.visible = false;
		}
	}

	private void OnClick() {
		TalentPanel.GetInstance().Refresh(info, quality);
	}
}

public class FateItem : GPanelBase {
	private FateInfo info;
	private GList iconList;
	private bool isActive;
	/// <summary>
	/// Holds the icons this item created, so each Refresh and Dispose can dispose them.
	/// iconList.RemoveChildren is called only after they are gone.
	/// </summary>
	private List<GObject> objList = new List<GObject>();
	public override void Init(GComponent c) {
		base.Init(c);
		gcom.onClick.Add(OnClick);
		iconList = gcom.GetChild("iconList").asList;
	}

	public override void Dispose() {
		for(int i = 0; i < objList.Count; i++) {
			objList[i].Dispose();
		}
		objList.Clear();
		base.Dispose();
	}

	/// <summary>
	/// Clears earlier icons, then fills iconList. When equip is 0 it adds one heroicon per hero in
	/// the fate, grayed when the player owns no save for that hero. Otherwise it adds a single
	/// equipment preview, grayed unless the fate is active. c1 state 0 means active and 1 means
	/// inactive.
	/// </summary>
	public void Refresh(int heroid, int fateid) {
		for(int i = 0; i < objList.Count; i++) {
			objList[i].Dispose();
		}
		objList.Clear();
		iconList.RemoveChildren();
		info = GameManager.localdata.GetFateInfo(fateid);
		if(info != null) {
			gcom.visible = true;
			gcom.GetChild("title").text = info.name;
			gcom.GetChild("add").text = info.GetAddText();
			isActive = GameManager.GetInstance().ActiveFate(heroid, info);
			if(isActive) {
				SetControllerState("c1", 0);
			} else {
				SetControllerState("c1", 1);
			}
			if(info.equip == 0) {
				for(int i = 0; i < info.herolist.Count; i++) {
					GObject obj = UIPackage.CreateObject("Lib", "heroicon");
					objList.Add(iconList.AddChild(obj));
					HeroInfo hinfo = GameManager.localdata.GetHeroInfo(info.herolist[i]);
					obj.asCom.GetController("quality").selectedIndex = (int)hinfo.quality;
					obj.icon = "ui://Lib/" + hinfo.icon;
					obj.asCom.GetController("c1").selectedIndex = 2;
					if(GameManager.savedata.GetHeroSave(info.herolist[i]) != null) {
						obj.grayed = false;
					} else {
						obj.grayed = true;
					}
				}
			} else {
				GObject obj = UIPackage.CreateObject("Lib", "RewardPreview");
				objList.Add(iconList.AddChild(obj));
				EquipInfo einfo = GameManager.localdata.GetEquipInfo(info.equip);
				obj.asCom.GetController("quality").selectedIndex = (int)einfo.quality;
				obj.icon = "ui://Lib/" + einfo.icon;
				if(isActive) {
					obj.grayed = false;
				} else {
					obj.grayed = true;
				}

			}
		} else {
			gcom.visible = false;
		}
	}

	private void OnClick() {
		FatePanel.GetInstance().Refresh(info, isActive);
	}
}

public class SendHeroPanel : GPanelBase {
	/// <summary>
	/// Price charged in money type 2 (the first argument to IsMoneyEnough), also written into
	/// priceText.
	/// </summary>
	private const int PRICE = 180;
	MonoComponent mono;
	public static SendHeroPanel _instance;
	private int heroID;
	private GProgressBar timeBar;
	private GObject nameText;
	private GObject graph;
	private GObject timeText;
	private GObject titleText;
	private List<GComponent> skillCom = new List<GComponent>();
	/// <summary>
	/// Lazily created singleton. The object persists while Show rebuilds and disposes its
	/// component.
	/// </summary>
	public static SendHeroPanel GetInstance() {
		if(_instance == null) {
			_instance = new SendHeroPanel();
		}
		return _instance;
	}

	/// <summary>
	/// Caches the children under "scaler" and the four slots skill1 to skill4. It sets up TV
	/// control with close as back and buy as the only button, and registers an account bar with
	/// UIManager. It then attaches a MonoComponent whose fixed update drives the countdown.
	/// </summary>
	public override void Init(GComponent c) {
		base.Init(c);
		nameText = c.GetChild("scaler").asCom.GetChild("heroName");
		graph = c.GetChild("scaler").asCom.GetChild("graph");
		titleText = c.GetChild("scaler").asCom.GetChild("title");
		timeBar = c.GetChild("scaler").asCom.GetChild("process").asProgress;
		timeText = c.GetChild("scaler").asCom.GetChild("process").asCom.GetChild("titleShow");
		gcom.GetChild("scaler").asCom.GetChild("priceText").text = "" + PRICE;
		skillCom.Clear();
		for(int i = 1; i < 5; i++) {
			skillCom.Add(gcom.GetChild("scaler").asCom.GetChild("skill" + i).asCom);
		}
		ControlUITVG control = transform.gameObject.AddComponent<ControlUITVG>();
		control.backBtn = UIManager.GetInstance().AddTvBtnG(c.GetChild("CloseBtn"));
		c.GetChild("CloseBtn").onClick.Add(Close);
		List<TVBtnG> btnlist = new List<TVBtnG>();
		c.GetChild("buyBtn").onClick.Add(BuyAction);
		btnlist.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("buyBtn")));
		control.refreshButtonsTable(btnlist, btnlist.Count, 1);
		AccountUI account = new AccountUI();
		account.Init(gcom.GetChild("account").asCom);
		UIManager.GetInstance().accountlist.Add(account);
		mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
		mono.OnFixedUpdate = FixedUpdate;
	}

	/// <summary>
	/// When the money check passes (with true as its third argument), it clears the send count,
	/// closes the panel and reports the sale to MainMenu before showing the hero as a reward.
	/// </summary>
	private void BuyAction() {
		if(GameManager.GetInstance().IsMoneyEnough(2, PRICE, true)) {
			GameManager.savedata.ClearSendCount();
			List<Reward> rewardlist = new List<Reward>();
			rewardlist.Add(new Reward(RewardType.Hero, heroID, 1));
			Show(false);
			MainMenu.GetInstance().BuyFlashSale();
			ShowAllRewardManager.GetInstance().BeginShow(rewardlist);
		}
	}

	private void FixedUpdate() {
		// The offer ends 30 minutes after the saved "sendherodate"; once that time passes,
		// scaler's c1 switches to 1. The bar gets remaining seconds divided by 18, so 1800 s gives
		// 100 and 900 s gives 50. Time is zero-padded as HH:MM:SS, turning 0:5:7 into "00:05:07".
		// DateTime.Parse throws if the saved value is not a date.
		System.TimeSpan time = System.DateTime.Parse(GameManager.savedata.GetAction("sendherodate")).Add(System.TimeSpan.FromMinutes(30)) - TimeUtil.GetNowTime();
		if(time.TotalSeconds < 0) {
			gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 1;
		} else {
			timeBar.value = time.TotalSeconds / 18d;
			timeText.text = "[color=#FFFFFF,#FFD500]" + (time.Hours < 10 ? "0" : "") + time.Hours + ":" + (time.Minutes < 10 ? "0" : "") + time.Minutes + ":" + ((time.Seconds < 10) ? "0" : "") + time.Seconds + "[/color]";
		}
	}
	/// <summary>
	/// Reads the hero id from saved action "heroID", where int.Parse throws on non-numbers. It
	/// loads prefab "sgry/hero0"+id, scales its skeleton by 100 and loops "idle". The skeleton goes
	/// into graph through a GoWrapper, and then the instantiated root is destroyed. The hero needs
	/// at least four skills for the loop below.
	/// </summary>
	private void Refresh() {
		gcom.GetChild("scaler").asCom.GetController("c1").selectedIndex = 0;
		UIManager.GetInstance().RefreshAccount();
		heroID = int.Parse(GameManager.savedata.GetAction("heroID"));
		HeroInfo heroinfo = GameManager.localdata.GetHeroInfo(heroID);
		nameText.text = heroinfo.name;
		GameObject obj = Object.Instantiate(Resources.Load<GameObject>("sgry/hero0" + heroID));
		SkeletonAnimation skin = obj.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
		skin.transform.localScale = new Vector3(100, 100, 100);
		skin.state.SetAnimation(0, "idle", true);
		GoWrapper gow = new GoWrapper(skin.gameObject);
		graph.asGraph.SetNativeObject(gow);
		Object.Destroy(obj);
		//refresh title
		DicInfo dicinfo = GameManager.localdata.GetDicInfoByHeroID(heroID);
		titleText.text = "称号：" + dicinfo.titletext;
		//refresh skill
		for(int i = 0; i < 4; i++) {
			SkillInfo info = GameManager.localdata.GetSkillInfo(heroinfo.skilllist[i]);
			skillCom[i].icon = "ui://Lib/" + info.icon;
		}
	}

	/// <summary>
	/// Show(true) builds the component from the "ui/sendhero" package when needed, then refreshes
	/// and registers it. Show(false) closes, disposes and removes the package, so the next Show
	/// rebuilds from scratch and Init runs again.
	/// </summary>
	public override void Show(bool b) {
		if(gcom == null || transform == null) {
			UIPackage.AddPackage("ui/sendhero");
			GComponent comp = UIPackage.CreateObject("sendhero", "SendHeroPanel").asCom;
			GRoot.inst.AddChild(comp);
			Init(comp);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
		if(b) {
			Refresh();
			UIControlG.GetInstance().addUI(this);
		} else {
			UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose();
			UIPackage.RemovePackage("ui/sendhero");
		}
	}
}

public class SkillPanel : GPanelBase {
	private static SkillPanel _instance;
	public static SkillPanel GetInstance() {
		if(_instance == null) {
			_instance = new SkillPanel();
		}
		return _instance;
	}

	public override void Init(GComponent c) {
		base.Init(c);
		ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closebtn = c.GetChild("CloseBtn");
		closebtn.onClick.Add(Close);
		control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
	}

	/// <summary>
	/// Calls Show(true) first so gcom exists before any child is read. desDetail gets a leading
	/// indent and template vars a, b and c, holding damage, buff value and buff time for its text
	/// to use.
	/// </summary>
	public void Refresh(SkillInfo info, Quality quality) {
		Show(true);
		gcom.GetController("quality").selectedIndex = (int)quality;
		gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
		gcom.GetChild("title").text = info.name;
		gcom.GetChild("des").text = info.GetDesByTest();
		gcom.GetChild("desDetail").text = "       " + info.desDetail;
		Dictionary<string, string> tempdic = new Dictionary<string, string>();
		tempdic["a"] = info.damagevalue + "";
		tempdic["b"] = info.buffvalue + "";
		tempdic["c"] = info.bufftime + "";
		gcom.GetChild("desDetail").asTextField.templateVars = tempdic;

	}

	/// <summary>
	/// Creates from the "hero" package without adding it here, so that package must already be
	/// loaded.
	/// </summary>
	public override void Show(bool b) {
		if(gcom == null || transform == null) {
			GComponent comp = UIPackage.CreateObject("hero", "SkAndTalentPanel").asCom;
			GRoot.inst.AddChild(comp);
			Init(comp);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
		if(b) {
			UIControlG.GetInstance().addUI(this);
		} else {
			UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose();
		}
	}
}

public class SpecialHeroPanel:GPanelBase {
	private GObject closebtn;
	private static SpecialHeroPanel _instance;
	public List<SpecialHeroUI> specialHeroList = new List<SpecialHeroUI>();
	public int backIndex = 0;
	public ControlUITVG control;
	public static SpecialHeroPanel GetInstance() {
		if(_instance == null) {
			_instance = new SpecialHeroPanel();
		}
		return _instance;
	}

	public void SetBackBtn(bool flag) {
		if(flag) {
			control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
		} else {
			control.backBtn = null;
		}
	}

	/// <summary>
	/// Builds three SpecialHeroUI entries from hero1 to hero3 with specialHeroId 1 to 3, laid out
	/// as three columns in one row. Going back on the panel calls RefreshAll(false).
	/// </summary>
	public override void Init(GComponent c) {
		base.Init(c);
		specialHeroList.Clear();
		control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		closebtn = c.GetChild("CloseBtn");
		closebtn.onClick.Add(Close);
		SetBackBtn(true);
		List<TVBtnG> btnlist = new List<TVBtnG>();
		for(int i = 1; i <= 3; i++) {
			SpecialHeroUI sui = new SpecialHeroUI();
			GComponent ssui = c.GetChild("hero" + i).asCom;
			sui.Init(ssui);
			sui.specialHeroId = i;
			specialHeroList.Add(sui);
			btnlist.Add(sui.tvBtnG);
		}
		control.refreshButtonsTable(btnlist, btnlist.Count, 3, btnlist.Count / 3);
		control.onPanelBack = () => {
			RefreshAll(false);
		};
		AccountUI account = new AccountUI();
		account.Init(gcom.GetChild("account").asCom);
		UIManager.GetInstance().accountlist.Add(account);
	}

	/// <summary>
	/// Refreshes only the first entry whose id matches; when none matches, nothing happens.
	/// </summary>
	public void Refresh(int id) {
		for(int i = 0; i < specialHeroList.Count; i++) {
			if(specialHeroList[i].specialHeroId == id) {
				specialHeroList[i].Refresh(false, false);
				return;
			}
		}
	}

	/// <summary>
	/// Reuses the middle entry (index 1) for the given id, moves the choice to button 2 and sets c1
	/// to 1. Init must already have built the entries.
	/// </summary>
	public void RefreshFromTeam(int id) {
		specialHeroList[1].specialHeroId = id;
		specialHeroList[1].Refresh(true, false);
		control.ChangeChooseBtn(2);
		SetControllerState("c1", 1);
	}

	/// <summary>
	/// Passes the flag to every entry's Refresh; Show uses true on rebuild and the back handler
	/// uses false.
	/// </summary>
	public void RefreshAll(bool all = true) {
		for(int i = 0; i < specialHeroList.Count; i++) {
			specialHeroList[i].Refresh(all);
		}
	}

	/// <summary>
	/// Refreshes the account bars before the base dispose runs.
	/// </summary>
	public override void Dispose() {
		UIManager.GetInstance().RefreshAccount();
		base.Dispose();
	}

	/// <summary>
	/// Opens without the animation. For each entry whose id equals backIndex, it moves TV focus to
	/// that entry's button and runs its click, then lets the step panel reopen the same way.
	/// </summary>
	public void OpenByBackType() {
		OpenImme();
		//定位
		for(int i = 0; i < specialHeroList.Count; i++) {
			if(specialHeroList[i].specialHeroId == backIndex) {
				control.ChangeChooseBtn(specialHeroList[i].transform.GetComponent<TVBtnG>());
				specialHeroList[i].OnClick();
			}
		}
		SpecialHeroStepPanel.GetInstance().OpenByBackType();
	}

	public void OpenImme() {
		Show(true);
		gcom.GetTransition("openImme").Play();
		UIControlG.GetInstance().addUI(this);
	}

	/// <summary>
	/// Key input stays blocked until "openAct" finishes. OpenOver turns input back on, registers
	/// the panel and runs the guide check if the special guide is not over.
	/// </summary>
	public void Open() {
		Show(true);
		//屏蔽按键响应 直到打开动画结束
		UIControlG.CanResponseKeyControlUITV = false;
		gcom.GetTransition("openAct").Play(OpenOver);
	}

	private void OpenOver() {
		UIControlG.CanResponseKeyControlUITV = true;
		UIControlG.GetInstance().addUI(this);
		//开始英雄面板挑战对应英雄引导
		if(!GuideSpecial.GetInstance().guideOver) {
			GameManager.GetInstance().CheckGuide();
		}
	}

	/// <summary>
	/// Init and RefreshAll(true) run only when the component is rebuilt from "ui/specialhero".
	/// Show(false) removes that package before Dispose, so a later Show builds it again.
	/// </summary>
	public override void Show(bool b) {
		if(gcom == null || transform == null) {
			UIPackage.AddPackage("ui/specialhero");
			GComponent comp = UIPackage.CreateObject("specialhero", "SpecialHeroPanel").asCom;
			GRoot.inst.AddChild(comp);
			Init(comp);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
			RefreshAll(true);
		}
		base.Show(b);
		if(b) {
			UIManager.GetInstance().RefreshAccount();
		} else {
			UIControlG.GetInstance().closeUI(transform.gameObject);
			UIPackage.RemovePackage("ui/specialhero");
			Dispose();
		}
	}
}
