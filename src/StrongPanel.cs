/*
 * Offers a paid quick level-up for a team hero, comparing the level, attributes and model before
 * and after. Open receives a HeroStageUpInfo holding the current and previous saves plus the
 * price, stores them and fills the panel. Buy asks for confirmation and BuyAction checks the
 * currency. QuickLevelUp then writes the level, closes the panel and hands the same stage info to
 * the hero-up panel and the team hero detail.
 */
using FairyGUI;
using System.Collections.Generic;
using DragonBones;
using UnityEngine;
using DG.Tweening;

public class StrongPanel : GPanelBase
{
    public int upLevel = 20;
    GObject oldNum;
    GObject newNum;

    GObject lifeText;
    GObject attText;
    GObject defText;
    GObject moveText;

    GObject lifeTextNow;
    GObject attTextNow;
    GObject defTextNow;
    GObject moveTextNow;

    GObject priceText;
    GObject des;
    GObject iconSprite;

    GComponent scaler;

    HeroInfo heroinfo;

    int price;
    public static StrongPanel Instance;
    public static StrongPanel GetInstance()
    {
        if (Instance == null)
        { Instance = new StrongPanel(); }
        return Instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        List<TVBtnG> btnsList = new List<TVBtnG>();
        gcom.GetChild("buyBtn").onClick.Add(Buy);
        gcom.GetChild("closeBtn").onClick.Add(Close);
        btnsList.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("buyBtn")));
        btnsList.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("closeBtn")));

        control.refreshButtonsTable(btnsList, 2, 2, 0, 0, 0);

        scaler = c.GetChild("scaler").asCom;
        oldNum = scaler.GetChild("oldNum");
        newNum = scaler.GetChild("newNum");
        lifeText = scaler.GetChild("Life");
        attText = scaler.GetChild("Att");
        defText = scaler.GetChild("Def");
        moveText = scaler.GetChild("Move");
        iconSprite = scaler.GetChild("Icon");

        lifeTextNow = scaler.GetChild("LifeNow");
        attTextNow = scaler.GetChild("AttNow");
        defTextNow = scaler.GetChild("DefNow");
        moveTextNow = scaler.GetChild("MoveNow");
        priceText = scaler.GetChild("price");
        des = scaler.GetChild("des");
    }

    HeroStageUpInfo stageUpInfo;
    /// <summary>
    /// price and stageUpInfo are kept for Buy and QuickLevelUp; Show runs before the fields are
    /// filled so the component exists.
    /// </summary>
    public void Open(HeroStageUpInfo stageUpInfo, int price)
    {
        this.price = price;
        this.stageUpInfo = stageUpInfo;
        HeroSave save = stageUpInfo.save;
        HeroSave savePre = stageUpInfo.oldSave;
        this.heroinfo = save.GetInfo();
        Show(true);

        des.text = (heroinfo.name) + "等级较低，是否快速升级至" + save.lv + "级";
        priceText.text = string.Empty + price;
        oldNum.text = savePre.lv + "级";
        newNum.text = save.lv + "级";

        scaler.GetChild("heroName").text = heroinfo.name;
        scaler.GetController("quality").selectedIndex = (int)heroinfo.quality;

        // The after column uses the target level and current star, with the previous level as last
        // argument; the before column below passes 0 there instead. The star display shows the
        // previous save's star.
        Attribute aft = GameManager.GetInstance().GetHeroAttribute(save.id, save.lv, save.star, true, null, savePre.lv);
        scaler.GetChild("star").asCom.GetController("c1").selectedIndex = savePre.star;

        lifeTextNow.text = aft.maxhp.ToString();
        attTextNow.text = aft.att.ToString();
        defTextNow.text = aft.def.ToString();
        moveTextNow.text = aft.def2.ToString();

        // All four value fields take the widest of their widths, the last one after sorting, so
        // the column lines up.
        List<float> textWitdhs = new List<float>();
        textWitdhs.Add(lifeTextNow.asTextField.width);
        textWitdhs.Add(attTextNow.asTextField.width);
        textWitdhs.Add(defTextNow.asTextField.width);
        textWitdhs.Add(moveTextNow.asTextField.width);
        textWitdhs.Sort();
        lifeTextNow.asTextField.width = textWitdhs[3];
        attTextNow.asTextField.width = textWitdhs[3];
        defTextNow.asTextField.width = textWitdhs[3];
        moveTextNow.asTextField.width = textWitdhs[3];

        GameObject obj = null;
        {
            // The hero prefab is instantiated only for its skeleton: the Hero component is
            // removed, the skeleton child is scaled to 100 and wrapped, and the root is destroyed.
            obj = Instantiate(Resources.Load("sgry/hero0" + heroinfo.id)) as GameObject;
            Destroy(obj.GetComponent<Hero>());
            SkeletonAnimation skeletonAnimation = obj.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
            skeletonAnimation.transform.localScale = new Vector3(100, 100, 100);
            GoWrapper goWrapper = new GoWrapper(skeletonAnimation.gameObject);
            iconSprite.asGraph.SetNativeObject(goWrapper);

            Destroy(obj);
        }

        Attribute bef = GameManager.GetInstance().GetHeroAttribute(savePre.id, savePre.lv, savePre.star, true, null, 0);
        lifeText.text = bef.maxhp.ToString();
        attText.text = bef.att.ToString();
        defText.text = bef.def.ToString();
        moveText.text = bef.def2.ToString();
    }

    void Buy()
    {
        NoticePanel.GetInstance().Refresh("是否使用" + price + "元宝将" + heroinfo.name + "快速升级？", true, BuyAction);
    }
    /// <summary>
    /// Runs from the confirmation dialog; currency type 2 must cover the stored price before the
    /// level-up happens.
    /// </summary>
    void BuyAction()
    {
        if (GameManager.GetInstance().IsMoneyEnough(2, price, true))
        {
            QuickLevelUp();
        }
    }

    /// <summary>
    /// The saved level is raised to the target level, then the panel closes and disposes before the
    /// hero-up panel and team detail refresh with the same stage info.
    /// </summary>
    void QuickLevelUp()
    {
        GameManager.savedata.UpToLvHeroSave(stageUpInfo.save.id, stageUpInfo.save.lv);
        Show(false);
        HeroUpPanel.GetInstance().Refresh(stageUpInfo, null, true);
        TeamPanel.GetInstance().heropaneldetail.Refresh(stageUpInfo.save.id, true);
    }

    public override void Show(bool b)
    {
        // Built lazily and disposed on every close, so each Open works on a fresh component.
        if (gcom == null || transform == null)
        {
            GComponent gcom = UIPackage.CreateObject("team", "StrongPanel").asCom;
            Init(gcom);
            GRoot.inst.AddChild(gcom);
            gcom.fairyBatching = true;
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
}
