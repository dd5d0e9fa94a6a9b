/*
 * Singleton, created with new, that tracks which ControlUITV panel gets remote input and owns the
 * shared selection indicator, the child named choose of the UI root. Init must run first: it
 * stores the root and adds a MonoComponent that drives Update and runs coroutines. controlList
 * works as a stack: addUI pushes a panel and makes it current, and closeUI pops it and restores
 * the one beneath. changeUI and changeUIImmediatly empty the stack and start over with one panel.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIControl:PanelBase
{
    
    //确认键
    public static KeyCode DPAD_CENTER = (KeyCode)10;

    //能不能响应uitv类型的按键控制事件
    public static bool CanResponseKeyControlUITV = true;
    //当前ControlUITV控制的列表对象队列
    public static  List<ControlUITV> controlList = new List<ControlUITV>();
    
    //设置组件,用于open呢 close时候调用的start
    private MonoComponent mono;
    //这个改变显示选中ui的位置的物体
    private Transform chooseobj;
    //设置选中ui的位置
    private Transform targettrans;
    //当前显示控制UItv的对象
    public static ControlUITV NowShowControlUITV;

    private Canvas canvas; //uicanvas对象
    private static UIControl _instance;
    
    public UIControl()
    {
            
    }
    
    public static UIControl GetInstance()
    {
        
        if (_instance == null)
        {
            // Fields stay unset until Init is called on this instance.
            _instance = new UIControl();
        }
        return _instance;
    }

    public void Init(Transform t)
    {
        transform = t;
        mono = transform.gameObject.AddComponent<MonoComponent>();
        // Update runs through the added component's OnUpdate hook, which keeps the indicator on
        // its target.
        mono.OnUpdate = Update;
        canvas = t.GetComponent<Canvas>();
        //选中的ui特效物体
        chooseobj = t.Find("choose");
    }

    //设置选中ui的位置
    void Update()
    {
        //如果选中的ui的位置已经不为空且chooseobj不在destranspos的位置,则设置二者重叠
        if (targettrans)
        {
            // Moves the indicator onto targettrans whenever their positions differ, so it follows
            // a moving or scrolling button.
            if (chooseobj.position != targettrans.position)
            {
                chooseobj.position = targettrans.position;
            }
        }
    }

    
    /// <summary>
    /// 世界坐标转UI坐标//一个ui相对于canvas的相对位置，这个ui的脚本所在物体的世界坐标转变为位置坐标
    /// </summary>
    /// <param name="worldGo"></param>
    /// <returns></returns>
    public Vector3 WorldToUIPoint(Transform worldGo)
    {
        // Projects the world point through Camera.main to screen pixels, then back through the
        // canvas camera. Only x and y are kept, and z is set to the canvas's z. Without a canvas
        // the result is Vector3.zero.
        if (canvas)
        {
            //世界坐标到屏幕坐标
            Vector3 pos = Camera.main.WorldToScreenPoint(worldGo.position);
            //屏幕坐标到ui世界坐标
            Vector3 curGuiPos = canvas.worldCamera.ScreenToWorldPoint(pos);
            //imgPos的z和canvas的z是一样的
            Vector3 imgPos = new Vector3(curGuiPos.x, curGuiPos.y, canvas.transform.position.z);
            return imgPos;
        }
        return Vector3.zero;
    }

    //世界坐标转UI坐标
    public Vector3 WorldToUIPoint(Vector3 worldGo)
    {
        // Same conversion as the Transform overload, for a raw position.
        if (canvas)
        {
              Vector3 pos = Camera.main.WorldToScreenPoint(worldGo);

              Vector3 curGuiPos = canvas.worldCamera.ScreenToWorldPoint(pos);
              Vector3 imgPos = new Vector3(curGuiPos.x, curGuiPos.y, canvas.transform.position.z);
              return imgPos;
        }
        return Vector3.zero;
    }
    
    /// <summary>
    /// 特殊逻辑ui()//给ui加控制组件，并设置上，把UI挂上控制组件，加入控制对象队列的方法
    /// </summary>
    public void addUI(GameObject obj)
    {
        // The current button is deselected first, even when obj has no ControlUITV or is already
        // current.
        if (NowShowControlUITV)
        {
            if (NowShowControlUITV.nowBtn != null)
            {
                //取消现在选中的控制组件的nowbtn
                NowShowControlUITV.nowBtn.Choose(false);
            }
        }

        ControlUITV controlui = obj.GetComponent<ControlUITV>();

        //如果传入的ui不为空且不是当前显示的对象
        if (controlui)
        {
            // Adding the panel that is already current pushes nothing, so it is not stacked twice
            // in a row.
            if (NowShowControlUITV != controlui)
            {
                controlList.Add(controlui);
               
                NowShowControlUITV = controlui;
                controlui.refresh();
                // A panel without buttons has nothing to select, so the indicator is hidden.
                if (controlui.buttons.Length == 0)
                {
                    //将选中的ui不显示在任何物体上
                    ChooseBtn(null);
                }
            }
        }
    }
    
    /// <summary>
    /// 关闭窗口时恢复之前的窗口
    /// </summary>
    public void closeUI(GameObject obj)
    {
        ControlUITV controlui = obj.GetComponent<ControlUITV>();
        if (controlList.Count > 0)
        {
            //如果传入的对象和现在开着的对象一样，把现在的选物件的ui删掉，回复上一个选物的ui
            if (controlList[controlList.Count - 1] == controlui)
            {
                // Only the top panel is removed; passing any other panel leaves the stack
                // untouched.
                controlList.RemoveAt(controlList.Count - 1);
                if (controlList.Count == 0)
                {
                    NowShowControlUITV = null;
                    ChooseBtn(null);
                    return;
                }

                NowShowControlUITV = controlList[controlList.Count - 1];
                // Panels with isGetOldBut reselect the button they had; others refresh.
                if (!NowShowControlUITV.isGetOldBut)
                {
                    NowShowControlUITV.refresh();
                }
                else
                {
                    if (NowShowControlUITV.nowBtn != null)
                    {
                        NowShowControlUITV.nowBtn.Choose(true);
                    }
                    else
                    {
                        //否则清空
                        ChooseBtn(null);
                    }
                }
            }
        }        
    }

    
    //立即改变ui
    //取消所有队列中按钮的选中状态,清空队列后加入新的控制组件
    public void changeUIImmediatly(GameObject obj)
    {
        foreach (ControlUITV item in controlList)
        {
            if (item.nowBtn != null)
            {
                item.nowBtn.Choose(false);
            }            
        }

        // Unlike addUI, every stacked panel's current button is deselected and the stack is
        // emptied, leaving only obj.
        controlList.Clear();
        chooseobj.gameObject.SetActive(false);
        ControlUITV controlui = obj.GetComponent<ControlUITV>();
        NowShowControlUITV = null;
        if (controlui)
        {
            if (NowShowControlUITV != controlui)
            {
                controlList.Add(controlui);
                NowShowControlUITV = controlui;
                controlui.refresh();
            }
        }
    }
    //改变ui
    //最先改变正在选中ui的按钮状态，清空位置管理队列。最后等待片刻再加入新的控制组件
    public void changeUI(GameObject obj)
    {
        //改变当前ui
        foreach (ControlUITV item in controlList)
        {
            if (item.nowBtn != null)
            {
                item.nowBtn.Choose(false);
            }            
        }

        controlList.Clear();
        NowShowControlUITV = null;
        // The new panel is added after a short wait. During the wait NowShowControlUITV is null
        // and the indicator is hidden.
        mono.StartCoroutine(changeUIWaitTime(obj));
    }

    IEnumerator changeUIWaitTime(GameObject obj)
    {
        chooseobj.gameObject.SetActive(false);
        // WaitForSeconds uses scaled time, so with Time.timeScale 0 this wait does not end.
        yield return new WaitForSeconds(0.01f);
        ControlUITV ui = obj.GetComponent<ControlUITV>();
        //如果ui有控制组件,且和当前的控制组件不是一个组件
        if (ui && NowShowControlUITV != ui)
        {
            controlList.Add(ui);
            NowShowControlUITV = ui;
            
            ui.refresh();
            if (ui.buttons.Length == 0)
            {
                ChooseBtn(null);
            }
        }
    }
    
    /// <summary>
    /// 用于设置chooseUI
    /// </summary>
    /// <param name="trans"></param>
    public void ChooseBtn(Transform trans)
    {
        //如果传入信息为空或者传入信息中对象有不为启用状态
        if (trans == null || !trans.gameObject.activeSelf)
        {
            // A null or inactive target hides the indicator, and targettrans keeps its old value.
            chooseobj.gameObject.SetActive(false);
        }
        else
        {
            targettrans = trans;
            chooseobj.gameObject.SetActive(true);
            // Snaps at once instead of waiting for the next Update.
            chooseobj.position = trans.position;
        }
    }
}
