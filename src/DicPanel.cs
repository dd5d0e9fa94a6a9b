/*
 * Lists one faction's heroes as a grid of cards for the hero dictionary, with a progress bar of
 * how many the player has collected. Four faction buttons form a column under control, and the
 * hero list has its own listcontrol to the right. Focusing a faction button calls SelectPag, which
 * rebuilds the list, while clicking one goes through pagonclick. Hero cards are pooled in
 * itemlistObj and reused on each rebuild. DicHeroBtn wraps one card: focusing it scrolls the list
 * to it, and clicking it opens DicDetailPanel for that hero.
 */
using FairyGUI;
using GSDKUnityLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class DicPanel : GPanelBase
{
    /// <summary>
    /// Selected faction, 1 to 4 in button order, cast to Country when listing. 0 means none is
    /// selected yet, so the first selection always builds the list.
    /// </summary>
    int PagIndex;
    /// <summary>
    /// Pool of hero card objects, kept across rebuilds and destroyed only in closeAct.
    /// </summary>
    List<GObject> itemlistObj = new List<GObject>();
    private GProgressBar sliderHero;
    GList itemlist;
    ControlUITVG control;
    ControlUITVG listcontrol;
    MonoComponent mono;
    private static DicPanel _instance;
    public GObject shuBtn;
    public GObject weiBtn;
    public GObject wuBtn;
    public GObject qunBtn;
    public static DicPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DicPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
       
     
        GObject endBtn = c.GetChild("CloseBtn");
        endBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(endBtn);
        PagIndex = 0;
        shuBtn = c.GetChild("dicContent").asCom.GetChild("shu");
        weiBtn = c.GetChild("dicContent").asCom.GetChild("wei");
        wuBtn = c.GetChild("dicContent").asCom.GetChild("wu");
        qunBtn = c.GetChild("dicContent").asCom.GetChild("qun");
        itemlist = gcom.GetChild("dicContent").asCom.GetChild("HeroList").asCom.GetChild("HeroList").asList;
        listcontrol = itemlist.displayObject.gameObject.AddComponent<ControlUITVG>();
        // Links the two controls so focus moves between the faction column and the hero list;
        // backing out of the list runs listback.
        listcontrol.fromUI = control;
        listcontrol.leftControl = control;
        control.rightControl = listcontrol;

        listcontrol.backAction = listback;

        listcontrol.IrregularArray = false;
        shuBtn.onClick.Add(delegate {
            pagonclick(1);
        });
        weiBtn.onClick.Add(delegate {
            pagonclick(2);
        });
        wuBtn.onClick.Add(delegate {
            pagonclick(3);
        });
        qunBtn.onClick.Add(delegate {
            pagonclick(4);
        });
        TVBtnG but1 = UIManager.GetInstance().AddTvBtnG(shuBtn);
        TVBtnG but2 = UIManager.GetInstance().AddTvBtnG(weiBtn);
        TVBtnG but3 = UIManager.GetInstance().AddTvBtnG(wuBtn);
        TVBtnG but4 = UIManager.GetInstance().AddTvBtnG(qunBtn);
        // Focusing a faction button selects that faction at once, without waiting for a click.
        but1.tvonchoose = delegate { SelectPag(1); };
        but2.tvonchoose = delegate { SelectPag(2); };
        but3.tvonchoose = delegate { SelectPag(3); };
        but4.tvonchoose = delegate { SelectPag(4); };

        List<TVBtnG> buttons = new List<TVBtnG>();
        buttons.Add(but1);
        buttons.Add(but2);
        buttons.Add(but3);
        buttons.Add(but4);
        control.refreshButtonsTable(buttons,buttons.Count, 1, 0, 0, 0);
        control.IrregularArray = false;
        sliderHero = c.GetChild("dicContent").asCom.GetChild("sliderHero").asProgress;
        mono = transform.gameObject.AddComponent<MonoComponent>();

    }
    public void pagonclick( int pag)
    {
        // A click while the hero list holds focus first returns focus to the faction column.
        if (UIControlG.NowShowControlUITV!=null&& UIControlG.NowShowControlUITV == listcontrol)
        {
            listback();
        }
        // A click on another faction moves the choice there; a second click on the current faction
        // instead hands focus to the hero list after 0.1 seconds.
        if (control.nowBtn == null || control.nowBtn.btnIndex != pag)
        {
            control.ChangeChooseBtn(pag);
        }
        else if (control.nowBtn.btnIndex == pag)
        {
            control.WaitForTimesChangeUiInPanel(0.1f,control.rightControl);
        }
    }
    void listback()
    {

        // The last focused card is deselected before focus goes back to the faction panel.
        if (listcontrol.nowBtn!=null)
        {
            listcontrol.nowBtn.Choose(false,true, true);
        }
        
        UIControlG.GetInstance().changeUIInPanel(control.gameObject);
    }
    void btnstat(int pag)
    {
        // Array index is pag minus one: pag 3 sets wu's button controller to 0 and the other three
        // to 1.
        GComponent[] outs = new GComponent[]{shuBtn.asCom,weiBtn.asCom, wuBtn.asCom, qunBtn.asCom };
        for (int i = 0; i < outs.Length; i++)
        {
           
            if (i + 1 == pag)
            {
                outs[i].GetController("button").selectedIndex = 0;
            }
            else
            {
                outs[i].GetController("button").selectedIndex = 1;
            }
        }
    }
    void SelectPag(int pag)
    {
        if (pag != PagIndex)
        {
            PagIndex = pag;
            btnstat(PagIndex);
            UpdataList();
        }
    }
    void UpdataList()
    {

        // RemoveChildren detaches the cards without disposing them, so the pooled objects in
        // itemlistObj can be added again below.
        itemlist.RemoveChildren();
       List<HeroInfo> herolist = new List<HeroInfo>(GameManager.localdata.GetHeroInfoByCountry((Country)PagIndex));
        // Higher quality first, then lower id: qualities 3, 3, 2 with ids 12, 5, 7 sort as (3, 5),
        // (3, 12), (2, 7).
        herolist.Sort((a, b) => {
            if (a.quality > b.quality)
            {
                return -1;
            }
            else if (a.quality < b.quality)
            {
                return 1;
            }
            else if (a.id > b.id)
            {
                return 1;
            }
            else if (a.id < b.id)
            {
                return -1;
            }
            return 0;
        });
        List<TVBtnG> buttons = new List<TVBtnG>();
        for (int i = 0; i < herolist.Count; i ++)
        {
            // Reuses pooled card i when it exists and otherwise creates and pools a new one;
            // either way a fresh DicHeroBtn wraps the card with a 1-based Index.
            if (itemlistObj.Count>i)
            {
                GObject item = itemlist.AddChild(itemlistObj[i]);
                DicHeroBtn dicHero = new DicHeroBtn();
                dicHero.Index = i + 1;
                dicHero.Init(item.asCom);
                dicHero.Refresh(herolist[i]);
                buttons.Add(dicHero.tvbtnG);
            }
            else
            {
                GObject onecard = UIPackage.CreateObject("dic", "heroCard");
                itemlistObj.Add(onecard);
                GObject item = itemlist.AddChild(onecard);
                DicHeroBtn dicHero = new DicHeroBtn();
                dicHero.Index = i + 1;
                dicHero.Init(item.asCom);
                dicHero.Refresh(herolist[i]);
                buttons.Add(dicHero.tvbtnG);
            }   
        }
        listcontrol.refreshButtonsTable(buttons, buttons.Count, 5, 0, 0, 0);
    }
    public void Refresh()
    {
        CheckInit();
        // Percentage of dictionary entries the player has: 30 of 120 gives 25.
        sliderHero.value = (float)GameManager.GetInstance().GetDicHave() / (float)GameManager.GetInstance().GetDicAll() * 100;
        // The bar's title text is copied into titleShow, wrapped in a color tag that names two
        // colors.
        sliderHero.GetChild("titleShow").text = "[color=#FFFFFF,#FFD500]" + sliderHero.GetChild("title").text + "[/color]";
        // The list starts empty on each open until a faction is chosen.
        itemlist.RemoveChildren();
        Show(true);
    }
    public void chooseItem(int pos, bool anim)
    {
        // Index is 1-based, so pos 1 scrolls to child 0.
        itemlist.ScrollToView(pos - 1, anim,true);
    }

    void CheckInit()
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/dic");
            GComponent c = UIPackage.CreateObject("dic", "DicPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // On close the pooled cards are disposed and the dic package is removed along with the
            // panel.
            closeAct = delegate {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                UIPackage.RemovePackage("ui/dic");
                for (int i = 0; i < itemlistObj.Count; i++)
                {
                    itemlistObj[i].Dispose();
                }
                itemlistObj.Clear();
                Dispose();
            };
        }
    }
    public override void Show(bool b)
    {
        CheckInit();
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
    }
}
/// <summary>
/// Wraps one hero card; Refresh shows the hero's name, icon and quality and whether the save holds
/// that hero.
/// </summary>
public class DicHeroBtn:GPanelBase
{
    public int Index;
    public HeroInfo heroinfo;
    HeroSave herosave;
    public TVBtnG tvbtnG;
    float lasty;
    public DicHeroBtn()
    {
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtnG=UIManager.GetInstance().AddTvBtnG(gcom);
        // Existing click handlers are cleared because pooled cards are wrapped again on every
        // rebuild; without this, one click would run a handler for each earlier wrapper.
        gcom.onClick.Clear();
        gcom.onClick.Add(OnClick);
        tvbtnG.tvonchoose = OnChoose;
    }
    public void Refresh(HeroInfo _heroinfo)
    {
        heroinfo = _heroinfo;
        herosave = GameManager.savedata.GetHeroSave((heroinfo.id));
        // c3 is 0 when the save holds a record of this hero and 1 when it does not.
        if (herosave!=null)
        {
            SetControllerState("c3",0);
        }
        else
        {
            SetControllerState("c3", 1);
        }
        SetControllerState("quality", (int)heroinfo.quality);
        gcom.text = heroinfo.name;
        gcom.icon = "ui://Lib/" + heroinfo.icon;
    }
    public void OnChoose()
    {
        // Focusing a card scrolls the list, with animation, so the card comes into view.
        DicPanel.GetInstance().chooseItem(Index, true);
    }

    private void OnClick()
    {
       DicDetailPanel.GetInstance().Refresh(heroinfo);
    }
}
