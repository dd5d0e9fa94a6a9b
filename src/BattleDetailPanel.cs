/*
 * Battle statistics after a battle (AILosePanel, BestHeroPanel): every hero of both sides from
 * BattleManager.GetDpsHeroList with his damage (attribute.dps), kills (attribute.defeat) and a
 * bar relative to the best damage.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class BattleDetailPanel : GPanelBase
{
    private static BattleDetailPanel _instance;

    public static BattleDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BattleDetailPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // Only the close button is navigable here, so the remote's button table has one entry.
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(control.backBtn);
        control.refreshButtonsTable(btns, 1, 1, 0, 0, 0);
    }

    private void Refresh()
    {
        GList selfList = gcom.GetChild("selfList").asList;
        GList enemyList = gcom.GetChild("enemyList").asList;
        selfList.RemoveChildren();
        enemyList.RemoveChildren();
        List<Hero> heros = BattleManager.GetInstance().GetDpsHeroList();
        // max starts at 1, so the bar division never divides by zero even if every hero dealt 0
        // damage.
        int max = 1;
        for (int i = 0; i < heros.Count; i++)
        {
            max = Math.Max(max, heros[i].attribute.dps);
        }
        for (int i = 0; i < heros.Count; i++)
        {
            Hero hero = heros[i];
            // Heroes arrive sorted by damage, so each side's column is also ordered from highest
            // to lowest damage.
            GList list = hero.teamtype == TeamType.SELF ? selfList : enemyList;
            GComponent item = list.AddChild(UIPackage.CreateObject("battledetail", "DetailItem")).asCom;
            item.GetChild("title").text = hero.info.name;
            item.GetChild("icon").icon = "ui://Lib/" + hero.info.icon;
            // The quality value is used directly as the controller index, so enum order must match
            // the controller's pages.
            item.GetController("quality").selectedIndex = (int)hero.info.quality;
            item.GetChild("dps").text = "" + hero.attribute.dps;
            item.GetChild("defeat").text = "" + hero.attribute.defeat;
            // Bar is a percentage of the best damage: dps 300 with max 1200 gives 25.
            item.GetChild("bar").asProgress.value = hero.attribute.dps * 100d / max;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battledetail");
            GComponent c = UIPackage.CreateObject("battledetail", "BattleDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            // Lists are cleared and refilled on every show, so they reflect the battle that just
            // ended.
            Refresh();
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Hiding disposes the component and unloads its package; the next Show rebuilds both.
            Dispose();
            UIPackage.RemovePackage("ui/battledetail");
        }
    }
}
