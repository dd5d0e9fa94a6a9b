/*
 * Arrow-key and remote focus control for the older uGUI button set. Only the instance that
 * UIControl marks as current responds, and only while UIControl allows key control. Arrows move
 * nowBtn and confirm keys call its tvOnClick. A move either jumps to the button whose btnIndex
 * matches the appointed index for that direction, or looks along the same row or column for the
 * nearest button, and when the button allows it wraps around to the farthest one on the other
 * side.
 */
using UnityEngine;

//旧版(uGUI)的遥控器控制组件 配合UIControl和TVBtn使用
//按钮在面板上设置 位置用按钮的IndexX IndexY 方向键移到这个方向上最近的按钮
public class ControlUITV : MonoBehaviour
{
    public TVBtn[] buttons = new TVBtn[0];
    public TVBtn nowBtn;
    //返回时保留原来的焦点
    public bool isGetOldBut = true;

    public void refresh()
    {
        if (buttons.Length == 0)
        {
            nowBtn = null;
            return;
        }
        // With isGetOldBut set, a previous focus survives refresh; otherwise focus goes back to
        // buttons[0].
        if (!isGetOldBut || nowBtn == null)
        {
            nowBtn = buttons[0];
        }
        nowBtn.ChooseNow(true);
    }

    void Update()
    {
        if (UIControl.NowShowControlUITV != this || !UIControl.CanResponseKeyControlUITV || nowBtn == null)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Move(0, -1, nowBtn.AppointUpBtn);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            Move(0, 1, nowBtn.AppointDownBtn);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Move(-1, 0, nowBtn.AppointLeftBtn);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Move(1, 0, nowBtn.AppointRightBtn);
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(UIControl.DPAD_CENTER))
        {
            nowBtn.tvOnClick();
        }
    }

    //指定了方向就找btnIndex相同的按钮 否则找同一行(列)这个方向上最近的 首尾相连时找另一头最远的
    void Move(int dx, int dy, int appoint)
    {
        TVBtn next = null;
        TVBtn far = null;
        foreach (TVBtn btn in buttons)
        {
            if (btn == nowBtn || !btn.canchoose)
            {
                continue;
            }
            // An appointed index only ever matches btnIndex; if no choosable button has it, the
            // focus stays where it is.
            if (appoint != -1)
            {
                if (btn.btnIndex == appoint)
                {
                    next = btn;
                }
                continue;
            }
            // Dist is positive ahead of the current button and negative behind it, so for buttons
            // at IndexX 0, 1, 2 with focus on 2, pressing right gives -2 and -1.
            int d = Dist(btn, dx, dy);
            // Buttons outside the current row (or column) and buttons in the same cell are
            // skipped.
            if ((dx != 0 ? btn.IndexY != nowBtn.IndexY : btn.IndexX != nowBtn.IndexX) || d == 0)
            {
                continue;
            }
            if (d > 0 && (next == null || d < Dist(next, dx, dy)))
            {
                next = btn;
            }
            // far collects the most negative distance, the farthest button behind; in the example
            // it is the button at 0, which becomes the wrap target when canEndToEnd is set.
            if (d < 0 && (far == null || d < Dist(far, dx, dy)))
            {
                far = btn;
            }
        }
        if (next == null && appoint == -1 && nowBtn.canEndToEnd)
        {
            next = far;
        }
        if (next != null)
        {
            nowBtn.Choose(false);
            nowBtn = next;
            nowBtn.Choose(true);
        }
    }

    int Dist(TVBtn btn, int dx, int dy)
    {
        return dx != 0 ? (btn.IndexX - nowBtn.IndexX) * dx : (btn.IndexY - nowBtn.IndexY) * dy;
    }
}
