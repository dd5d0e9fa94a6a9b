/*
 * Per-button component for TV or gamepad navigation over a FairyGUI object. Callers such as
 * GPanelBase and UIControlG select or deselect it through Choose and activate it through
 * tvOnClick. On selection it sets its own "tvchoose" and "tvchoose2" controller pages, or, lacking
 * "tvchoose", asks UIControlG to move the shared highlight onto it. It then fires tvonchoose, a
 * simulated click or input focus; deselecting fires tvchoosefalse. In guide mode, only buttons of
 * UIControlG.NowShowGuideControlUITV can appear selected.
 */
using System;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TVBtnG : MonoBehaviour
{
    public enum btnType
    {
        NULL,
        INPUT,
    }

    public bool canchoose = true;

    public GObject gobj;

    public btnType btntype;

    public bool isStaticBtn;

    public bool noAniFlag;
    public bool canEndToEnd;//首尾相连

    public ControlUITVG myControlUITV;

    public bool touchToOnClick; //选中时模拟点击 用于按钮有自己音效的情况

    public float chooseScale = 1;
    public float mylocalScale = 1;
    public GameObject OnClickToOtherBtn;

    public int AppointLeftBtn = -1;
    public int AppointRightBtn = -1;
    public int AppointUpBtn = -1;
    public int AppointDownBtn = -1;

    public int IndexX;
    public int IndexY;
    public int btnIndex;
    public bool IsAnyKey = false;

    private bool isOnChoose;
    public bool isonChooseSendMessage;

    public Action tvonclick;
    public Action tvonchoose;
    public Action tvchoosefalse;

    private Vector3 myinitpos = Vector3.zero;
    public float chooseAddY;
    private bool getmyinitpos = false;

    private bool chooseNow = false;

    public bool hasOpenChoosePanel = false;

    private void Awake()
    {
       
    }

    private void Start()
    {
       
    }

    private void Update()
    {
       
    }

    public void tvOnClick()
    {
        if (tvonclick != null)
        {
            // When tvonclick is assigned it replaces the pointer click entirely.
            tvonclick.Invoke();
        }
        else
        {
            // Otherwise a pointer click is sent through the EventSystem, so the object's own
            // IPointerClickHandler runs.
            ExecuteEvents.Execute(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }
    }

    //设置立马选中
    public void ChooseNow(bool open = true, bool ani = true)
    {
        Choose(open, ani);
    }

    //设置选中还是取消选中
    //open为true的时候是选中 false的时候取消选中
    //ani是在move group中 暂时是换选中时需要有ani
    public void Choose(bool open, bool ani = true,bool showFx=true)
    {
        setChooseUIActive(open, ani, showFx);

        if (open)
        {
            onChoose();
        }
        else
        {
            if (tvchoosefalse != null)
            {
                tvchoosefalse();
            }
        }
        // isOnChoose is updated last because onChoose reads the previous value. As a result, the
        // simulated click fires only on the step from unselected to selected, not on a repeated
        // selection.
        isOnChoose = open;
    }

    private void onChoose()
    {
        if (touchToOnClick)//选中后模拟按钮效果
        {
            if (!isOnChoose)
            {
                if (gameObject.activeInHierarchy)
                {
                    // The flag is raised only for the duration of the simulated click, so click
                    // handlers can tell it apart from a real press.
                    isonChooseSendMessage = true;
                    ExecuteEvents.Execute<IPointerClickHandler>(gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                    isonChooseSendMessage = false;
                }
            }
        }
        else
        {
            // Skipped for objects that are inactive in the hierarchy, the same as the simulated
            // click.
            if (tvonchoose != null && gameObject.activeInHierarchy)
            {
                tvonchoose();
            }
        }


        if (btntype == btnType.INPUT)
        {
            // INPUT buttons expect gobj to be a component with a "title" text input child, which
            // receives focus on selection.
            GTextInput input = gobj.asCom.GetChild("title").asTextInput;
            input.focusable = true;
            input.RequestFocus();
        }
    }

    private void setChooseUIActive(bool Active, bool ani, bool showFx)
    {
        if (Active && UIControlG.IsOnGuideControl)
        {
            // In guide mode, selection is forced off visually unless the button's controller is
            // the guide's; the callbacks in Choose still run with the requested state.
            if (myControlUITV == null || myControlUITV != UIControlG.NowShowGuideControlUITV)
            {
                Active = false;
            }
        }

        Controller c = null;
        Controller chooseController2 = null;
        if (gobj.asCom != null)
        {
            c = gobj.asCom.GetController("tvchoose");
            chooseController2 = gobj.asCom.GetController("tvchoose2");
        }

        if (chooseController2 != null)
        {
            chooseController2.SetSelectedIndex(Active ? 1 : 0);
        }

        // A button with its own "tvchoose" controller shows its selection itself, so the shared
        // highlight is cleared. Otherwise the highlight moves onto it, unless showFx is false.
        // Deselecting never moves the shared highlight here.
        if (c != null)
        {
            c.SetSelectedIndex(Active ? 1 : 0);
            if (Active)
            {
                UIControlG.GetInstance().ChooseBtn(null, false);
            }
        }
        else if(Active&&showFx)
        {
            UIControlG.GetInstance().ChooseBtn(gobj, ani);
        }
    }

    public void SetBtnIndex(int x, int y, int index)
    {
        IndexX = x;
        IndexY = y;
        btnIndex = index;
    }

    public int[] GetBtnIndex()
    {
        // Returns a new array on each call that holds only the grid coordinates, not btnIndex.
        int[] result = {IndexX, IndexY};
        return result;
    }

    public void SetMyControlUITV(ControlUITVG uitv, float scrollsiewintX, float scrollviewintY)
    {
        // Only the controller is stored.
        myControlUITV = uitv;
    }
}
