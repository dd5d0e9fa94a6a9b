/*
 * Shows the self-side hero with the highest output after a battle, with its name, quality and a
 * looping idle skeleton animation, then leads back to the main menu. Open reads the output list
 * from BattleManager. If the list is empty, Open hands control to TestPanel and never shows the
 * panel. BackBtn disposes the panel, ends the battle and unloads the scene, showing the main menu
 * only from the unload callback. Show(false) also removes the battlewin package that AIWinPanel
 * loads.
 */
using UnityEngine;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 战斗结束后输出最高武将展示面板
/// </summary>
public class BestHeroPanel : GPanelBase
{
    private MonoComponent mono;
    private ControlUITVG control;
    private static BestHeroPanel _instance;
    private static UnityAction pw;

    public BestHeroPanel() : base()
    {
    }

    public static BestHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BestHeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backBtnO = c.GetChild("BackBtn");
        backBtnO.onClick.Add(BackBtn);
        GObject detailBtnO = c.GetChild("DetailBtn");
        detailBtnO.onClick.Add(DetailBtn);
        List<TVBtnG> temptvbtn = new List<TVBtnG>();
        temptvbtn.Add(UIManager.GetInstance().AddTvBtnG(detailBtnO));
        temptvbtn.Add(UIManager.GetInstance().AddTvBtnG(backBtnO));
        // isGetOldBut is set before the two-button table (detail, then back) is built.
        control.isGetOldBut = true;
        control.refreshButtonsTable(temptvbtn, temptvbtn.Count, temptvbtn.Count);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void BackBtn()
    {
        Show(false);
        BattleManager.GetInstance().EndBattle();
        // MainMenu is shown only after the scene unload reports completion, not right after
        // EndBattle.
        LoadingPanel.GetInstance().UnloadScene(() =>
        {
            MainMenu.GetInstance().Show(true);
        });
    }
    public void DetailBtn()
    {
        BattleDetailPanel.GetInstance().Show(true);
    }

    public void Open()
    {
        List<Hero> temp = BattleManager.GetInstance().GetDpsHeroList();//获取输出最高的英雄

        if (temp.Count == 0)
        {
            Debug.Log("测试动效播放完，操控转到测试面板");
            UIControlG.GetInstance().changeUIImmediatly(TestPanel.GetInstance());
            return;
        }


        Show(true);

        HeroInfo info = null;

        // The list may hold heroes from both sides. The first entry whose teamtype is SELF
        // supplies the hero shown.
        for (int i = 0; i < temp.Count; ++i)
        {
            if (temp[i].teamtype == TeamType.SELF)
            {
                info = temp[i].info;
                break;
            }
        }

        gcom.GetChild("title").text = info.name;
        this.SetControllerState("c1", (int)(info.quality));
        // The prefab path joins "sgry/hero0" and the id, so id 12 loads "sgry/hero012".
        GameObject cloneGo = (GameObject.Instantiate(Resources.Load("sgry/hero0" + info.id)) as GameObject);
        SkeletonAnimation cloneChsam = cloneGo.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        // The skeleton is scaled by 100 for display inside the UI graph, and track 0 loops "idle".
        cloneChsam.transform.localScale = new UnityEngine.Vector3(100, 100, 100);

        cloneChsam.state.SetAnimation(0, "idle", true);

        GoWrapper go = new GoWrapper(cloneChsam.gameObject);
        gcom.GetChild("Icon").asGraph.SetNativeObject(go);

        // The instantiated root is destroyed after its skeleton object has been handed to the
        // GoWrapper.
        GameObject.Destroy(cloneGo);

        // A sound value of "0" means no voice clip is played.
        if (!info.sound.Equals("0"))
        {
            AudioManager.GetInstance().PlaySound("hero/" + info.sound);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");
            GComponent go = UIPackage.CreateObject("battlewin", "BestHeroPanel").asCom;
            GRoot.inst.AddChild(go);
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
            // changeUIImmediatly hands key control to this panel at once.
            UIControlG.GetInstance().changeUIImmediatly(this);
        }
        else
        {
            UIPackage.RemovePackage("ui/battlewin");
            Dispose();
        }
    }
}
