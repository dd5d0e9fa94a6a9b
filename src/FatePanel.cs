/*
 * Shows one bond: its name, description and bonus, plus an icon strip of what it needs, either
 * every hero in its hero list or a single piece of equipment. The panel is a lazily built
 * singleton. Refresh calls Show(true) first, so the component exists before any child is looked
 * up. Each Refresh disposes the icons made by the last one, and Dispose does the same on close.
 * The active flag only changes how things look: inactive bonuses and equipment are greyed, and
 * heroes are greyed one by one depending on whether a save exists for them.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;

public class FatePanel : GPanelBase
{
    /// <summary>
    /// One shared instance, created on first GetInstance call and reused by every caller.
    /// </summary>
    private static FatePanel _instance;
    public FatePanel() { }

    public static FatePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FatePanel();
        }
        return _instance;
    }

    private GList iconList;
    /// <summary>
    /// Every icon that Refresh adds to iconList, kept so that Refresh and Dispose can destroy them
    /// explicitly.
    /// </summary>
    private List<GObject> objList=new List<GObject>();

    public override void Init(GComponent c)
    {
        base.Init(c);
        // Attaches the key or remote navigation controller and registers the close button as its
        // back target, so the back key closes the panel too.
        var ctu = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        ctu.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        iconList = gcom.GetChild("iconList").asList;
    }


    public override void Dispose()
    {
        // Releases the icons created by Refresh before the base teardown, so none outlive the
        // panel.
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].Dispose();
        }
        objList.Clear();
        base.Dispose();
    }

    public void Refresh(FateInfo info, bool isActive)
    {
        // Must come before any GetChild call, because Show builds and initialises the component
        // when it does not exist yet.
        Show(true);

        if (info != null)
        {
            gcom.GetChild("title").text = info.name;
            gcom.GetChild("desDetail").text = info.des;
            gcom.GetChild("add").text = info.GetAddText();
        }
        // Clears the previous bond's icons before adding new ones, so calling Refresh repeatedly
        // never stacks entries in the list.
        for (int i = 0; i < objList.Count; i++)
        {
            objList[i].Dispose();
        }
        objList.Clear();
        iconList.RemoveChildren();
        if (info != null)
        {
            gcom.visible = true;
            gcom.GetChild("title").text = info.name;
            // A non-zero equip id means the bond is tied to a piece of equipment, so the text
            // takes the equip prefix. Otherwise it takes the own prefix. Only the equipment
            // wording gets grey markup when the bond is inactive.
            if (info.equip != 0)
            {
                if (!isActive)
                {
                    gcom.GetChild("des").text = "装备 [color=#707070]" +info.GetDesByTest()+ "[/color]";
                }
                else
                {
                    gcom.GetChild("des").text = "装备 " + info.GetDesByTest();
                }
            }
            else
            {
                gcom.GetChild("des").text = "拥有 " + info.GetDesByTest();
            }
            if (isActive)
            {
                gcom.GetChild("add").text = info.GetAddText();
                gcom.GetChild("add").grayed = false;
            }
            else
            {
                gcom.GetChild("add").text ="[color=#06B813]"+ info.GetAddText()+"[/color]";
                gcom.GetChild("add").grayed = true;
            }
            if (info.equip == 0)
            {
                // Adds one hero icon per required hero. Each icon is grey unless the save data
                // holds a record for that hero.
                for (int i = 0; i < info.herolist.Count; i++)
                {
                    var obj = UIPackage.CreateObject("Lib", "heroicon");
                    objList.Add(iconList.AddChild(obj));
                    var heroInfo = GameManager.localdata.GetHeroInfo(info.herolist[i]);
                    obj.asCom.GetController("quality").selectedIndex = (int)heroInfo.quality;
                    obj.icon = "ui://Lib/" + heroInfo.icon;
                    // Hero icons force controller c1 to state 2.
                    obj.asCom.GetController("c1").selectedIndex = 2;
                    if (GameManager.savedata.GetHeroSave(info.herolist[i])!=null)
                    {
                        obj.grayed = false;
                    }
                    else
                    {
                        obj.grayed = true;
                    }
                }
            }
            else
            {
                var obj = UIPackage.CreateObject("Lib", "RewardPreview");
                objList.Add(iconList.AddChild(obj));
                var equipInfo = GameManager.localdata.GetEquipInfo(info.equip);
                obj.asCom.GetController("quality").selectedIndex = (int)equipInfo.quality;
                obj.icon = "ui://Lib/" + equipInfo.icon;
                // Unlike hero icons, the equipment icon's grey state follows the bond's active
                // flag rather than ownership.
                if (isActive)
                {
                    obj.grayed = false;
                }
                else
                {
                    obj.grayed = true;
                }
            }
        }
    }

    public override void Show(bool b)
    {
        // Builds the component from the hero package whenever gcom or transform is missing, so the
        // first Show, or one after disposal, creates a fresh full-screen panel.
        if (gcom == null || transform == null)
        {
            GComponent gc = UIPackage.CreateObject("hero", "FatePanel").asCom;
            GRoot.inst.AddChild(gc);
            Init(gc);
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
            // Hiding unregisters the panel from the UI stack and disposes it, together with its
            // icons.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
