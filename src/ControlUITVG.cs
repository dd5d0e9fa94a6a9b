/*
 * Per-panel remote-control focus over a table of TVBtnG buttons laid out row by row with xCount
 * columns. refreshButtonsTable fills the table and gives each button its cell and its 1-based
 * index, while Update, running only while UIControlG.NowShowControlUITV is this instance, turns
 * arrow keys into Move, confirm keys into a click on nowBtn and back keys into backAction or
 * backBtn. Move tries the panel's direction callback, then the button's appointed target, then
 * steps along the row or column, wrapping when the button allows it, and finally hands focus to
 * leftControl or rightControl. Focus highlights are drawn only while this control is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//遥控器控制组件 每个面板一个
//按钮排成表格(xCount列 YCount行) 方向键移动焦点 确认键点击 返回键返回
//只有UIControlG当前的控制(NowShowControlUITV)响应按键
public class ControlUITVG : MonoBehaviour
{
    //只响应按键抬起的渠道
    public static bool iscyber = false;

    public List<TVBtnG> buttons = new List<TVBtnG>();
    public TVBtnG nowBtn;
    public TVBtnG backBtn;

    //当前焦点在表格中的位置 从0开始
    public int nowX;
    public int nowY;
    public int YCount;
    /// <summary>
    /// Never below 1, so the index maths cannot divide by zero.
    /// </summary>
    private int xCount = 1;
    private int startX;
    private int startY;

    //返回时保留原来的焦点
    public bool isGetOldBut = true;
    public bool StopReceivingTouch = false;
    //不受UIControlG.CanResponseKeyControlUITV限制
    public bool IngoreResponseSwitch = false;
    //下一行对应位置没有按钮时 选下一行最后一个
    public bool IrregularArray = true;
    //只按按钮的Appoint方向移动
    private bool onlyAppointMove = false;

    //设置了就代替默认的移动/返回
    public Action upAction;
    public Action downAction;
    public Action leftAction;
    public Action rightAction;
    public Action backAction;
    //从上层界面回到本界面时
    public Action onPanelBack;
    //本界面上再打开其他界面时
    public Action onAddOtherUI;

    //左右移出表格时切换到的控制
    public ControlUITVG leftControl;
    public ControlUITVG rightControl;
    //面板内的子控制 指向面板的主控制
    public ControlUITVG fromUI;
    public ControlUITVG WhereToMeControlUITVG;
    public GPanelBase Gpanel;

    private ControlUITVG lastSelectUITV;
    //切换界面后一段时间内不响应按键
    private float onOpenClickTime;

    //list前count个按钮 xcount列 ycount行(0为按数量算) 初始焦点在(startx, starty)
    public void refreshButtonsTable(List<TVBtnG> list, int count, int xcount, int ycount = 0, int startx = 0, int starty = 0)
    {
        TVBtnG oldBtn = nowBtn;
        // GetRange throws unless count is no more than list.Count; the result is a new list, so
        // the caller's list can be reused.
        buttons = list == null ? new List<TVBtnG>() : list.GetRange(0, count);
        xCount = Math.Max(xcount, 1);
        // Rows round up: 5 buttons in 2 columns gives (5+1)/2 = 3.
        YCount = ycount > 0 ? ycount : (buttons.Count + xCount - 1) / xCount;
        startX = startx;
        startY = starty;
        for (int i = 0; i < buttons.Count; i++)
        {
            //重复的按钮(占多格)记第一格
            if (buttons.IndexOf(buttons[i]) == i)
            {
                buttons[i].SetBtnIndex(i % xCount, i / xCount, i + 1);
                buttons[i].SetMyControlUITV(this, 0, 0);
            }
        }

        nowBtn = null;
        if (buttons.Count == 0)
        {
            return;
        }
        SetNow(StartIndex());
        // When this control is not current, only nowBtn is set, and the highlight is drawn later
        // by refresh.
        if (IsActive())
        {
            if (oldBtn != null && oldBtn != nowBtn)
            {
                oldBtn.Choose(false, false);
            }
            nowBtn.ChooseNow(true, false);
        }
    }

    public void refreshOnlyDoAppointMove(bool b)
    {
        onlyAppointMove = b;
    }

    //显示焦点 不保留原来的焦点时回到初始位置
    public void refresh(bool ani = false)
    {
        if (buttons.Count == 0)
        {
            nowBtn = null;
            return;
        }
        // Focus also resets when the remembered button is no longer in the table.
        if (!isGetOldBut || nowBtn == null || !buttons.Contains(nowBtn))
        {
            SetNow(StartIndex());
        }
        nowBtn.ChooseNow(true, ani);
    }

    public void OnEnable()
    {
        if (IsActive())
        {
            refresh();
        }
    }

    //成为当前控制 这一帧的按键已被上一个界面用掉
    public void OnPanelChange()
    {
        // A short delay so that the key press which switched panels isn't handled again here.
        setOnOpenClickTime(0.01f);
    }

    public void OnPanelBack()
    {
        if (onPanelBack != null)
        {
            onPanelBack();
        }
    }

    public void setOnOpenClickTime(float t)
    {
        onOpenClickTime = t;
    }

    public void SetLastSelcetUITV(ControlUITVG uitv)
    {
        lastSelectUITV = uitv;
    }

    public ControlUITVG GetLastSelcetUITV()
    {
        return lastSelectUITV;
    }

    //index从1开始
    public void ChangeChooseBtn(int index)
    {
        Select(index - 1);
    }

    //x y从1开始
    public void ChangeChooseBtn(int x, int y)
    {
        // With xCount 4, (x=2, y=3) becomes (3-1)*4+2-1 = 9.
        Select((y - 1) * xCount + x - 1);
    }

    public void ChangeChooseBtn(TVBtnG btn)
    {
        // A button not in the table gives -1, which Select ignores.
        Select(buttons.IndexOf(btn));
    }

    public void showChooseBtn(bool show)
    {
        if (nowBtn == null)
        {
            return;
        }
        nowBtn.Choose(show, false);
        if (!show)
        {
            UIControlG.GetInstance().ChooseBtn(null, false);
        }
    }

    public void WaitForTimesChangeUiInPanel(float time, ControlUITVG uitv)
    {
        StartCoroutine(WaitChangeUiInPanel(time, uitv));
    }

    IEnumerator WaitChangeUiInPanel(float time, ControlUITVG uitv)
    {
        yield return new WaitForSeconds(time);
        UIControlG.GetInstance().changeUIInPanel(uitv.gameObject);
    }

    bool IsActive()
    {
        return UIControlG.NowShowControlUITV == this;
    }

    int StartIndex()
    {
        // Start cell to index, clamped into the table: 0*2+1 = 1 with two columns, or 0 when there
        // is only one button.
        return Math.Clamp(startY * xCount + startX, 0, buttons.Count - 1);
    }

    void SetNow(int index)
    {
        nowBtn = buttons[index];
        nowX = index % xCount;
        nowY = index / xCount;
    }

    void Select(int index)
    {
        // Out-of-range indexes, including -1 from an absent appointed target, leave the focus
        // unchanged.
        if (index < 0 || index >= buttons.Count)
        {
            return;
        }
        TVBtnG oldBtn = nowBtn;
        SetNow(index);
        if (IsActive())
        {
            if (oldBtn != null && oldBtn != nowBtn)
            {
                oldBtn.Choose(false, true);
            }
            nowBtn.ChooseNow(true, !nowBtn.noAniFlag);
        }
    }

    bool KeyPress(KeyCode key)
    {
        // With iscyber set, keys act on release instead of press.
        return iscyber ? Input.GetKeyUp(key) : Input.GetKeyDown(key);
    }

    void Update()
    {
        if (!IsActive() || StopReceivingTouch || (!UIControlG.CanResponseKeyControlUITV && !IngoreResponseSwitch))
        {
            return;
        }
        // While the delay is running, every key is swallowed for that frame.
        if (onOpenClickTime > 0)
        {
            onOpenClickTime -= Time.unscaledDeltaTime;
            return;
        }

        // At most one key is handled each frame, checked in this order: up, down, left, right,
        // confirm, back.
        if (KeyPress(KeyCode.UpArrow))
        {
            Move(0, -1, upAction, null);
        }
        else if (KeyPress(KeyCode.DownArrow))
        {
            Move(0, 1, downAction, null);
        }
        else if (KeyPress(KeyCode.LeftArrow))
        {
            Move(-1, 0, leftAction, leftControl);
        }
        else if (KeyPress(KeyCode.RightArrow))
        {
            Move(1, 0, rightAction, rightControl);
        }
        else if (KeyPress(KeyCode.Return) || KeyPress(KeyCode.JoystickButton0) || KeyPress(UIControlG.DPAD_CENTER))
        {
            if (nowBtn != null)
            {
                nowBtn.tvOnClick();
            }
        }
        else if (KeyPress(KeyCode.Escape) || KeyPress(KeyCode.JoystickButton1))
        {
            // backAction takes the place of backBtn, and with neither set the back key does
            // nothing.
            if (backAction != null)
            {
                backAction();
            }
            else if (backBtn != null)
            {
                backBtn.tvOnClick();
            }
        }
    }

    //先看面板的方向回调 再看按钮指定的方向(0为不能移动) 最后按表格找这个方向上下一个能选的按钮
    void Move(int dx, int dy, Action act, ControlUITVG other)
    {
        if (act != null)
        {
            act();
            return;
        }
        if (nowBtn == null)
        {
            return;
        }
        // Appointed targets are 1-based table indexes, and -1 means no appointed target.
        int appoint = dx < 0 ? nowBtn.AppointLeftBtn : dx > 0 ? nowBtn.AppointRightBtn : dy < 0 ? nowBtn.AppointUpBtn : nowBtn.AppointDownBtn;
        if (appoint != -1)
        {
            Select(appoint - 1);
            return;
        }
        if (onlyAppointMove)
        {
            return;
        }

        int x = nowX;
        int y = nowY;
        // The walk takes at most one full row or column, so even with wrapping it visits each cell
        // in that line once and then stops.
        int steps = dx != 0 ? xCount : YCount;
        for (int i = 0; i < steps; i++)
        {
            x += dx;
            y += dy;
            if (x < 0 || x >= xCount || y < 0 || y >= YCount)
            {
                if (!nowBtn.canEndToEnd)
                {
                    break;
                }
                // Wrapping only happens for a button with canEndToEnd; for example x = -1 with 3
                // columns becomes 2.
                x = (x + xCount) % xCount;
                y = (y + YCount) % YCount;
            }
            int index = y * xCount + x;
            // When the last row is shorter, moving vertically into an empty cell there selects the
            // last button: 5 buttons in 3 columns, down from (2,0), gives index 5, and because row
            // (5-1)/3 = 1 is y, it becomes 4.
            if (index >= buttons.Count && dy != 0 && IrregularArray && (buttons.Count - 1) / xCount == y)
            {
                index = buttons.Count - 1;
            }
            // Empty cells, unchoosable buttons and the current button are skipped, and the walk
            // goes on.
            if (index < buttons.Count && buttons[index] != nowBtn && buttons[index].canchoose)
            {
                Select(index);
                return;
            }
        }

        // Only horizontal moves pass a neighbour control, so up and down at an edge simply stop.
        if (other != null)
        {
            nowBtn.Choose(false, true);
            UIControlG.GetInstance().changeUIInPanel(other.gameObject);
        }
    }
}
