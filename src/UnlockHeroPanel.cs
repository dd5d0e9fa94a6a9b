/*
 * Shows the notice for unlocking a special hero, with a hero model in graph. Opening refreshes
 * PowerChangePanel and, when it is showing, TeamPanel. Both buttons close the panel. Closing
 * disposes it and, while the special guide is unfinished, also closes SpecialHeroPanel and calls
 * CheckGuide.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;

//classname UnlockHeroPanel
//comments 解锁指定英雄面板

public class UnlockHeroPanel : GPanelBase
{
    ControlUITVG control;
    int specialHeroID;
    int metiarialId;
    int count;

    private static UnlockHeroPanel _instance;

    public static UnlockHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockHeroPanel();
        }

        return _instance;
    }


    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject btn = c.GetChild("CloseBtn");
        // The close button and the single entry in the button table both call Close, so either one
        // dismisses the panel.
        btn.onClick.Add(this.Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(btn);

        List<TVBtnG> tBtns = new List<TVBtnG>();
        GObject startextend = c.GetChild("button").asCom;
        tBtns.Add(UIManager.GetInstance().AddTvBtnG(startextend));
        startextend.onClick.Add(this.Close);  //Close为GPanelBase方法，挨个调用
        control.refreshButtonsTable(tBtns, tBtns.Count, 1, 1, 0, 0);

        //建模
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("sgry/hero01001"));
        // The model is always the sgry/hero01001 prefab. Its first SkeletonAnimation is scaled to
        // 120, and no animation is set here.
        SkeletonAnimation sprite = go.GetComponentInChildren<SkeletonAnimation>();
        sprite.transform.localScale = new Vector3(120, 120, 120);
        GoWrapper m_wrapper = new GoWrapper(sprite.gameObject);
        gcom.GetChild("graph").asGraph.SetNativeObject(m_wrapper);
        //你完全不必主动销毁掉资源对象，也不用担心会有冗余的资源在内存中，只要确保把引用的对象都unload掉，管理器就会自动销毁掉没有被引用的资源对象。
        //当然你多半会主动销毁掉不再需要的对象，但是下次再访问同一个资源对象时，管理器会再次自动加载资源对象
        UnityEngine.Object.Destroy(go);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // Show adds no package, so specialhero must already be loaded when the panel is first
            // built.
            GComponent gcom = UIPackage.CreateObject("specialhero", "UnlockHeroPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();

        }
        base.Show(b);

        if (b == true)
        {
            UIControlG.GetInstance().addUI(this);
            PowerChangePanel.GetInstance().Refresh(GameManager.GetInstance().GetSpecialPower(1, 1));
            // TeamPanel is refreshed only when its component exists and is showing.
            if (TeamPanel.GetInstance().gcom != null)
            {
                if (TeamPanel.GetInstance().gcom.visible)
                {
                    TeamPanel.GetInstance().RefreshAll();
                }
            }
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
            if (GuideSpecial.GetInstance().guideOver == false)
            {
                SpecialHeroPanel.GetInstance().Close();
                GameManager.GetInstance().CheckGuide();
            }
        }
    }
}
