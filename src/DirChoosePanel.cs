/*
 * Shows a four-way choice dialog that displays one hero, special hero or equipment icon, then runs
 * the callback the caller supplied for the direction picked. Refresh stores the four callbacks and
 * calls Show(true). On first use, Show builds the view from the ui/dirchoose package and runs
 * Init, which wires arrow clicks and ControlUITVG key actions to the same handlers. A handler acts
 * only when its callback is set, and it hides the panel first. Hiding unregisters the panel,
 * unloads the package and disposes the view, so the next Refresh builds it anew.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FairyGUI;

public class DirChoosePanel : GPanelBase
{
    public GComponent up;
    public GComponent down;
    public GComponent left;
    public GComponent right;
    /// <summary>
    /// Callbacks are set by Refresh. A null one makes its arrow click and matching key do nothing.
    /// </summary>
    private System.Action upAct;
    private System.Action downAct;
    private System.Action leftAct;
    private System.Action rightAct;
    
    /// <summary>
    /// Display helpers bound to the icon and equipIcon children in Init. Refresh fills whichever
    /// one the choice type needs.
    /// </summary>
    private HeroIcon herobtn = new HeroIcon();
    private RewardItem equip = new RewardItem();
    
    private static DirChoosePanel _instance;

    public DirChoosePanel()
    {
    }
    /// <summary>
    /// Creates the instance lazily. The instance outlives its view, which Show(false) disposes and
    /// Show(true) rebuilds.
    /// </summary>
    public static DirChoosePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DirChoosePanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        // The up, down, left and right key actions of this component call the same handlers as
        // clicking the arrows, and the close child becomes its back button.
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        herobtn.Init(c.GetChild("icon").asCom);
        equip.Init(c.GetChild("equipIcon").asCom);
        control.upAction = UpBtn;
        control.downAction = DownBtn;
        control.leftAction = LeftBtn;
        control.rightAction = RightBtn;
        up = c.GetChild("Up").asCom;
        // Each arrow child gets its own index on its c1 controller: 0 for Up, 1 for Down, 2 for
        // Left, 3 for Right.
        up.GetController("c1").SetSelectedIndex(0);
        up.onClick.Add(UpBtn);
        down = c.GetChild("Down").asCom;
        c.GetChild("Down").asCom.GetController("c1").SetSelectedIndex(1);
        down.onClick.Add(DownBtn);
        left = c.GetChild("Left").asCom;
        c.GetChild("Left").asCom.GetController("c1").SetSelectedIndex(2);
        left.onClick.Add(LeftBtn);
        right = c.GetChild("Right").asCom;
        c.GetChild("Right").asCom.GetController("c1").SetSelectedIndex(3);
        right.onClick.Add(RightBtn);
        
        List<TVBtnG> buts = new List<TVBtnG>();
        control.refreshButtonsTable(buts, buts.Count, 0, 0, 0, 0);
    }

    void UpBtn()
    {
        if(upAct != null)
        {
            // Hiding before invoking disposes this panel, so the callback runs with the panel
            // already closed and unregistered from UIControlG.
            this.Show(false);
            upAct();
        }
    }
    void DownBtn()
    {
        if (downAct != null)
        {
            this.Show(false);
            downAct();
        }
    }
    void LeftBtn()
    {
        if (leftAct != null)
        {
            this.Show(false);
            leftAct();
        }
    }
    public void RightBtn()
    {
        if (rightAct != null)
        {
            this.Show(false);
            rightAct();
        }
    }
    /// <summary>
    /// Opens the panel. It stores the callbacks and shows (building the view if needed) before
    /// touching controllers, so they act on a built view. id is a hero save id, a special hero save
    /// id or an equipment id, depending on type.
    /// </summary>
    public void Refresh(System.Action up,System.Action down,System.Action left,System.Action right,int id,DirChooseType type)
    {
        upAct = up;
        downAct = down;
        leftAct = left;
        rightAct = right;
        Show(true);
        //如果有。。 控制显示控制器
        if(left != null || right != null)
        {
            // c1 switches to state 1 when either horizontal callback is supplied. Otherwise it
            // keeps the state it had.
            SetControllerState("c1", 1);
        }
        // c3 picks the icon layout: 0 for hero, 2 for special hero, 1 for equipment (any other
        // type).
        if (type == DirChooseType.HERO)
        {
            SetControllerState("c3", 0);
            herobtn.Refresh(GameManager.savedata.GetHeroSave(id));
        }else if(type == DirChooseType.SPECIALHERO)
        {
            SetControllerState("c3", 2);
           SpecialHeroSave save =  GameManager.savedata.GetSpecialHeroSave(id);
            // A special hero save holds a step rather than a hero id. GetSpecialHeroID maps that
            // step to the hero shown, which is wrapped in a new HeroSave with the saved level.
            int realID = GameManager.GetInstance().GetSpecialHeroID(save.step);
            herobtn.Refresh(new HeroSave(realID,save.lv,0));
        }
        else
        {
            SetControllerState("c3", 1);
            // Equipment is shown as a single-count Equip reward.
            Reward reward = new Reward(RewardType.Equip, id, 1);
            equip.Refresh(reward, 0);
        }

    }

    public override void Show(bool b)
    {
        // A null gcom or transform means there is no live view, either on first use or after
        // Dispose. In that case the package is loaded and the panel is created and initialised
        // here.
        if(gcom == null || transform == null )
        {
            UIPackage.AddPackage("ui/dirchoose");
            GComponent panel = UIPackage.CreateObject("dirchoose", "DirChoosePanel").asCom;
            GRoot.inst.AddChild(panel);
            Init(panel);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // openAct runs the guide check only while the treasure guide is unfinished.
            openAct = () => {
                if (!GuideTreasure.GetInstance().guideOver)
                {
                    GameManager.GetInstance().CheckGuide();
                }
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // Hiding tears everything down: it unregisters from UIControlG, unloads the package
            // and disposes the view.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/dirchoose");
            Dispose();
        }
    }
    private static System.Action wj;
    
    /// <summary>
    /// Unloads and disposes without calling UIControlG.closeUI, unlike Show(false).
    /// </summary>
    public void DisposeByOtherPanel()
    {
        UIPackage.RemovePackage("ui/dirchoose");
        Dispose();
    }
}
