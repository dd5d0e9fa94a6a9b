/*
 * Shows the breakthrough comparison for a special hero at step 1 or 2: names, attack, ability text
 * and models before and after, plus owned and required material. SpecialHeroUI calls Refresh with
 * the hero's level, step and a callback. Refresh shows the panel first, then stores the material
 * id and count that OnClick and RefreshMaterial use. A successful OnClick spends the material,
 * advances the save, closes the panel and only then runs the callback. Hiding disposes the
 * component, so each later Show rebuilds it through Init on the same singleton.
 */
using UnityEngine;
using FairyGUI;
using System.Collections.Generic;
using DragonBones;

public class SpecialHeroStepPanel : GPanelBase
{
    ControlUITVG control;

    int specialHeroID;
    int metiarialId;
    int count;
    /// <summary>
    /// Callback run after a successful breakthrough; SpecialHeroUI passes one that starts the
    /// breakthrough effect.
    /// </summary>
    System.Action buyAction;
    private RewardItem materialIcon;

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        // The material icon and the confirm button form the navigable button table, with the close
        // button registered as back.
        List<TVBtnG> btnsList = new List<TVBtnG>();

        materialIcon = new RewardItem();
        materialIcon.Init(c.GetChild("materialIcon").asCom);
        btnsList.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("materialIcon").asCom));

        GObject button = c.GetChild("button").asCom;
        btnsList.Add(UIManager.GetInstance().AddTvBtnG(button));
        button.onClick.Add(OnClick);

        control.refreshButtonsTable(btnsList, btnsList.Count, btnsList.Count, 1, 1, 0);
    }

    void OnClick()
    {
        // UseMaterial reports whether the owned count covered the cost; the save and display are
        // updated only when it did.
        if (GameManager.savedata.UseMaterial(metiarialId, count))
        {
            GameManager.savedata.dailytaskprogress.specialherouplvtimes++;
            GameManager.savedata.SaveDailyTaskProgress();

            GameManager.savedata.UpToStepSpecialHeroSave(specialHeroID);
            UIManager.GetInstance().RefreshAccount();
            SpecialHeroPanel.GetInstance().Refresh(specialHeroID);
            MainMenu.GetInstance().RefreshRedPoint();
            // Close comes before the callback, so the effect starts with this panel gone and the
            // save already at the new step.
            Close();
            buyAction();
        }
        else
        {
            // Without a built team panel, the material's quick-get panel opens with the back type
            // set to the special hero screen; inside the team screen only a notice is shown.
            if (TeamPanel.GetInstance().transform == null)
            {
                GameManager.GetInstance().backtype = BackMainType.SpecialHero;
                QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(metiarialId));
                UIManager.GetInstance().Notice("[color=#FF0000]材料不足！[/color]");
            }
            else
            {
                NoticePanel.GetInstance().Refresh("材料不足！", false);
            }
        }
    }

    /// <summary>
    /// Reopens the quick-get panel for the stored material, marking the special hero screen as the
    /// place to return to.
    /// </summary>
    public void OpenByBackType()
    {
        GameManager.GetInstance().backtype = BackMainType.SpecialHero;
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(metiarialId));
        QuickGetPanel.GetInstance().OpenByBackType();
    }

    public void RefreshMaterial()
    {
        int materialSaveNum = 0;
        if (GameManager.savedata.GetMaterialSave(metiarialId) != null)
        {
            materialSaveNum = GameManager.savedata.GetMaterialSave(metiarialId).count;
        }
        string color="[color=#FF0000]";
        // Owned count is green when it covers the requirement, otherwise red; a missing save entry
        // counts as zero.
        if (materialSaveNum >= count)
        {
            color="[color=#06B813]";
        }
        gcom.GetChild("metiarialText").text = color + materialSaveNum + "[/color]/" + count;
    }

    /// <summary>
    /// Step is expected to be 1 or 2, since name[Step] must exist for the after-name. SpecialHeroUI
    /// only calls this when a breakthrough is due below level 30, which gives step 1 at level 10
    /// and step 1 or 2 at level 20.
    /// </summary>
    public void Refresh(int id, int lv, int Step, System.Action action)
    {
        buyAction = action;
        // Show runs first because it rebuilds the component when the previous close disposed it.
        Show(true);
        specialHeroID = id;

        string upAbilityAfter = string.Empty; 
        string upAbilityBefore = string.Empty;  

        int heroGraphId=1001;
        
        metiarialId = GameManager.localdata.specialherolist[0].GetMaterialID(Step);
        count = GameManager.localdata.specialherolist[0].GetMaterialNum(Step);
        // Step 1 compares graph 1001 with 1002; any other step compares 1002 with 1003, the second
        // built from heroGraphId+1 below.
        if (Step == 1)
        {
            upAbilityBefore = "发射箭矢攻击,攻击范围较小";
            upAbilityAfter = "发射巨石攻击,攻击范围较大";
        }
        else
        {
            heroGraphId = 1002;
            upAbilityBefore = "发射巨石攻击,攻击范围较大";
            upAbilityAfter = "发射火炮攻击,攻击范围大";
        }

        MaterialInfo materialinfo = GameManager.localdata.GetMaterialById(metiarialId);

        materialIcon.Refresh(new Reward(RewardType.Material, materialinfo.id, 1), 2);
        RefreshMaterial();

        gcom.GetChild("nameBefore").text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.specialherolist[0].name[Step-1] + "[/color]";
        gcom.GetChild("nameAfter").text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.specialherolist[0].name[Step] + "[/color]";
        // Both attacks use the same level and step; only the last flag differs between before and
        // after.
        gcom.GetChild("attackTextBefore").text = string.Empty + GameManager.GetInstance().GetSpecialHeroAtt(lv,Step,false);
        gcom.GetChild("attackTextAfter").text = string.Empty + GameManager.GetInstance().GetSpecialHeroAtt(lv, Step,true);
        
        gcom.GetChild("attackNumBefore").text = upAbilityBefore;  
        gcom.GetChild("attackNumAfter").text = upAbilityAfter;

        GameObject obj = Instantiate(Resources.Load<GameObject>("sgry/hero0"+heroGraphId));
        SkeletonAnimation skeletonAnimation = obj.transform.GetComponentInChildren<SkeletonAnimation>();
        skeletonAnimation.transform.localScale = new Vector3(120, 120, 120);
        GoWrapper wrapper = new GoWrapper(skeletonAnimation.gameObject);
        if (gcom.GetChild("graph1").displayObject != null)
        {
            gcom.GetChild("graph1").displayObject.Dispose();
        }
        gcom.GetChild("graph1").asGraph.SetNativeObject(wrapper);  
        Destroy(obj);   //必须删除！否则会有影子

        GameObject instance = Instantiate(Resources.Load<GameObject>("sgry/hero0" + (heroGraphId+1)));
        skeletonAnimation = instance.transform.GetComponentInChildren<SkeletonAnimation>();
        skeletonAnimation.transform.localScale = new Vector3(120, 120, 120);
        wrapper = new GoWrapper(skeletonAnimation.gameObject);
        if (gcom.GetChild("graph2").displayObject != null)
        {
            gcom.GetChild("graph2").displayObject.Dispose();
        }
        gcom.GetChild("graph2").asGraph.SetNativeObject(wrapper);
        Destroy(instance);   //必须删除！否则会有影子
    }

    public override void Show(bool b)
    {
        // The component is created lazily and again after every close, since hiding disposes it.
        if (gcom == null || transform == null)
        {
            GComponent gcom = UIPackage.CreateObject("specialhero", "SpecialHeroStepPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            this.Dispose();
        }
    }

    static SpecialHeroStepPanel _instance;
    public static SpecialHeroStepPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SpecialHeroStepPanel();
        }
        return _instance;
    }
}
