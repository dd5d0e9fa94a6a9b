/*
 * Shows one hero's detail page: a Spine portrait looping its idle animation, text from the hero's
 * dictionary entry, and three swipeable pages for skills, talents and bonds. Refresh is the entry
 * point; it opens the panel first so Init has set every field, then fills the pages from local
 * game data. Bond pages create icon objects on the fly, and objList keeps them so the next Refresh
 * and Dispose can destroy them, while iconList keeps the lists they sit in. Opening hides the
 * dictionary, bag and main menu panels behind it; closing shows those again along with the mystery
 * panels.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine;
public class DicDetailPanel : GPanelBase
{
    
    /// <summary>
    /// Host for the HideHero coroutine, which needs a MonoBehaviour to run.
    /// </summary>
    MonoComponent mono;
    HeroInfo heroinfo;
    GGraph iconGraph;
    /// <summary>
    /// Horizontal list of three pages (index 0 skills, 1 talents, 2 bonds); outlist holds its
    /// children in that order.
    /// </summary>
    GList outCom;
    private GObject[] outlist;
    GComponent heroDetail;
    GTextField nameText;
    GTextField destext;
    GTextField heroType;
    GTextField attackType;
    GTextField titleText;
    ControlUITVG control;
    AudioSource source;
    private static DicDetailPanel _instance;
    public static DicDetailPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DicDetailPanel();
        }
        return _instance;
    }

    /// <summary>
    /// Per-bond icon rows and the icon objects created inside them, kept by index so each Refresh
    /// can empty what the previous hero filled.
    /// </summary>
    List<GList> iconList = new List<GList>();
    List<List<GObject>> objList = new List<List<GObject>>();
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();


        GObject endBtn = c.GetChild("CloseBtn");
        endBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(endBtn);
        outCom = gcom.GetChild("scaler").asCom.GetChild("out").asList;
        outlist = outCom.GetChildren();
        heroDetail = gcom.GetChild("scaler").asCom.GetChild("heroDetail").asCom;
        iconGraph = heroDetail.GetChild("graph").asGraph;
        nameText = heroDetail.GetChild("Name").asTextField;
        destext = heroDetail.GetChild("HeroDes").asTextField;
        heroType = heroDetail.GetChild("HeroType").asTextField;
        attackType = heroDetail.GetChild("AttackType").asTextField;
        titleText = heroDetail.GetChild("title").asTextField;
        source = transform.gameObject.AddComponent<AudioSource>();
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        // Left and right input from the TV control flips between the first and last page.
        control.rightAction = RightAction;
        control.leftAction = LeftAction;
    }

    void LeftAction()
    {
        SetControllerState("c1", 0);
        outCom.ScrollToView(0, true, true);
    }
    void RightAction()
    {
        // c1 state 1 pairs with item 2, the bond page, so a right press jumps straight past the
        // talent page.
        SetControllerState("c1", 1);
        outCom.ScrollToView(2, true, true);
    }

    public void Refresh(HeroInfo _heroinfo)
    {
        // Showing first makes sure Init has run, since the fields used below are set there.
        Show(true);
        heroinfo = _heroinfo;
        // A sound name of "0" means the hero has no voice clip.
        if (heroinfo.sound!="0")
        {
            source.clip = AudioManager.GetInstance().GetSound("hero/" + heroinfo.sound);
            source.Play();
        }
         
        // The portrait prefab is loaded by path from Resources; only its child named skeleton is
        // shown, scaled by 100 and looping idle on track 0.
        GameObject anim = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + heroinfo.id)) as GameObject;

         SkeletonAnimation ani= anim.transform.Find("skeleton").GetComponent<SkeletonAnimation>();

        ani.transform.localScale=new Vector3(100, 100, 100);
        ani.state.SetAnimation(0, "idle",true);

        GoWrapper wrapper = new GoWrapper(ani.gameObject);
       
        iconGraph.SetNativeObject(wrapper);
        UnityEngine.Object.Destroy(anim);
        DicInfo dic= GameManager.localdata.GetDicInfoByHeroID(heroinfo.id);
        nameText.text = heroinfo.name;
        destext.text = "       " + dic.destext;
        attackType.text = dic.attackType;
        heroType.text = "武将定位：" + dic.heroType;
        titleText.text = "称号：" + dic.titletext;
        // Enum values are used directly as controller indexes, so the country, quality and
        // soldier-type orders must match the controllers' pages.
        heroDetail.GetController("country").selectedIndex = (int)heroinfo.country;
        heroDetail.GetController("quality").selectedIndex = (int)heroinfo.quality;
        heroDetail.GetController("soldier").selectedIndex = (int)GameManager.localdata.GetSoldierInfo(heroinfo.soldierid).type;

        // Each page has a fixed number of prebuilt slots: with 5 slots and 3 skills, slots 0 to 2
        // are filled and shown and slots 3 and 4 are hidden.
        GObject[] items = this.outlist[0].asCom.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < items.Length; i++)
        {
            if (i < heroinfo.skilllist.Count)
            {
                SkillInfo info = GameManager.localdata.GetSkillInfo(heroinfo.skilllist[i]);
                items[i].text = info.name;
                items[i].asCom.GetChild("des").text = info.des;
                items[i].icon = "ui://Lib/" + info.icon;
                items[i].visible = true;
            }
            else
            {
                items[i].visible = false;
            }
        }
        GObject[] items2 = this.outlist[1].asCom.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < items2.Length; i++)
        {
            if (i < heroinfo.talentlist.Count)
            {
                // Talents build their description through GetDes, where skills read a plain field.
                TalentInfo info = GameManager.localdata.GetTalentInfo(heroinfo.talentlist[i]);
                items2[i].text = info.name;
                items2[i].asCom.GetChild("des").text = info.GetDes();
                items2[i].icon = "ui://Lib/" + info.icon;
                items2[i].visible = true;
            }
            else
            {
                items2[i].visible = false;
            }
        }
        // Icons made for the previous hero are disposed and their rows emptied before new ones are
        // added; without this each Refresh would stack more icons into the bond rows.
        for (int i = 0; i < objList.Count; i++)
        {
            for (int j = 0; j < objList[i].Count; j++)
            {
                objList[i][j].Dispose();
            }
            objList[i].Clear();
        }
        objList.Clear();
        for (int i = 0; i < iconList.Count; i++)
        {
            iconList[i].RemoveChildren(0, -1);
        }
        iconList.Clear();
        GObject[] items3 = this.outlist[2].asCom.GetChild("skilllist").asList.GetChildren();
        for (int i = 0; i < items3.Length; i++)
        {
            if (i < heroinfo.fatelist.Count)
            {
                // iconList grows by one for every bond slot filled, starting at slot 0, so
                // iconList[i] is always slot i's row.
                iconList.Add(items3[i].asCom.GetChild("iconList").asList);
                FateInfo info = GameManager.localdata.GetFateInfo(heroinfo.fatelist[i]);
                items3[i].asCom.GetChild("title").text = info.name;

                items3[i].asCom.GetChild("add").text = info.GetAddText();
                List<GObject> onelist = new List<GObject>();
                // A bond with equip 0 lists its heroes with one quality-colored icon each; any
                // other equip value shows a single equipment preview instead.
                if (info.equip == 0)
                {
                    for (int j = 0; j < info.herolist.Count; j++)
                    {
                        GObject icon = UIPackage.CreateObject("Lib", "heroicon");
                        onelist.Add(iconList[i].AddChild(icon));
                        HeroInfo mapinfo = GameManager.localdata.GetHeroInfo(info.herolist[j]);
                        icon.asCom.GetController("quality").selectedIndex = (int)mapinfo.quality;
                        icon.icon = "ui://Lib/" + mapinfo.icon;
                        icon.asCom.GetController("c1").selectedIndex = 2;
                    }
                }
                else
                {
                    GObject icon = UIPackage.CreateObject("Lib", "RewardPreview");
                    onelist.Add(iconList[i].AddChild(icon));
                    EquipInfo mapinfo = GameManager.localdata.GetEquipInfo(info.equip);
                    icon.asCom.GetController("quality").selectedIndex = (int)mapinfo.quality;
                    icon.icon = "ui://Lib/" + mapinfo.icon;
                }
                // Each bond's created icons are kept as one group so they can be disposed
                // together.
                objList.Add(onelist);
            }
            else
            {
                items3[i].visible = false;
            }
        }
    }
    /// <summary>
    /// Started from Show on close; waits three fixed-update steps before hiding the portrait graph.
    /// </summary>
    IEnumerator HideHero()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        iconGraph.visible = false;
    }
    public override void Show(bool b)
    {
        // Built on first open or after a close has disposed it. closeAct removes the panel from
        // UIControlG and disposes it, and the dic package is not removed here.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/dic");
            GComponent c =UIPackage.CreateObject("dic", "DicDetailPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = delegate {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            // Other panels are hidden only when their transform shows they exist; the main menu is
            // hidden in every case.
            if (BagDetailPanel.GetInstance().transform != null)
            {
                BagDetailPanel.GetInstance().gcom.visible = false;
            }
            if (DicPanel.GetInstance().transform != null)
            {
                DicPanel.GetInstance().gcom.visible = false;
            }
            MainMenu.GetInstance().gcom.visible = false;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = false;
            }
            // Every open starts on the skill page, jumping there without animation.
            SetControllerState("c1", 0);
            outCom.ScrollToView(0, false, true);
            iconGraph.visible = true;
            AudioManager.GetInstance().PlaySound("ui/intro_paper");
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            if (DicPanel.GetInstance().transform != null)
            {
                DicPanel.GetInstance().gcom.visible = true;
            }
            if (BagDetailPanel.GetInstance().transform != null)
            {
                BagDetailPanel.GetInstance().gcom.visible = true;
            }
            MainMenu.GetInstance().gcom.visible = true;
            if (BagPanel.GetInstance().transform != null)
            {
                BagPanel.GetInstance().gcom.visible = true;
            }

            // When a mystery panel exists, its detail panel is shown with it.
            if (MysteryPanel.GetInstance().transform != null)
            {
                MysteryPanel.GetInstance().gcom.visible = true;
                MysteryDetailPanel.GetInstance().gcom.visible = true;
            }
           mono.StartCoroutine(HideHero());
        }
    }
   /// <summary>
   /// Bond icons are destroyed before the base dispose, using the same loop Refresh runs when
   /// switching heroes.
   /// </summary>
   public override void  Dispose()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            for (int j = 0; j < objList[i].Count; j++)
            {
                objList[i][j].Dispose();
            }
            objList[i].Clear();
        }
        objList.Clear();
        base.Dispose();
    }
}
