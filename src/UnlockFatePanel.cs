/*
 * Shows a notice when a hero's fate bond becomes active. The hero's Spine model plays idle in
 * graph, and the fate's name, bonus text and description fill the labels. Refresh opens the panel
 * and rebuilds iconList either as one heroicon per hero in the fate, greyed when that hero has no
 * save, or as a single RewardPreview for the fate's equipment. Icons are tracked in objList so
 * Refresh and Dispose can release them. Closing removes the heroget package and may resume the
 * treasure guide.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;

//classname UnlockFatePanel
//comments 解锁缘分面板

public class UnlockFatePanel : GPanelBase
{
    private GGraph graph;
    /// <summary>
    /// When set, the sure button runs this instead of closing, so the caller decides when the panel
    /// closes.
    /// </summary>
    private Action OnCloseAction;

    GObject sureBtn;

    private static UnlockFatePanel _instance;
    GList iconList;
    /// <summary>
    /// Icons added to iconList, kept so they can be disposed on the next Refresh or on Dispose.
    /// </summary>
    List<GObject> objList = new List<GObject>();
    public static UnlockFatePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new UnlockFatePanel();
        }

        return _instance;
    }


    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        sureBtn = c.GetChild("SureBtn");
        sureBtn.onClick.Add(OnBackBtn);

        iconList = gcom.GetChild("iconList").asList;

        graph = c.GetChild("graph").asGraph;

        List<TVBtnG> tBtns = new List<TVBtnG>();
        tBtns.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(tBtns, tBtns.Count, tBtns.Count, 1, 0, 0);
    }

    void OnBackBtn()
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
        OnCloseAction = null;
        base.Close();
    }

    public override void Dispose()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].Dispose();
        }
        objList.Clear();
        base.Dispose();
      
    }

    /// <summary>
    /// Show(true) runs first so the component and its children exist before they are filled. Old
    /// icons are disposed and iconList is emptied, so repeated calls do not pile up icons.
    /// </summary>
    public void Refresh(int heroid, int fateid, Action _OnCloseAction = null)
    {
        Show(true);
        OnCloseAction = _OnCloseAction;

        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].Dispose();
        }
        objList.Clear();

        iconList.RemoveChildren();

        HeroInfo herolistinfo = GameManager.localdata.GetHeroInfo(heroid);
        // The prefab path is sgry/hero0 followed by the hero id, e.g. id 1001 gives
        // sgry/hero01001. The prefab needs a child named skeleton that carries a
        // SkeletonAnimation.
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + herolistinfo.id)) as GameObject;
        SkeletonAnimation sprite = go.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        sprite.transform.localScale = new Vector3(100, 100, 100);
        // Track 0 loops the idle animation.
        sprite.state.SetAnimation(0, "idle", true);

        GoWrapper m_wrapper = new GoWrapper(sprite.gameObject);
        graph.SetNativeObject(m_wrapper);
        //你多半会主动销毁掉不再需要的对象，但是下次再访问同一个资源对象时，管理器会再次自动加载资源对象
        UnityEngine.Object.Destroy(go);

        FateInfo thisFate = GameManager.localdata.GetFateInfo(fateid);
        // With an unknown fateid the panel stays open and only the model is updated.
        if (thisFate != null)
        {
            gcom.visible = true;
            gcom.GetChild("title").text = "已激活" + herolistinfo.name + "缘分";
         
            gcom.GetChild("fateName").text = thisFate.name;
            gcom.GetChild("add").text =  thisFate.GetAddText();

            // An equip of 0 means the fate lists heroes; any other value is the id of the
            // equipment shown.
            if (thisFate.equip == 0)
            {
                gcom.GetChild("des").text = "拥有 " + thisFate.GetDesByTest();

                for (int i = 0; i < thisFate.herolist.Count; i++)
                {
                    GObject heroIconobj = UIPackage.CreateObject("Lib", "heroicon");
                    objList.Add(iconList.AddChild(heroIconobj));
                    HeroInfo ss = GameManager.localdata.GetHeroInfo(thisFate.herolist[i]);
                    heroIconobj.asCom.GetController("quality").selectedIndex = (int)ss.quality;

                    heroIconobj.icon = "ui://Lib/" + ss.icon;

                    heroIconobj.asCom.GetController("c1").selectedIndex = 1;
                    // A hero with no save entry is shown grey.
                    if (GameManager.savedata.GetHeroSave(thisFate.herolist[i]) == null)
                    {
                        heroIconobj.asCom.GetChild("icon").grayed = true;  
                    }
                    else
                    {
                        heroIconobj.asCom.GetChild("icon").grayed = false;
                    }
                }
            }
            else
            {
                gcom.GetChild("des").text = "装备 " + thisFate.GetDesByTest();

                GObject heroIconobj = UIPackage.CreateObject("Lib", "RewardPreview");
                objList.Add(iconList.AddChild(heroIconobj));
                EquipInfo ss = GameManager.localdata.GetEquipInfo(thisFate.equip);
                heroIconobj.asCom.GetController("quality").selectedIndex = (int)ss.quality;
                heroIconobj.icon = "ui://Lib/" + ss.icon;
            }
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            // heroget is added only when not already loaded, because UnlockSkAndTaPanel uses and
            // removes the same package.
            if (UIPackage.GetByName("heroget") == null)
            {
                UIPackage.AddPackage("ui/heroget");
            }
            GComponent gcom = UIPackage.CreateObject("heroget", "UnlockFatePanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            waitUpdateNum = 0;
        }

        base.Show(b);
        if (b == true)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // Removing heroget on close frees the package, and the next Show adds it again.
            if (UIPackage.GetByName("heroget") != null)
            {
                UIPackage.RemovePackage("ui/heroget");
            }
            Dispose();
            // While the treasure guide is unfinished, closing calls GameManager's CheckGuide.
            if (GuideTreasure.GetInstance().guideOver == false)
            {
                GameManager.GetInstance().CheckGuide();
            }
        }
    }
}
