/*
 * Plays the full-pieces animation for a hero or an equipment item, in a page for a new item or for
 * one already owned. Either Refresh overload stores the close callback and calls Show(true). Show
 * builds the panel from the rewardget package on first use and hides the other open panels behind
 * it. Refresh then fills seven item slots and attaches a particle effect, plus a looping skeleton
 * for an owned hero. The openAct set at build time hides the panel, which restores those panels
 * and disposes this one, and then runs the callback once.
 */
using UnityEngine;
using FairyGUI;
using System;

public class PieceFullAniPanel : GPanelBase
{
    /// <summary>
    /// openAct clears this after running it, so the callback fires at most once per Refresh.
    /// </summary>
    private Action OnCloseAction;
    static PieceFullAniPanel _instance;
    public PieceFullAniPanel()
    {
    }

    public static PieceFullAniPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PieceFullAniPanel();
        }
        return _instance;

    }

    public void Refresh(HeroInfo heroInfo,Action _OnCloseAction,bool have) 
    {
        OnCloseAction = _OnCloseAction;
        Show(true);
        // The slots are named Item01 to Item07. Names are built as "Item0" plus i, which only fits
        // single-digit slot numbers.
        for (int i = 1; i <= 7; i++)
        {
            gcom.GetChild("Item0" + i).asCom.GetController("quality").selectedIndex = (int)heroInfo.quality;
            gcom.GetChild("Item0" + i).icon = "ui://Lib/" + heroInfo.icon;
        }
        if (have)
        {
            // Pages of controller c1 used here: 0 for not owned, 1 for an owned equipment item, 2
            // for an owned hero.
            SetControllerState("c1", 2);
            // There is no fallback prefab here, unlike in NewHeroPanel, so sgry/hero0 plus the
            // hero id must exist.
            GameObject prefab = GameObject.Instantiate(Resources.Load<GameObject>("sgry/hero0" + heroInfo.id));
            SkeletonAnimation skeletonAnimation = prefab.transform.GetComponentInChildren<SkeletonAnimation>();
            skeletonAnimation.transform.localScale = new Vector3(100f, 100f, 100f);

            skeletonAnimation.state.SetAnimation(0, "victory", true);
            GoWrapper wrapper2 = new GoWrapper(skeletonAnimation.gameObject);
            gcom.GetChild("graph").asGraph.SetNativeObject(wrapper2);
            // The wrapper now holds the skeleton, so destroying the prefab root leaves the looping
            // animation on screen.
            GameObject.Destroy(prefab);


            GameObject objuse =  UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow6")) as GameObject;

            GoWrapper wrapperuse = new GoWrapper(objuse);
            gcom.GetChild("fx").asGraph.SetNativeObject(wrapperuse);
        }
        else
        {
            SetControllerState("c1", 0);
            GameObject objuse = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow1")) as GameObject;

            GoWrapper wrapperuse = new GoWrapper(objuse);
            gcom.GetChild("fx").asGraph.SetNativeObject(wrapperuse);
        }
    }

    public void Refresh(EquipInfo reward, Action _OnCloseAction, bool have)
    {
        OnCloseAction = _OnCloseAction;

        Show(true);
        for (int i = 1; i <= 7; i++)
        {
            gcom.GetChild("Item0" + i).asCom.GetController("quality").selectedIndex = (int)reward.quality;
            gcom.GetChild("Item0" + i).icon = "ui://Lib/" + reward.icon;
        }

        if (have)
        {
            SetControllerState("c1", 1);
            // The owned-equipment page adds one large icon with the same quality page as the
            // slots.
            gcom.GetChild("icon").icon = "ui://Lib/" + reward.icon;
            gcom.GetChild("icon").asCom.GetController("quality").selectedIndex = (int)reward.quality;

            UnityEngine.GameObject objuse = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow2")) as UnityEngine.GameObject;

            GoWrapper wrapperuse = new GoWrapper(objuse);
            gcom.GetChild("fx").asGraph.SetNativeObject(wrapperuse);
        }
        else
        {
            SetControllerState("c1", 0);
            GameObject objuse = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow1")) as GameObject;

            GoWrapper wrapperuse = new GoWrapper(objuse);
            gcom.GetChild("fx").asGraph.SetNativeObject(wrapperuse);

        }


    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {

            if (UIPackage.GetByName("rewardget") == null)
                UIPackage.AddPackage("ui/rewardget");
            GComponent _gcom = UIPackage.CreateObject("rewardget", "PieceFullAniPanel").asCom;
            GRoot.inst.AddChild(_gcom);
            Init(_gcom);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            openAct = () =>
            {
                // Hiding comes before the callback, so a callback that starts the next reward
                // finds this panel already closed. This is why the callbacks ShowAllRewardManager
                // passes to this panel call no Close.
                Show(false);
                if (OnCloseAction != null)
                {
                    OnCloseAction();
                    OnCloseAction = null;
                }
            };

        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
            // Each listed panel is hidden only if its transform exists. The bag and gift panels
            // also hide the main menu.
            if (PubPanel.GetInstance().transform != null)
                PubPanel.GetInstance().gcom.visible = false;
            if (TreasurePanel.GetInstance().transform != null)
                TreasurePanel.GetInstance().gcom.visible = false;
            if (ShowPubPanel.GetInstance().transform != null)
                ShowPubPanel.GetInstance().gcom.visible = false;
            if (BagDetailPanel.GetInstance().transform != null)
                BagDetailPanel.GetInstance().gcom.visible = false;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = false;
                MainMenu.GetInstance().gcom.visible = false;
            }
            if (GiftPanel.GetInstance().transform != null)
            {
                GiftPanel.GetInstance().gcom.visible = false;
                MainMenu.GetInstance().gcom.visible = false;
            }
        }
        else
        {
            // The restore step mirrors the hide step. The main menu is made visible whenever the
            // bag or gift panel exists, whatever its state was before.
            if (GiftPanel.GetInstance().transform != null)
            {
                GiftPanel.GetInstance().gcom.visible = true;
                MainMenu.GetInstance().gcom.visible = true;
            }

            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = true;
                MainMenu.GetInstance().gcom.visible = true;
            }
            if (BagDetailPanel.GetInstance().transform != null)
                BagDetailPanel.GetInstance().gcom.visible = true;
            if (PubPanel.GetInstance().transform != null)
                PubPanel.GetInstance().gcom.visible = true;
            if (TreasurePanel.GetInstance().transform != null)
                TreasurePanel.GetInstance().gcom.visible = true;
            if (ShowPubPanel.GetInstance().transform != null)
                ShowPubPanel.GetInstance().gcom.visible = true;
            // Unlike OneItemPanel, hiding here leaves the rewardget package loaded.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }

    }
}
