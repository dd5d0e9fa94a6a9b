/*
 * Keeps the stack of navigable panel controllers (controlList) and the one that receives input
 * (NowShowControlUITV). addUI pushes a panel, closeUI pops it, changeTopUI swaps the top,
 * changeUIImmediatly resets the stack and changeUIInPanel switches between groups inside one
 * panel. Each of these deselects the outgoing button first. The instance also drives a single
 * "choose" highlight on GRoot: ChooseBtn sets its target and slide time, and Update, hooked to a
 * MonoComponent by Init, reveals it through ShowChoose and slides it onto the target. Guide mode
 * limits selection to NowShowGuideControlUITV.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using LitJson;

//按钮的选中
//倒退的UIControlTV
public class UIControlG : GPanelBase
{
    /// <summary>
    /// The MonoComponent added by Init; its OnUpdate drives Update and it runs the ShowChoose
    /// coroutines.
    /// </summary>
    public MonoComponent mono;

    /// <summary>
    /// The shared "choose" highlight, fetched from GRoot in Init.
    /// </summary>
    private GObject chooseobj;
    /// <summary>
    /// The object the highlight follows, as last set by ChooseBtn.
    /// </summary>
    private GObject targetobj;
    /// <summary>
    /// Seconds left in the current slide; 0 means the highlight snaps to the target.
    /// </summary>
    private float time;
    /// <summary>
    /// The last ShowChoose coroutine started; it clears itself when it finishes.
    /// </summary>
    private Coroutine showChooseCor;


    //onGuide属性决定了按钮是否可以点击
    //并不是普通的guide 是玩家不能操作UI只能通过引导操作UI来创建的guide 用于Guide摄像头拉到危险性可供操作对象时
    public static bool IsOnGuideControl
    {
        set
        {
            onguide = value;
            // Entering guide mode deselects the current button and hides the highlight. Leaving it
            // reselects that button with animation.
            if (onguide)
            {
                if (NowShowControlUITV != null && NowShowControlUITV.nowBtn != null)
                {
                    NowShowControlUITV.nowBtn.ChooseNow(false);
                    GetInstance().ChooseBtn(null, false);
                }
            }
            else
            {
                if (NowShowControlUITV != null && NowShowControlUITV.nowBtn != null)
                {
                    NowShowControlUITV.nowBtn.ChooseNow(true);
                }
            }
        }

        get { return onguide; }
    }

    //可以手柄操作的按钮
    public static KeyCode DPAD_CENTER = (KeyCode)10;

    public static bool CanResponseKeyControlUITV = true;

    private static bool onguide = false;

    //按键的控制
    public static List<ControlUITVG> controlList = new List<ControlUITVG>();


    /// <summary>
    /// While guide mode is on, only buttons whose controller is this one can show as selected.
    /// </summary>
    public static ControlUITVG NowShowGuideControlUITV;

    /// <summary>
    /// The controller that receives input; usually the last entry of controlList, but closeUI may
    /// restore a recorded last-selected controller instead.
    /// </summary>
    public static ControlUITVG NowShowControlUITV;

    private static UIControlG _instance;

    public static UIControlG GetInstance()
    {
        // Dispose clears this field, so the next call builds a fresh instance that needs Init
        // again.
        if (_instance == null)
        {
            _instance = new UIControlG();
        }

        return _instance;
    }

    public void Init(Transform t)
    {
        transform = t;
        // Init must run before ChooseBtn and Update, which both use chooseobj and mono. It does
        // not call GPanelBase.Init, so gcom stays unset here.
        mono = transform.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
        chooseobj = GRoot.inst.GetChild("choose");
    }

    public override void Dispose()
    {
        // Resets all static state and drops the singleton without calling the base Dispose.
        // NowShowControlUITV is cleared before IsOnGuideControl is set, so the setter finds no
        // button to reselect.
        CanResponseKeyControlUITV = true;
        onguide = false;
        NowShowGuideControlUITV = null;
        NowShowControlUITV = null;
        IsOnGuideControl = false;
        controlList.Clear();
        _instance = null;
    }

    IEnumerator ShowChoose(GObject gobj)
    {
        // Waits until the end of the frame so that layout settles. The highlight is then shown
        // only if the same object is still the target, is still selectable and the highlight was
        // hidden. ResetChooseAni restarts its animation each time it reappears.
        yield return new WaitForEndOfFrame();
        if (gobj == targetobj && CanShowChoose() && chooseobj.visible == false)
        {
            UIManager.GetInstance().mainchoose.ResetChooseAni();
            chooseobj.visible = true;
        }

        showChooseCor = null;
    }

    bool CanShowChoose()
    {
        // True only when the target's GameObject is active in the hierarchy, the current
        // controller accepts touch, and the target carries a TVBtnG that is that controller's
        // nowBtn. NowShowControlUITV must be set whenever a target exists.
        if (targetobj != null && targetobj.displayObject.gameObject != null&&!NowShowControlUITV.StopReceivingTouch&&targetobj.displayObject.gameObject.activeInHierarchy)
        {
            TVBtnG tvbtn = targetobj.displayObject.gameObject.GetComponent<TVBtnG>();
            if (tvbtn != null)
            {
                if (tvbtn == NowShowControlUITV.nowBtn)
                {
                    return true;
                }
            }
        }
        return false;
    }

    void Update()
    {
        // The highlight is hidden whenever CanShowChoose fails, for example while an open
        // transition has StopReceivingTouch set; otherwise a ShowChoose is queued to reveal it.
        if (CanShowChoose())
        {
            showChooseCor = mono.StartCoroutine(ShowChoose(targetobj));
        }
        else
        {
            chooseobj.visible = false;
        }

        if (showChooseCor != null && chooseobj.visible == true)
        {
            // The goal point is the target's centre in GRoot coordinates.
            Vector3 p = targetobj.LocalToRoot(targetobj.size * 0.5f, GRoot.inst);

            if (time > 0)
            {
                // Each step covers (remaining distance / remaining time) × unscaledDeltaTime, so
                // the slide is linear and ignores timeScale. For example, from x 0 to 100 with
                // time 0.25 and frames of 0.05 s, the first step reaches 20 with 0.2 s left, the
                // next 40, and so on.
                Vector3 v = chooseobj.position + (p - chooseobj.position) / time * Time.unscaledDeltaTime;
                // The overshoot check uses the x axis when x differs and the y axis otherwise, and
                // snaps to p so a long frame cannot carry the highlight past the target.
                if ((p - chooseobj.position).x != 0)
                {
                    if (p.x > chooseobj.position.x)
                    {
                        if (v.x > p.x)
                        {
                            v = p;
                        }
                    }
                    else
                    {
                        if (v.x < p.x)
                        {
                            v = p;
                        }
                    }
                }
                else
                {
                    if (p.y > chooseobj.position.y)
                    {
                        if (v.y > p.y)
                        {
                            v = p;
                        }
                    }
                    else
                    {
                        if (v.y < p.y)
                        {
                            v = p;
                        }
                    }
                }

                chooseobj.position = v;
                time -= Time.unscaledDeltaTime;
            }
            else
            {
                // After the slide, the highlight tracks the target's centre exactly, following it
                // if it moves.
                chooseobj.position = p;
            }
        }

    }

    public Vector3 BattleToUIPoint(Vector3 worldGo,GObject parent)
    {
        Vector3 result = Camera.main.WorldToScreenPoint(worldGo);
        // Unity screen coordinates grow upward while FairyGUI global coordinates grow downward, so
        // y is flipped before converting into parent's local space.
        result.y = Screen.height - result.y;
        return parent.GlobalToLocal(result);
    }

    public Vector3 UIToUIPoint(Vector3 worldGo,GObject parent)
    {
        // Same conversion, but through FairyGUI's StageCamera, for points that already lie in the
        // UI's world space.
        Vector3 result = StageCamera.main.WorldToScreenPoint(worldGo);
        result.y = Screen.height - result.y;
        return parent.GlobalToLocal(result);
    }

    //UITVControl
    //打开UI
    //1 添加进list 控制返回时只会执行最后记录的 由Panle自行调用
    public void addUI(GPanelBase panel)
    {
        // The current button is deselected even when the new panel has no ControlUITVG; in that
        // case nothing else changes.
        var t = panel.transform;
        
        if (NowShowControlUITV && NowShowControlUITV.nowBtn != null)
        {
            NowShowControlUITV.nowBtn.Choose(false, true);
        }
        //1.1 获取panel的 ControlPanelTV
        ControlUITVG uitv = t.GetComponent<ControlUITVG>();

        //1.2 如果是带操作的界面 就add进去
        if (uitv&& NowShowControlUITV!=uitv)
        {
            // The panel link is set before OnPanelChange and refresh run.
            uitv.Gpanel = panel;
            chooseobj.visible = false;
            uitv.OnPanelChange();

            // Before switching, the outgoing controller is notified and recorded on its fromUI as
            // last-selected, so closeUI can return to it. It is also linked as the new
            // controller's WhereToMeControlUITVG.
            if (NowShowControlUITV && NowShowControlUITV.onAddOtherUI != null)
            {
                NowShowControlUITV.onAddOtherUI();
            }
            if(NowShowControlUITV && NowShowControlUITV.fromUI!=null)
            {
                NowShowControlUITV.fromUI.SetLastSelcetUITV(NowShowControlUITV);
            }
            uitv.WhereToMeControlUITVG = NowShowControlUITV;

            controlList.Add(uitv);
            NowShowControlUITV = uitv;
            uitv.refresh();
            // A panel without buttons leaves nothing selected, so the highlight is cleared.
            if (uitv.buttons.Count == 0)
            {
                ChooseBtn(null, false);
                return;
            }
        }
    }

    //关闭UI 根据传递进来的obj来关闭 传obj是为了防止list紊乱 并不需要每次都检索
    //1 从列表中移除 一般情况下是最后一位 倒退/查房/重新进入
    public void closeUI(GameObject obj)
    {
        //1.1 获取panel的 ControlPanelTV
        ControlUITVG uitv = obj.GetComponent<ControlUITVG>();
        // Searches from the top because the closing panel is usually last. An object whose
        // controller is not in the list changes nothing.
        if (controlList.Count > 0)
        {
            for (int i = controlList.Count - 1; i >= 0; i--)
            {
                if (controlList[i] == uitv)
                {
                    //如果是最后一个就直接删除 同时直接赋值lastBtn
                    if (i == controlList.Count - 1)
                    {
                        // Closing the top entry hands input to the entry now on top.
                        controlList.RemoveAt(i);
                        if (controlList.Count == 0)
                        {
                            // Once the stack is empty there is no current controller and no
                            // highlight.
                            NowShowControlUITV = null;
                            ChooseBtn(null, false);
                            break;
                        }
                        ControlUITVG lastUITV = controlList[controlList.Count - 1];
                        // If the new top recorded a last-selected controller, set through fromUI
                        // in addUI, that controller is restored instead. The record is cleared so
                        // it applies only once.
                        if (lastUITV.GetLastSelcetUITV() != null)
                        {
                            ControlUITVG showlastSelectLastUITV = lastUITV.GetLastSelcetUITV();
                            lastUITV.SetLastSelcetUITV(null);
                            lastUITV = showlastSelectLastUITV;
                        }
                        lastUITV.setOnOpenClickTime(0.1f);
                        NowShowControlUITV = lastUITV;
                        // The back-link points at the controller that was just closed.
                        NowShowControlUITV.WhereToMeControlUITVG = uitv;
                        // Unless isGetOldBut is set, refresh rebuilds the selection; with it set,
                        // the remembered nowBtn is reselected without animation.
                        if (!NowShowControlUITV.isGetOldBut)
                        {
                            NowShowControlUITV.refresh();
                        }
                        else
                        {
                            if (NowShowControlUITV.nowBtn != null)
                            {
                                chooseobj.visible = false;
                                NowShowControlUITV.nowBtn.Choose(true, false);
                            }
                            else
                            {
                                ChooseBtn(null, false);
                            }
                        }

                        NowShowControlUITV.OnPanelBack();
                    }
                    else
                    {
                        // Removing a lower entry leaves the current controller and the selection
                        // untouched.
                        controlList.RemoveAt(i);
                    }

                    break;
                }
            }
        }
    }

    //切换UI 通过传递GUGameObj封装过程
    public void changeTopUI(GameObject obj)
    {
        if (NowShowControlUITV && NowShowControlUITV.nowBtn != null)
        {
            NowShowControlUITV.nowBtn.Choose(false, true);
        }

        ControlUITVG uitv = obj.GetComponent<ControlUITVG>();

        // Replaces the top entry instead of stacking on it. The top is popped whenever the current
        // controller differs from uitv, even when obj has no ControlUITVG.
        if (controlList.Count > 0 && NowShowControlUITV != uitv)
        {
			controlList.RemoveAt (controlList.Count - 1);
        }
        if (uitv && NowShowControlUITV != uitv)
        {
            uitv.OnPanelChange();
            uitv.WhereToMeControlUITVG = NowShowControlUITV;
            controlList.Add(uitv);
            uitv.setOnOpenClickTime(0.1f);
            NowShowControlUITV = uitv;
            uitv.OnEnable();
            if (uitv.buttons.Count == 0)
            {
                ChooseBtn(null, false);
                return;
            }
        }
    }

    public void changeUIImmediatly(GPanelBase panel)
    {
        var t = panel.transform;

        // Resets the stack to this panel alone. Every stacked button is deselected and the list is
        // cleared.
        foreach (ControlUITVG uitv in controlList)
        {
            if (uitv.nowBtn != null)
            {
                uitv.nowBtn.Choose(false, true);
            }
        }

        controlList.Clear();
        NowShowControlUITV = null;
        ControlUITVG uitv2 = t.GetComponent<ControlUITVG>();
        // NowShowControlUITV was just nulled, so this test only checks that uitv2 exists.
        if (uitv2 && NowShowControlUITV != uitv2)
        {
            uitv2.Gpanel = panel;
            uitv2.OnPanelChange();
            controlList.Add(uitv2);
            NowShowControlUITV = uitv2;
            // No back-link is set, because there is nothing to return to.
            NowShowControlUITV.WhereToMeControlUITVG = null;
            uitv2.refresh();
            if (uitv2.buttons.Count == 0)
            {
                ChooseBtn(null, false);
                return;
            }
        }
    }

    public void changeUIInPanel(GameObject obj)
    {
        var uitv = obj.GetComponent<ControlUITVG>();
        // Returns before touching any selection when obj has no controller or no buttons.
        if (!uitv || uitv.buttons.Count == 0)
        {
            return;
        }

        foreach (ControlUITVG ui_ctrl_tv in controlList)
        {
            if (ui_ctrl_tv.nowBtn != null)
            {
                ui_ctrl_tv.nowBtn.Choose(false, true);
            }
        }

        if (uitv && NowShowControlUITV != uitv)
        {
            uitv.OnPanelChange();
            var t = uitv.fromUI;
            if (t == null)
            {
                t = uitv;
            }

            // The controller is pushed unless the top entry is its fromUI (or itself when fromUI
            // is null), so switching between groups of one panel does not stack them.
            if (controlList.Count == 0 || controlList[controlList.Count - 1] != t)
            {
                controlList.Add(uitv);
            }

            uitv.setOnOpenClickTime(0.1f);
            uitv.WhereToMeControlUITVG = NowShowControlUITV;
            NowShowControlUITV = uitv;
            uitv.refresh(true);
            if (uitv.buttons.Count == 0)
            {
                ChooseBtn(null, false);
            }
        }
    }

    //这些可以只记录状态 moveGroup经常有自己的状态
    //选中按钮--
    public void ChooseBtn(GObject gobj, bool ani)
    {
        // targetobj is set even for hidden objects, so Update and ShowChoose compare against the
        // latest request.
        targetobj = gobj;
        Vector2 p;
        if (gobj == null || gobj.displayObject.gameObject.activeInHierarchy == false || gobj.displayObject.visible==false)
        {
            // For an inactive or invisible object the highlight is hidden but still snapped to the
            // object's centre with time 0. If the object later becomes selectable, the highlight
            // appears there without sliding.
            chooseobj.visible = false;
            if (gobj != null)
            {
                p = gobj.LocalToRoot(gobj.size * 0.5f, GRoot.inst);
                UIManager.GetInstance().mainchoose.SetMainChoose(gobj, false, 0);
                chooseobj.position = p;
                time = 0;
            }
        }
        else
        {
            if (chooseobj.visible == false)
            {
                // With the highlight hidden there is nothing to slide from, so the move becomes
                // instant.
                ani = false;
            }

            p = gobj.LocalToRoot(gobj.size * 0.5f, GRoot.inst);
            if (!ani)
            {
                time = 0;
                chooseobj.position = p;
            }
            else
            {
                // A 0.25 s slide, counted down by Update.
                time = 0.25f;
            }

            UIManager.GetInstance().mainchoose.SetMainChoose(gobj, ani, time);
        }
    }
}
