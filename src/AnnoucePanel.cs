/*
 * Singleton notice board for TV-remote navigation. Refresh adds one TitleBtn per Annouce to the
 * title list, and focusing a title replaces the content list with a single item holding that
 * notice. Up and down on the content scroll it. When reading is required, closing is refused until
 * the content has been scrolled to the bottom; a further down press then moves focus to the OK
 * button. Closing runs the caller's callback, and hiding disposes the panel and clears Instance,
 * so the next GetInstance starts from nothing.
 */
using DG.Tweening;
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnnoucePanel : GPanelBase
{
    public static AnnoucePanel Instance;
    /// <summary>
    /// Creates the object lazily; the FairyGUI component is built later, by Show.
    /// </summary>
    public static AnnoucePanel GetInstance()
    {
        if (Instance == null)
        {
            Instance = new AnnoucePanel();
        }

        return Instance;
    }
    Dictionary<string, Annouce> annouceDic = new Dictionary<string, Annouce>();
    TitleBtn currentBtn;
    Action _overAct;
    GList titlelist;
    GList glist;
    GObject uArrow;
    GObject dArrow;
    MonoComponent mono;
    TVBtnG listbtn;
    TVBtnG okbtn;
    ControlUITVG titlecontrol;
    ControlUITVG control;
    bool needtofinish;
    /// <summary>
    /// Adds a MonoComponent to run coroutines, plus two remote controllers: one on the panel for
    /// the titles and one on the content list. Both share the close button as their back button.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        titlecontrol = transform.gameObject.AddComponent<ControlUITVG>();
        control = c.GetChild("list").displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject cb = gcom.GetChild("CloseBtn");
        titlecontrol.backBtn = control.backBtn = UIManager.GetInstance().AddTvBtnG(cb);
        cb.onClick.Add(() =>
        {
            // While reading is still required, a notice is shown and the panel stays open.
            if(needtofinish)
            {
                NoticePanel.GetInstance().Refresh("请先继续往下完成阅读", false, null, false, false, null);
            }
            else
            {
                Close();
                if (_overAct != null)
                {
                    _overAct();
                }
            }           
        });
        // The content list itself is registered as a focusable button, so the remote can select it
        // and scroll it.
        listbtn = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("list"));
        gcom.GetChild("list").onClick.Add(ScrollDown);

        okbtn = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("ok"));
        gcom.GetChild("ok").onClick.Add(()=>
        {
            Close();
            if(_overAct != null)
            {
                _overAct();
            }
        });

        List<TVBtnG> controllist = new List<TVBtnG>();
        controllist.Add(listbtn);
        control.refreshButtonsTable(controllist, 1, 1, 1, 0, 0);
        control.upAction = ScrollUp;
        control.downAction = ScrollDown;
        // Pressing left from the content returns focus to the title controller.
        control.leftControl = titlecontrol;

        glist = gcom.GetChild("list").asCom.GetChild("list").asList;
        titlelist = gcom.GetChild("titleList").asList;

        uArrow = gcom.GetChild("uArrow");
        dArrow = gcom.GetChild("dArrow");




    }

    public override void Dispose()
    {
        base.Dispose();
        annouceDic.Clear();
        currentBtn = null;
        Instance = null;
    }
    void ScrollUp()
    {
        // Scrolling works only while the list button has focus; once AddOkBtn has swapped in the
        // OK button, the scroll keys do nothing.
        if (control.nowBtn != listbtn)
        {
            return;
        }
        // The step is the overflow height divided by 350, with a minimum of 2. For example, an
        // overflow of 1400 gives 4, and an overflow of 300 gives 0.86, which is raised to 2.
        float scall = glist.scrollPane._overlapSize.y / 350;
        if (scall < 2)
        {
            scall = 2;
        }
        glist.scrollPane.ScrollUp(scall, true);
        RefreshScrollState();


    }
    void ScrollDown()
    {
        if (control.nowBtn != listbtn)
        {
            return;
        }

        // The position is checked before scrolling, so OK is offered only on the press after the
        // bottom has already been reached; the equality is exact.
        if (glist.scrollPane.posY == glist.scrollPane._overlapSize.y)
        {
            AddOkBtn();
        }

        float scall = glist.scrollPane._overlapSize.y / 350;
        if (scall < 2)
        {
            scall = 2;
        }
        glist.scrollPane.ScrollDown(scall, true);
        RefreshScrollState();



    }
    /// <summary>
    /// Puts only the OK button in the content controller. Pressing up restores the list button and
    /// its scroll handlers.
    /// </summary>
    void AddOkBtn()
    {
        List<TVBtnG> controllist = new List<TVBtnG>();
        controllist.Add(okbtn);
        control.refreshButtonsTable(controllist, 1, 1, 1, 0, 0);
        control.upAction = () =>
        {
            controllist = new List<TVBtnG>();
            controllist.Add(listbtn);
            control.refreshButtonsTable(controllist, 1, 1, 1, 0, 0);
            control.upAction = ScrollUp;
            control.downAction = ScrollDown;
        };
    }
    /// <summary>
    /// Resets the previous title's controllers and scrolls the content back to the top when the
    /// title changes. It then highlights the new title, scrolls it into view, and rebuilds the
    /// content as one item.
    /// </summary>
    public void OnChoose(TitleBtn item)
    {
        if (currentBtn != null && currentBtn != item)
        {
            currentBtn.SetControllerState("color", 1);
            currentBtn.SetControllerState("select", 0);
            glist.ScrollToView(0, false);
        }
        currentBtn = item;
        item.SetControllerState("color", 0);
        item.SetControllerState("select", 1);
        titlelist.ScrollToView(titlelist.GetChildIndex(item.gcom), true, false);

        GObject[] currentChilds = glist.GetChildren();
        foreach (GObject child in currentChilds)
        {
            // Old items are disposed one by one, then detached all at once.
            child.Dispose();
        }
        glist.RemoveChildren();
        GComponent gitem = glist.AddChild(UIPackage.CreateObjectFromURL(glist.defaultItem)).asCom;
        gitem.text = item._annouce.title;
        gitem.GetChild("content").asTextField.text = item._annouce.content;

    }

    /// <summary>
    /// Sets the callback and the reading requirement before Show, because RefreshScrollState and
    /// the close handler read them.
    /// </summary>
    public void Refresh(List<Annouce> list, bool nf, Action overact = null)
    {
        _overAct = overact;
        needtofinish = nf;
        Show(true);
        List<TVBtnG> controllist = new List<TVBtnG>();
        for (int i = 0; i < list.Count; i++)
        {
            GComponent gitem = titlelist.AddChild(UIPackage.CreateObjectFromURL(titlelist.defaultItem)).asCom;
            TitleBtn ti = new TitleBtn();
            ti.Init(gitem);
            ti.Refresh(list[i]);
            TVBtnG tv = ti.AddTvBtnG();
            controllist.Add(tv);
        }
        titlecontrol.rightControl = control;

        titlecontrol.downAction = () =>
        {
            // On the last title, down hands focus to the content and offers OK at once unless
            // reading is still required; on other titles it moves the choice through ChangeChooseBtn.
            if (titlecontrol.nowY >= titlecontrol.YCount - 1)
            {
                UIControlG.GetInstance().changeUIInPanel(control.transform.gameObject);
                if (!needtofinish)
                {
                    AddOkBtn();
                }
            }
            else
            {
                titlecontrol.ChangeChooseBtn(titlecontrol.nowX + 1, titlecontrol.nowY + 2);
            }

        };
        titlecontrol.refreshButtonsTable(controllist, controllist.Count, 1, controllist.Count, 0, 0);
        // Waits for the end of the frame so the scroll pane reflects the first layout before the
        // arrows are set.
        mono.StartCoroutine(IenumRefresh());
        if (!nf)
        {
            uArrow.visible = false;
            dArrow.visible = false;
        }
        else
        {

        }

    }
    IEnumerator IenumRefresh()
    {
        yield return new WaitForEndOfFrame();
        RefreshScrollState();
    }
    /// <summary>
    /// The arrows show whether content lies above or below. Reaching exactly the bottom clears the
    /// reading requirement for good. When the content fits, the overflow is 0 and posY is 0, so the
    /// requirement clears on the first call.
    /// </summary>
    void RefreshScrollState()
    {
        uArrow.visible = glist.scrollPane.posY > 0;
        dArrow.visible = (glist.scrollPane.posY < glist.scrollPane._overlapSize.y);
        if (needtofinish)
        {
            if (glist.scrollPane.posY == glist.scrollPane._overlapSize.y)
            {
                needtofinish = false;
            }
            else
            {
            }
        }
        else
        {

        }
    }

    /// <summary>
    /// The first show builds the panel from the "start" package, full screen. Showing registers the
    /// panel with UIControlG; hiding returns to StartPanel and disposes the panel.
    /// </summary>
    public override void Show(bool b)
    {
        if (transform == null || gcom == null)
        {
            GComponent c = UIPackage.CreateObject("start", "AnnoucePanel").asCom;
            GRoot.inst.AddChild(c);
            c.fairyBatching = true;
            c.MakeFullScreen();
            Init(c);
        }

        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().changeUIImmediatly(StartPanel.GetInstance());
            Dispose();
        }
    }


}
public class Annouce
{
    public string title;
    public string content;
}
/// <summary>
/// A single title entry. It starts with color state 1, the same state OnChoose uses for a title
/// that is not selected.
/// </summary>
public class TitleBtn : GPanelBase
{
    public Annouce _annouce;
    public override void Init(GComponent c)
    {
        base.Init(c);
        SetControllerState("color", 1);
    }

    /// <summary>
    /// Focusing this button selects its notice through the panel singleton.
    /// </summary>
    public TVBtnG AddTvBtnG()
    {
        TVBtnG tv = UIManager.GetInstance().AddTvBtnG(gcom);
        tv.tvonchoose = OnChoose;
        return tv;
    }
    void OnChoose()
    {
        AnnoucePanel.GetInstance().OnChoose(this);
    }
    public void Refresh(Annouce annouce)
    {
        _annouce = annouce;
        gcom.text = annouce.title;
    }
}
