/*
 * Draws one team slot and forwards its input to the TeamPanel singleton. Init hooks the TV focus
 * callback to OnChoose and clicks to OnClick, and it collects the graphs in the soldier group.
 * Refresh reads the save data for posid and sets the lock, redpoint, c1 and c2 controllers. For a
 * filled slot it also replaces the icon and soldier graphs with Spine skeletons loaded from
 * Resources. TeamPanel must set posid before Init, and it matches on posid later.
 */
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;
using UnityEngine;

public class TeamBtn : GPanelBase
{
    public int posid;
    public int heroid;

    private List<GGraph> soldiergrahlist = new List<GGraph>();

    public TeamBtn()
	{
	}

    public override void Init(GComponent c)
    {
        base.Init(c);
        TVBtnG tvbtn = c.displayObject.gameObject.GetComponent<TVBtnG>();
        if (tvbtn != null)
        {
            // Only a button that carries a TVBtnG gets focus handling, and assigning the callback
            // replaces any earlier one.
            tvbtn.tvonchoose = OnChoose;
        }
        this.gcom.onClick.Add(OnClick);
        GGroup group = this.gcom.GetChild("soldier").asGroup;
        GObject[] children = this.gcom.GetChildren();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].group == group)
            {
                this.soldiergrahlist.Add(children[i].asGraph);
            }
        }
    }

    public void Refresh(bool redPoint = false)
    {
        // Slots above 6 are special heroes stored at index posid - 6, and they never show
        // soldiers.
        if (posid > 6)
        {
            this.gcom.GetChild("soldier").visible = false;
            if (GameManager.savedata.account.guide[1] == 0)
            {
                SetControllerState("lock", 1);
            }
            else
            {
                SetControllerState("lock", 0);
                SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(this.posid - 6);
                // An owned hero that is off the field shows a red point. With no save at all, the
                // slot takes lock state 2 instead.
                if (save == null || !save.on)
                {
                    this.heroid = 0;
                    if (save != null)
                    {
                        SetControllerState("redpoint", 1);
                    }
                    else
                    {
                        SetControllerState("redpoint", 0);
                        SetControllerState("lock", 2);
                    }
                    
                }
                else
                {
                    // A fielded special hero is drawn using the hero id that its step maps to.
                    this.heroid = GameManager.GetInstance().GetSpecialHeroID(save.step);
                }
            }
        }
        else
        {
            this.heroid = GameManager.savedata.account.teamlist[posid - 1];
            // In hero slots, the red point needs the caller's flag, an empty slot and guide[0]
            // above 4.
            if (redPoint && this.heroid == 0 && GameManager.savedata.account.guide[0] > 4)
            {
                //新手引导中 红点提示玩家
                SetControllerState("redpoint", 1);
            }
            else
            {
                SetControllerState("redpoint", 0);
            }
        }
        if (this.heroid == 0)
        {
            SetControllerState("c1", 0);
            SetControllerState("c2", 0);
        }
        else
        {
            SetControllerState("redpoint", 0);
            SetControllerState("c1", 1);
            HeroInfo info = GameManager.localdata.GetHeroInfo(this.heroid);
            this.gcom.GetChild("heroName").asTextField.text = info.name;
            SetControllerState("c2", (int)info.quality);
            GObject icon = this.gcom.GetChild("icon");
            // The prefab path is "sgry/hero0" followed by the id, so id 12 loads sgry/hero012. Its
            // skeleton child is scaled to 100 for special heroes and 80 for heroes.
            GameObject go = Instantiate(Resources.Load("sgry/hero0" + this.heroid)) as GameObject;
            SkeletonAnimation sa = go.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
            if (posid > 6)
            {
                sa.transform.localScale = new UnityEngine.Vector3(100, 100, 100);
            }
            else
            {
                sa.transform.localScale = new UnityEngine.Vector3(80, 80, 80);
            }
            
            GoWrapper goWrapper = new GoWrapper(sa.gameObject);
            // The old display object is disposed before the new wrapper is set, so each refresh
            // replaces the skeleton rather than stacking another one.
            if (icon.displayObject != null)
            {
                icon.displayObject.Dispose();
            }
            icon.asGraph.SetNativeObject(goWrapper);

            Destroy(go);
            if (posid <= 6)//如果是武将
            {
                // The first soldiercount graphs get a soldier skeleton and the rest are hidden.
                // For example, soldiercount 2 with four graphs shows graphs 0 and 1.
                for (int i = 0; i < this.soldiergrahlist.Count; i++)
                {
                    if (i < info.soldiercount)
                    {
                        this.soldiergrahlist[i].visible = true;
                        go = Instantiate(Resources.Load("sgry/soldier0" + info.soldierid)) as GameObject;
                        sa = go.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
                        sa.transform.localScale = new UnityEngine.Vector3(100, 100, 100);
                        goWrapper = new GoWrapper(sa.gameObject);
                        if (this.soldiergrahlist[i].displayObject != null)
                        {
                            this.soldiergrahlist[i].displayObject.Dispose();
                        }
                        this.soldiergrahlist[i].SetNativeObject(goWrapper);
                        Destroy(go);
                    }
                    else
                    {
                        this.soldiergrahlist[i].visible = false;
                    }
                }
            }
        }
    }

    private void OnChoose()
    {
        // Focusing a special slot slides the detail panel out. A hero slot shows its hero, and an
        // empty hero slot, with heroid 0, also slides the panel out.
        if (posid > 6)
        {
            TeamPanel.GetInstance().RefreshAttribute(0);
        }
        else
        {
            TeamPanel.GetInstance().RefreshAttribute(this.heroid);
        }
    }

    public void OnClick()
    {
        TeamPanel.GetInstance().OnClick(posid);
    }
}
