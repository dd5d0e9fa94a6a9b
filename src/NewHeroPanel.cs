/*
 * Shows the hero reveal screen for a newly gained hero, or for an owned hero whose recruitment
 * turns into pieces. Callers get the shared instance and call Refresh with a hero save and an
 * optional close callback. Refresh calls Show(true), which builds the heroget component on first
 * use and caches its children through Init. The confirm button runs the stored callback, or closes
 * the panel when there is none. Show(false) unregisters the panel, removes the package and
 * disposes it.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using GameLogic;

// 购买了商店宝箱的动画 携带英雄碎片时 卡时间引导  和 出现英雄动画表现
#region 购买了商店宝箱的动画 携带英雄碎片时 卡时间引导  和 出现英雄动画表现
public class NewHeroPanel : GPanelBase
{
    private HeroSave herosave;
    /// <summary>
    /// When set, the confirm button runs this instead of closing, so the callback must close the
    /// panel itself, as the callbacks in ShowAllRewardManager do.
    /// </summary>
    private Action OnCloseAction;
    FairyGUI.GObject titleText;
    FairyGUI.GObject iconSprite;
    FairyGUI.GObject sureBtn;
    FairyGUI.GObject toPieceText;
    static NewHeroPanel _instance;
    GComponent icon;
    public NewHeroPanel()
    {
    }

    public static NewHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NewHeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent _c)
    {
        base.Init(_c);

        ControlUITVG control = _c.displayObject.gameObject.AddComponent<ControlUITVG>();

        titleText = _c.GetChild("title");
        iconSprite = _c.GetChild("graph");
        sureBtn = _c.GetChild("SureBtn");
        toPieceText = _c.GetChild("toPieceText");
        sureBtn.onClick.Add(onBackBtn);
        icon = _c.GetChild("icon").asCom;
        List<TVBtnG> buttonarr = new List<TVBtnG>();
        buttonarr.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(buttonarr, buttonarr.Count, buttonarr.Count);
    }

    public void onBackBtn()
    {
        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
        else
        {
            Close();
        }
    }

    public override void Close()
    {
        // Cleared before closing, so a later Refresh without a callback falls back to Close
        // instead of running a stale one.
        OnCloseAction = null;
        base.Close();
    }
    public void Refresh(HeroSave _herosave,  Action _OnCloseAction = null, bool isAlreadyHave = false)
    {
        // Show must come first, since it builds gcom and fills the cached child fields that the
        // lines below use.
        Show(true);
        OnCloseAction = _OnCloseAction;
        herosave = _herosave;
        HeroInfo heroInfo = herosave.GetInfo();
        if (isAlreadyHave)
        {
            icon.GetController("quality").selectedIndex = (int)heroInfo.quality;
            icon.icon = "ui://Lib/" + heroInfo.icon;
            SetControllerState("Have", 1);
            // The text says the hero is already owned and that this recruitment converts into X,
            // followed by the compose count for the hero's quality.
            toPieceText.text = "[color=#FFFFFF,#FFD500]已拥有该武将，本次招募转化为             X" + GameManager.localdata.GetComposeAllCount(heroInfo.quality) + "[/color]";
        }
        else
        {
            SetControllerState("Have", 0);
        }

        SetControllerState("quality", (int)heroInfo.quality);

        AudioManager.GetInstance().PlayHeroSound(heroInfo.sound);
        titleText.text = heroInfo.name;

        GameObject prefab = null;
        // The hero prefab path is "sgry/hero0" plus the id, so id 7 gives sgry/hero07. A missing
        // prefab falls back to hero01.
        if (Resources.Load("sgry/hero0" + heroInfo.id) == null)
        {
            prefab = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero01")) as GameObject;
        }
        else
        {
            prefab = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + heroInfo.id)) as GameObject;

        }
        UnityEngine.Object.Destroy(prefab.GetComponent<Hero>());
        SkeletonAnimation skeletonAnimation = prefab.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        skeletonAnimation.transform.localScale = new Vector3(100f, 100f, 100f);

        // The GoWrapper moves the skeleton into the FairyGUI display tree, so destroying the rest
        // of the prefab afterwards leaves the skeleton shown.
        GoWrapper wrapper2 = new GoWrapper(skeletonAnimation.gameObject);
        iconSprite.asGraph.SetNativeObject(wrapper2);
        GameObject.Destroy(prefab);

    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {

            if (UIPackage.GetByName("heroget") == null)
                UIPackage.AddPackage("ui/heroget");
            GComponent _gcom = UIPackage.CreateObject("heroget", "NewHeroPanel").asCom;
            GRoot.inst.AddChild(_gcom);
            Init(_gcom);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            openAct = () =>
            {
                SetControllerState("c2", 1);
            };

        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
            // The graph child starts hidden on every show, including the show inside Refresh that
            // then attaches the skeleton to it.
            gcom.GetChild("graph").visible = false;
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            if (UIPackage.GetByName("heroget") != null)
                UIPackage.RemovePackage("ui/heroget");
            Dispose();
        }
    }




}
#endregion
