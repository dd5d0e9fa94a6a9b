/*
 * Shows a special-city battle: the enemy team and special heroes next to the player's own, both
 * fight powers and the rewards, and it starts that battle. Open stores the city and shows the
 * panel. Show builds the panel on first use by creating the component and running Init, and
 * RefreshUi then fills every widget from the city's save and the player's save data. The team
 * button hides this panel for the team screen, and onPanelBack refreshes it on return. Show(false)
 * disposes the component, so the next Show rebuilds it and runs Init again.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using System.Linq;

public class CountrySpecialFightPanel : GPanelBase
{
    /// <summary>
    /// Set by Open. RefreshUi and Fight read it, so Open must run before either of them.
    /// </summary>
    private SpecialCity city;
    private ControlUITVG control;
    private static CountrySpecialFightPanel _instance;

    public static CountrySpecialFightPanel GetInstance ()
    {
        if (_instance == null) {
            _instance = new CountrySpecialFightPanel ();
        }
        return _instance;
    }

    /// <summary>
    /// Holds one RewardItem per child of the rewardList GList, in child order. Init clears and
    /// refills it each time the component is rebuilt.
    /// </summary>
    List<RewardItem> rewardList = new List<RewardItem>();


    public override void Init (GComponent c)
    {
        base.Init (c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG> ();
        GObject closebtn = c.GetChild ("CloseBtn");
        closebtn.onClick.Add (Close);
        control.backBtn = UIManager.GetInstance ().AddTvBtnG (closebtn);

        GObject teambtn = c.GetChild ("teamBtn");
        teambtn.onClick.Add (TeamBtn);

        GObject fightBtn = c.GetChild ("fightBtn");
        fightBtn.onClick.Add (Fight);

        List<TVBtnG> btns = new List<TVBtnG>();

        rewardList.Clear ();
        GList rewardGList = gcom.GetChild ("rewardList").asList;
        // Hidden reward slots collapse instead of leaving gaps.
        rewardGList.foldInvisibleItems = true;

        for (int i = 0; i < rewardGList.GetChildren().Length; i++) {
            rewardList.Add (new RewardItem ());
            rewardList [i].Init (rewardGList.GetChildAt (i) as GComponent);
            btns.Add (UIManager.GetInstance ().AddTvBtnG (rewardGList.GetChildAt (i)));
        }
        // Navigation order is the reward items first, then team, fight and close.
        btns.Add (UIManager.GetInstance ().AddTvBtnG (teambtn));
        btns.Add (UIManager.GetInstance ().AddTvBtnG (fightBtn));
        btns.Add (UIManager.GetInstance ().AddTvBtnG (closebtn));

        control.refreshButtonsTable (btns, btns.Count, 3, 0, 1, 1);
        // Runs RefreshUi when navigation returns to this panel, for example after the team screen,
        // so team changes show up.
        control.onPanelBack = delegate {
            RefreshUi ();
        };
    }

    private void TeamBtn ()
    {
        // Both this panel and CountryFightPanel are hidden, not closed, while the team screen is
        // up.
        CountryFightPanel.GetInstance ().gcom.visible = false;
        gcom.visible = false;
        TeamPanel.GetInstance ().Show (true);
    }

    public void Fight ()
    {
        // Nothing happens unless bad is 0. The team check then blocks a battle when no hero is on
        // the team.
        if (city.specialfightsave.bad == 0) {
            if (GameManager.savedata.GetTeamCount () == 0) {
                NoticePanel.GetInstance ().Refresh ("至少上阵1个武将才能\n进入争夺！", false, null);
                return;
            }
            // The three country panels are closed and backtype is set before StartBattle.
            Show (false);
            CountryFightPanel.GetInstance ().Show (false);
            CountryPanel.GetInstance ().Show (false);
            GameManager.GetInstance ().backtype = BackMainType.AiCountryWin;
            BattleManager.GetInstance ().StartBattle (city.specialfightsave.GetInfo (), city.specialfightsave.id);
        }

    }

    public void Open (SpecialCity _city)
    {
        city = _city;
        Show (true);
        RefreshUi ();
    }

    public void RefreshUi ()
    {

        if (GameManager.GetInstance ().GetTeamRedPoint ()) {
            // In the redpoint controller, index 1 shows the mark and 0 hides it.
            gcom.GetChild ("teamBtn").asCom.GetController ("redpoint").selectedIndex = 1;
        } else {
            gcom.GetChild ("teamBtn").asCom.GetController ("redpoint").selectedIndex = 0;
        }

        gcom.GetChild ("name").text = "[color=#FFFFFF,#FFD500]" + city.specialfightsave.GetInfo ().name + "[/color]";
        AiInfo ai = city.specialfightsave.GetInfo ().GetAiInfo ();
        gcom.GetChild ("myname").text = "[color=#FFFFFF,#FFD500]" + GameManager.savedata.account.nickname + "[/color]";
        gcom.GetChild ("nametext").text = "[color=#FFFFFF,#FFD500]" + city.specialfightsave.GetInfo ().name2 + "[/color]";
        gcom.GetChild ("myPower").text = "战斗力：" + GameManager.GetInstance ().GetFightPower ();
        gcom.GetChild ("enemyPower").text = "战斗力：" + ai.GetFightPower ();

        var List = city.specialfightsave.GetInfo ().rewardList;
        // Each slot shows the reward at the same index, and slots past the reward count are
        // hidden.
        for (int i = 0; i < rewardList.Count; i++) {
            if (i >= List.Count) {
                rewardList [i].gcom.visible = false;
            } else {
                if(List[i].type == RewardType.Chest)
                {
                    ChestInfo chestInfo = GameManager.localdata.GetChestById (List [i].id);
                    // When an equipment-piece chest's quality makes HasAllEquipByQuality return
                    // true, its id is replaced by 1, 2 or 3 for blue, purple or orange. For any
                    // other quality the loop moves on, and that slot is not refreshed.
                    if (chestInfo.chestType == ChestType.EquipPiece && GameManager.savedata.HasAllEquipByQuality (chestInfo.quality)) {
                        Debug.Log ("全满了 换成铜钱宝箱");
                        switch (chestInfo.quality) {
                            case Quality.Blue:
                                List [i].id = 1;
                                break;
                            case Quality.Purple:
                                List [i].id = 2;
                                break;
                            case Quality.Orange:
                                List [i].id = 3;
                                break;
                            default:
                                continue;
                        }
                    }
                }
                rewardList [i].Refresh (List [i], 2);
            }
        }
        // Enemy slots heroicon1–6 follow ai.teamlist, and an id of 0 or less shows the empty state
        // (c1 index 3). Slots past the end of the list are left as they were.
        for (int i = 0; i < 6; i++) {
            GObject icon = gcom.GetChild ("heroicon" + (i + 1));
            if (i < ai.teamlist.Count) {
                icon.visible = true;
                if (ai.teamlist [i].id > 0) {
                    // A temporary HeroSave carries only the id, level and star, which is enough
                    // for HeroIcon to draw the enemy hero.
                    HeroSave hero = new HeroSave ();
                    hero.id = ai.teamlist [i].id;
                    hero.lv = ai.teamlist [i].lv;
                    hero.star = ai.teamlist [i].star;
                    HeroIcon cardImage = new HeroIcon ();
                    cardImage.Index = i + 1;
                    cardImage.Init (icon.asCom);
                    cardImage.Refresh (hero);
                    icon.asCom.GetController ("showName").selectedIndex = 1;
                    icon.asCom.GetController ("c1").selectedIndex = 0;
                } else {
                    icon.asCom.GetController ("c1").selectedIndex = 3;
                }
            }
        }

        // Slots heroicon7–9 map to specialherolist entries 0–2, so that list needs at least three
        // entries; star is used as the step.
        for (int i = 6; i < 9; i++) {
            GObject icon = gcom.GetChild ("heroicon" + (i + 1));
            int step = ai.specialherolist [i - 6].star;
            if (step > 0) {
                int id = GameManager.GetInstance ().GetSpecialHeroID (step);

                int lv = ai.specialherolist [i - 6].lv;
                // The quality index is step plus 2. For example, step 2 selects index 4 and takes
                // its icon from hero info 1002. Steps above 3 keep the previous icon.
                icon.asCom.GetController ("quality").selectedIndex = step + 2;
                icon.asCom.GetChild ("lv").text = "LV." + lv;
                switch (step) {
                    case 1:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1001).icon;
                        break;

                    case 2:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1002).icon;
                        break;

                    case 3:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1003).icon;
                        break;
                }
            } else {
                icon.asCom.GetController ("c1").selectedIndex = 3;
            }

        }
        // The player's six slots follow account.teamlist. Unlike the enemy side, slots past the
        // end of the list are also set to the empty state.
        for (int i = 0; i < 6; i++) {
            GObject icon = gcom.GetChild ("myheroicon" + (i + 1));
            if (i < GameManager.savedata.account.teamlist.Count) {
                icon.visible = true;
                if (GameManager.savedata.account.teamlist [i] > 0) {
                    HeroSave hero = GameManager.savedata.GetHeroSave (GameManager.savedata.account.teamlist [i]);
                    HeroIcon cardImage = new HeroIcon ();
                    cardImage.Index = i + 1;
                    cardImage.Init (icon.asCom);
                    cardImage.Refresh (hero);
                    icon.asCom.GetController ("showName").selectedIndex = 1;
                    icon.asCom.GetController ("c1").selectedIndex = 0;
                } else {
                    icon.asCom.GetController ("c1").selectedIndex = 3;
                }
            } else {
                icon.asCom.GetController ("c1").selectedIndex = 3;
            }
        }

        for (int i = 6; i < 9; i++) {

            GObject icon = gcom.GetChild ("myheroicon" + (i + 1));
            // Special heroes are looked up with 1–3 for slots 7–9. A missing or switched-off one
            // shows the empty state.
            SpecialHeroSave sh = GameManager.savedata.GetSpecialHeroSave (i - 5);
            if (sh != null && sh.on) {
                // c1 is set back to 0, so a slot that was shown empty earlier becomes visible
                // again.
                icon.asCom.GetController ("c1").selectedIndex = 0;
                int id = GameManager.GetInstance ().GetSpecialHeroID (sh.step);
                int lv = sh.lv;
                icon.asCom.GetController ("quality").selectedIndex = sh.step + 2;
                icon.asCom.GetChild ("lv").text = "LV." + lv;
                switch (sh.step) {
                    case 1:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1001).icon;
                        break;

                    case 2:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1002).icon;
                        break;

                    case 3:
                        icon.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo (1003).icon;
                        break;
                }
            } else {
                icon.asCom.GetController ("c1").selectedIndex = 3;
            }

        }
    }

    public override void Show (bool b)
    {
        // Builds the component only when none exists or it has been disposed; Init then runs on
        // the new component.
        if (gcom == null || transform == null) {
            GComponent com = UIPackage.CreateObject ("country", "CountryFightDetailPanel").asCom;
            GRoot.inst.AddChild (com);
            Init (com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ();
            // c1 is set to 1 only when the component is created.
            SetControllerState ("c1", 1);
        }
        base.Show (b);
        if (b) {
            UIControlG.GetInstance ().addUI (this);
        } else {
            // Closing unregisters the panel from UIControlG and disposes the component, so
            // RefreshUi must not run until Open shows it again.
            UIControlG.GetInstance ().closeUI (transform.gameObject);
            Dispose ();
        }
    }

}
