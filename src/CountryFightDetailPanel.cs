/*
 * A singleton panel shows a pre-battle comparison between the player and the AI owner of a city,
 * and starts that battle. Open stores the city and calls Show, which builds the FairyGUI component
 * from the "country" package whenever gcom or transform is null. RefreshUi then fills in names,
 * fight power, loot estimates and both lineups from city.fightsave and GameManager data. Fight
 * checks the city's damage flag and the player's team, closes the country panels and hands the AI
 * info to BattleManager. Show(false) unregisters the panel from UIControlG and calls Dispose.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using FairyGUI.CustomeComponent;

public class CountryFightDetailPanel : GPanelBase
{
    /// <summary>
    /// Created on the first GetInstance call and reused after that, even across the rebuilds done
    /// by Show.
    /// </summary>
    static CountryFightDetailPanel _instance;

    public CountryFightDetailPanel()
    {

    }

    public static CountryFightDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryFightDetailPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Set only by Open. Fight, RefreshUi and the onPanelBack callback all dereference it, so Open
    /// must run before any of them.
    /// </summary>
    City city;

    ControlUITVG control;

    public override void Init(GComponent c)
    {
        base.Init(c);
        // Init runs again on every rebuild in Show, so each new component gets its own
        // ControlUITVG.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        var teamBtn = c.GetChild("teamBtn");
        teamBtn.onClick.Add(TeamBtn);

        var fightBtn = c.GetChild("fightBtn");
        fightBtn.onClick.Add(Fight);


        // The close button is registered twice: once above as backBtn and again here in the
        // navigable button table with the team and fight buttons.
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(teamBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(closeBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 1, 0);

        // Returning to this panel rereads the data, so changes made in TeamPanel (team, red point,
        // power) show up here.
        control.onPanelBack = () => { RefreshUi(); };
    }

    void TeamBtn()
    {
        // Both panels are only hidden, not closed through Show(false), so neither is disposed and
        // city stays set for the RefreshUi that runs on return.
        CountryFightPanel.GetInstance().gcom.visible = false;
        gcom.visible = false;
        TeamPanel.GetInstance().Show(true);
    }

    public void Fight()
    {
        // Only bad == 0 allows a fight. RefreshUi shows loot for any value except -1, so other
        // non-zero values show loot but still block the battle.
        if (city.fightsave.bad == 0)
        {
            // With an empty team, a notice is shown and nothing is closed.
            if (GameManager.savedata.GetTeamCount() == 0)
            {
                NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n进入争夺！",  false, null);
                return;
            }
            // This panel is disposed first, then the queued country notices are cleared and both
            // country panels are closed before the battle starts.
            Show(false);
            CountryNoticePanel.GetInstance().waitShow.Clear();
            CountryFightPanel.GetInstance().Show(false);
            CountryPanel.GetInstance().Show(false);
            // The return type is recorded before StartBattle, which receives the AI info and the
            // fight save's id.
            GameManager.GetInstance().backtype = BackMainType.AiCountryWin;
            BattleManager.GetInstance().StartBattle(city.fightsave.GetAiInfo(), city.fightsave.id);
        }
        else
        {
            NoticePanel.GetInstance().Refresh(city.fightsave.GetAiInfo().name + "的主公府已被损坏", false, null);
        }
    }

    public void Open(City _city)
    {
        city = _city;
        Show(true);
        RefreshUi();
    }


    public void RefreshUi()
    {
        // The team button's "redpoint" controller is set to 1 to show the marker and 0 to hide it.
        if (GameManager.GetInstance().GetTeamRedPoint())
        {
            gcom.GetChild("teamBtn").asCom.GetController("redpoint").selectedIndex = 1;
        }
        else
        {
            gcom.GetChild("teamBtn").asCom.GetController("redpoint").selectedIndex = 0;
        }

        AiInfo ai = city.fightsave.GetAiInfo();

        // The UBB color tag takes two colors for both the player's nickname and the AI name.
        gcom.GetChild("myname").text = "[color=#FFFFFF,#FFD500]" + GameManager.savedata.account.nickname + "[/color]";
        gcom.GetChild("nametext").text = "[color=#FFFFFF,#FFD500]" + ai.name + "[/color]";

        gcom.GetChild("myPower").text = "战斗力：" + GameManager.GetInstance().GetFightPower();
        gcom.GetChild("enemyPower").text = "战斗力：" + ai.GetFightPower();

        //掠夺资源
        if (city.fightsave.bad != -1)
        {
            // A robRate of 0 means "not yet computed"; the result is stored back into fightsave,
            // so it is worked out once per save.
            if (city.fightsave.robRate == 0)
            {
                if (city.fightsave.lv + 1 >= GameManager.savedata.countrysave.lv)
                {
                    // For a city level one below or above the player's country level, the rate
                    // rises by 0.1 per level. Example: fightsave.lv 5 and country lv 4 give 0.1 +
                    // 0.1 * (6 - 4) = 0.3. With fightsave.lv 2 and country lv 4, 3 < 4, so the
                    // rate is 0.1.
                    city.fightsave.robRate = 0.1f + 0.1f * (city.fightsave.lv + 1 - GameManager.savedata.countrysave.lv);
                }
                else
                {
                    city.fightsave.robRate = 0.1f;
                }
            }
            // The int cast truncates. Example: 1000 coin at rate 0.3 shows "X300".
            gcom.GetChild("coinCount").text = "X" + (int)(city.fightsave.coin * city.fightsave.robRate);
            gcom.GetChild("powerCount").text = "X" + (int)(city.fightsave.power * city.fightsave.robRate);
            CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(city.fightsave.lv);
            // Experience is 5% of the city level's upExp, truncated. Example: upExp 250 shows
            // "X12".
            gcom.GetChild("expCount").text = "X" + (int)(info.upExp* 0.05f);
        }
        else
        {
            // The damaged case appends a marker to the AI name and replaces the counts with
            // "X???".
            gcom.GetChild("nametext").text = gcom.GetChild("nametext").text + "已损坏";
            gcom.GetChild("cointext").text = "X???";
            gcom.GetChild("powertext").text = "X???";
        }

        //初始化AI队伍
        for (int i = 0; i < 6; i++)
        {
            GObject go = gcom.GetChild("heroicon" + (i + 1));
            // Slots 1 to 6 follow ai.teamlist in order. An entry with id 0 or less gets empty
            // state 3 on controller "c1".
            if (i < ai.teamlist.Count)
            {
                go.visible = true;
                if (ai.teamlist[i].id > 0)
                {
                    // A temporary HeroSave is built from the AI entry so the same HeroIcon
                    // rendering as the player's heroes can be reused.
                    HeroSave info = new HeroSave();
                    info.id = ai.teamlist[i].id;
                    info.lv = ai.teamlist[i].lv;
                    info.star = ai.teamlist[i].star;
                    HeroIcon heroicon = new HeroIcon();
                    heroicon.Index = i + 1;
                    heroicon.Init(go.asCom);
                    heroicon.Refresh(info);
                    go.asCom.GetController("showName").selectedIndex = 1;
                    go.asCom.GetController("c1").selectedIndex = 0;
                }
                else
                {
                    go.asCom.GetController("c1").selectedIndex = 3;
                }
            }
        }

        for (int i = 6; i < 9; i++)
        {
            GObject go = gcom.GetChild("heroicon" + (i + 1));
            // Slots 7 to 9 read specialherolist entries 0 to 2, so that list needs at least three
            // items. The star value acts as the step, and step 0 means empty.
            int step = ai.specialherolist[i - 6].star;
            if (step > 0)
            {
                int id = GameManager.GetInstance().GetSpecialHeroID(step);
                int lv = ai.specialherolist[i - 6].lv;
                // The quality index is offset by 2. Example: step 2 selects quality 4.
                go.asCom.GetController("quality").selectedIndex = step + 2;
                go.asCom.GetChild("lv").text = "LV." + lv;
                // The icon comes from hero info 1001, 1002 or 1003 for steps 1 to 3. Any other
                // step leaves the icon unchanged.
                switch (step)
                {
                    case 1:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1001).icon;
                        break;
                    case 2:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1002).icon;
                        break;
                    case 3:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1003).icon;
                        break;
                }
            }
            else
            {
                go.asCom.GetController("c1").selectedIndex = 3;
            }
        }

        //最初队伍
        for (int i = 0; i < 6; i++)
        {
            GObject go = gcom.GetChild("myheroicon" + (i + 1));
            // The account teamlist holds hero ids. Each id is resolved through GetHeroSave, and
            // slots past the list's end get empty state 3.
            if (i < GameManager.savedata.account.teamlist.Count)
            {
                go.visible = true;
                if (GameManager.savedata.account.teamlist[i] > 0)
                {
                    HeroSave info = GameManager.savedata.GetHeroSave(GameManager.savedata.account.teamlist[i]);
                    HeroIcon heroicon = new HeroIcon();
                    heroicon.Index = i + 1;
                    heroicon.Init(go.asCom);
                    heroicon.Refresh(info);
                    go.asCom.GetController("showName").selectedIndex = 1;
                    go.asCom.GetController("c1").selectedIndex = 0;
                }
                else
                {
                    go.asCom.GetController("c1").selectedIndex = 3;
                }
            }
            else
            {
                go.asCom.GetController("c1").selectedIndex = 3;
            }
        }

        //最初队伍
        for (int i = 6; i < 9; i++)
        {
            GObject go = gcom.GetChild("myheroicon" + (i + 1));
            // Player special heroes are fetched by 1-based index (i - 5 gives 1 to 3). A missing
            // save or one that is not switched on shows as empty.
            SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(i - 5);
            if (save != null && save.on)
            {
                go.asCom.GetController("c1").selectedIndex = 0;
                int id = GameManager.GetInstance().GetSpecialHeroID(save.step);
                int lv = save.lv;
                go.asCom.GetController("quality").selectedIndex = save.step + 2;
                go.asCom.GetChild("lv").text = "LV." + lv;
                switch (save.step)
                {
                    case 1:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1001).icon;
                        break;
                    case 2:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1002).icon;
                        break;
                    case 3:
                        go.asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1003).icon;
                        break;
                }
            }
            else
            {
                go.asCom.GetController("c1").selectedIndex = 3;
            }
        }
    }


    public override void Show(bool b)
    {
        // The component is built, initialised and made full screen only when it does not exist
        // yet, so Open on a fresh or disposed panel works.
        if (gcom == null || transform == null)
        {
            GComponent gcomponent = UIPackage.CreateObject("country", "CountryFightDetailPanel").asCom;
            GRoot.inst.AddChild(gcomponent);
            Init(gcomponent);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);
        if (b)
        {
            // While visible, the panel is registered with UIControlG, and hiding it removes that
            // registration before Dispose.
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
