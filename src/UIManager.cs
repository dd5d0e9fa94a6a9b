/*
 * Keeps one UIManager alive for the whole run. On Awake it sets FairyGUI's design resolution and
 * global defaults, loads the Lib package and puts the shared choose highlight on the root. It then
 * drives that highlight every frame through MainChoose.Update. Other code reaches it through
 * GetInstance to show the single reusable toast from Notice, attach effect prefabs or TVBtnG
 * components to buttons, and refresh the registered AccountUI entries. MainChoose holds the
 * highlight's target size, moves its pic toward that size after each selection, and otherwise
 * pulses it around that size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FairyGUI;
using LitJson;

//classname UIManager
//comment 通用UI管理相关,将在游戏运行过程中始终存在,单例
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Returns the instance stored by Awake. It is null before Awake runs and after Dispose.
    /// </summary>
    public static UIManager GetInstance()
    {
        return _instance;
    }

    public void Dispose()
    {
        // Clearing the static reference makes GetInstance return null, and dropping mainchoose
        // makes Update stop driving the highlight.
        _instance = null;
        mainchoose = null;
    }

    private void Awake()
    {
        //视野适配
        GRoot.inst.SetContentScaleFactor(1136, 640);

        _instance = this;
        UIConfig.defaultFont = "Font";
        // Must come before the btn1 sound and the choose component are read below, since both
        // lookups go through the Lib package.
        UIPackage.AddPackage("ui/Lib");
        UIConfig.inputCaretSize = 0; //暂时取消文本输入选择区字效果
        UIConfig.richTextRowVerticalAlign = VertAlignType.Middle;//富文本竖直中心
        UIConfig.buttonSound = (NAudioClip)UIPackage.GetItemAsset("Lib", "btn1"); //改变全局button音效

        // The highlight is created once and kept on the root. sortingOrder 500 draws it above root
        // children with a lower sorting order, and MainChoose resizes its pic child.
        GObject choose = GRoot.inst.AddChild(UIPackage.CreateObject("Lib", "choose").asCom);
        choose.sortingOrder = 500;
        choose.name = "choose";
        mainchoose = new MainChoose();
        mainchoose.Init(choose);

        UIControlG.GetInstance().Init(GRoot.inst.displayObject.gameObject.transform);

        // A component on this long-lived object, exposed publicly as mono.
        mono = gameObject.AddComponent<MonoComponent>();
    }

    private void Update()
    {
        if (mainchoose != null)
        {
            mainchoose.Update();
        }

    }

    private GComponent noticeCom;
    /// <summary>
    /// Shows s in one shared SimpleNotice, with height picking the index of its height controller.
    /// The first call builds the component and keeps it in noticeCom, and later calls reuse it.
    /// Stopping the running t0 first makes a new message restart the transition instead of waiting
    /// for the old one to end. When t0 finishes the notice is only hidden, never removed, so the
    /// next call can show it again.
    /// </summary>
    public void Notice(string s, int height = 0)
    {
        if (noticeCom == null)
        {
            GComponent com = UIPackage.CreateObject("Lib", "SimpleNotice").asCom;
            GRoot.inst.AddChild(com);

            com.text = s;
            com.GetController("height").selectedIndex = height;
            com.fairyBatching = true;
            com.sortingOrder = 500;
            noticeCom = com;

            com.GetTransition("t0").Play(delegate ()
            {
                com.visible = false;
            });
        }
        else
        {
            noticeCom.GetTransition("t0").Stop();
            noticeCom.visible = true;
            noticeCom.GetController("height").selectedIndex = height;
            noticeCom.text = s;

            noticeCom.GetTransition("t0").Play(delegate ()
            {
                noticeCom.visible = false;
            });
        }
    }

    /// <summary>
    /// Loads the prefab at sgry/fx/choose/ plus fxname, wraps it in a GoWrapper and places it in
    /// the button's graph child named fxobjname. Whatever display object that child held is
    /// disposed first, so repeated calls do not stack effects. btn must be a button that has such a
    /// child. The wrapper is returned to the caller.
    /// </summary>
    public GoWrapper AddBtnChooseFx(GObject btn, string fxname, string fxobjname = "fx")
    {
        GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/choose/" + fxname)) as GameObject;
        obj.transform.position = Vector3.zero;
        GoWrapper wrapper = new GoWrapper(obj);
        wrapper.supportStencil = true;
        if (btn.asButton.GetChild(fxobjname).displayObject != null)
            btn.asButton.GetChild(fxobjname).displayObject.Dispose();
        btn.asButton.GetChild(fxobjname).asGraph.SetNativeObject(wrapper);
        return wrapper;
    }

    /// <summary>
    /// Returns the TVBtnG on the object's GameObject and adds one only when none exists, so two
    /// calls for the same button give the same component. gobj is reassigned each time. A null
    /// argument logs an error and returns null.
    /// </summary>
    public TVBtnG AddTvBtnG(GObject gobj)
    {
        if (gobj == null)
        {
            Debug.LogError("按钮为空");
            return null;
        }
        TVBtnG tvbtn = gobj.displayObject.gameObject.GetComponent<TVBtnG>();
        if (tvbtn == null)
        {
            tvbtn = gobj.displayObject.gameObject.AddComponent<TVBtnG>();
        }
        tvbtn.gobj = gobj;
        return tvbtn;
    }


    public List<AccountUI> accountlist = new List<AccountUI>();
    /// <summary>
    /// Walks the list backwards so RemoveAt does not shift entries still to be visited. An entry
    /// whose transform tests false, as a destroyed Unity object does, is removed instead of
    /// refreshed. For example, with three entries where the middle one is destroyed, the third and
    /// first are refreshed and two remain.
    /// </summary>
    public void RefreshAccount()
    {
        for (int i = accountlist.Count - 1; i >= 0; i--)
        {
            if (accountlist[i].transform)
            {
                accountlist[i].Refresh();
            }
            else
            {
                accountlist.RemoveAt(i);
            }
        }

    }

    private static UIManager _instance;
    public MainChoose mainchoose;

    public MonoComponent mono;
}


///classname MainChoose
public class MainChoose
{
    /// <summary>
    /// Size change per second during a move, set by SetMainChoose as (target size minus current
    /// size) divided by time.
    /// </summary>
    public float widthDelta;
    public float heightDelta;
    /// <summary>
    /// Target size of pic: the selected button's size plus 10, times its scale.
    /// </summary>
    public float width;
    public float height;

    /// <summary>
    /// changeTime and changeSize set the pulse: pic grows or shrinks by changeSize pixels over
    /// changeTime seconds, about 18.6 pixels per second (13 / 0.7).
    /// </summary>
    private float changeTime = 0.7f;

    private float changeSize = 13f;

    public GObject btn;
    //用于选中时候的改变用的sprite
    public GObject pic;

    private float alphaDelta;
    /// <summary>
    /// Remaining move time. The value -10 marks that no move is pending, which lets Update call
    /// ResetChooseAni only once after a move ends.
    /// </summary>
    private float changeMoveTimer;
    /// <summary>
    /// True while the pulse shrinks back toward the target, false while it grows.
    /// </summary>
    private bool aniFlag;

    /// <summary>
    /// Keeps the choose component and its pic child; pic is the part that gets resized.
    /// </summary>
    public void Init(GObject btn)
    {
        this.btn = btn;
        this.pic = btn.asCom.GetChild("pic");

        this.btn.grayed = false;
    }

    /// <summary>
    /// 改变选择muban
    /// </summary>
    /// <param name="currentBtn"></param>
    public void SetMainChoose(GObject currentBtn, bool ani, float time)
    {
        // Example: a button of 100 by 40 at scale 1 gives a target of 110 by 50.
        this.width = (currentBtn.size.x + 10) * currentBtn.scaleX;
        this.height = (currentBtn.size.y + 10) * currentBtn.scaleY;


        // Without animation pic snaps to the target at once. With animation the deltas are chosen
        // so pic reaches the target in time seconds; for example, going from width 80 to 110 in
        // 0.2 s gives 150 pixels per second.
        if (ani == false)
        {
            this.ResetChooseAni();
        }
        else
        {
            this.pic.alpha = 1f;
            this.changeMoveTimer = time;
            this.widthDelta = (this.width - this.pic.width) / time;
            this.heightDelta = (this.height - this.pic.height) / time;
        }
    }

    /// <summary>
    /// Snaps pic to the target and stops any move by setting the -10 marker and zero deltas. It
    /// also restarts the pulse in its growing phase at full alpha.
    /// </summary>
    public void ResetChooseAni()
    {
        this.pic.alpha = 1f;
        this.changeMoveTimer = -10;
        this.SetSizeImmediately();
        this.widthDelta = 0;
        this.heightDelta = 0;
        this.aniFlag = false;
    }


    private void SetSizeImmediately()
    {
        this.pic.width = this.width;
        this.pic.height = this.height;
    }

    /// <summary>
    /// Runs in three stages each frame. While a move is pending and a delta is non-zero, pic steps
    /// toward the target and the method returns; if a step would pass the target in width or
    /// height, pic snaps to it instead. Unscaled delta time keeps the highlight moving when
    /// Time.timeScale is zero.
    /// </summary>
    public void Update()
    {
        if (changeMoveTimer > 0)
        {
            if (widthDelta != 0 || heightDelta != 0)
            {
                changeMoveTimer -= Time.unscaledDeltaTime;
                if (widthDelta > 0 && this.pic.width + widthDelta * Time.unscaledDeltaTime > this.width)
                {
                    SetSizeImmediately();
                }
                else if (widthDelta < 0 && this.pic.width + widthDelta * Time.unscaledDeltaTime < this.width)
                {
                    SetSizeImmediately();
                }
                else if (heightDelta > 0 && this.pic.height + heightDelta * Time.unscaledDeltaTime > this.height)
                {
                    SetSizeImmediately();
                }
                else if (heightDelta < 0 && this.pic.height + heightDelta * Time.unscaledDeltaTime < this.height)
                {
                    SetSizeImmediately();
                }
                else
                {
                    this.pic.width += widthDelta * Time.unscaledDeltaTime;
                    this.pic.height += heightDelta * Time.unscaledDeltaTime;
                }

                return;
            }
        }

        // Handles the first frame after the move time runs out: pic snaps and the marker is set,
        // so this branch does not repeat.
        if (changeMoveTimer <= 0 && changeMoveTimer > -10)
        {
            ResetChooseAni();
            return;
        }

        // Pulse: pic alternately grows to changeSize beyond the target and shrinks back, flipping
        // aniFlag at each end. Only width is tested for the turning point, and height changes by
        // the same amount.
        if (aniFlag)
        {
            if (pic.width - changeSize / changeTime * Time.unscaledDeltaTime < width)
            {
                SetSizeImmediately();
                aniFlag = !aniFlag;
                this.pic.alpha = 1f;
            }
            else
            {
                pic.alpha += alphaDelta / changeTime * Time.unscaledDeltaTime;
                pic.width -= changeSize / changeTime * Time.unscaledDeltaTime;
                pic.height -= changeSize / changeTime * Time.unscaledDeltaTime;
            }
        }
        else
        {
            // The growing phase ends at the target plus changeSize, e.g. a width of 110 turns at
            // 123.
            if (pic.width + changeSize / changeTime * Time.unscaledDeltaTime > width + changeSize)
            {
                pic.width = width + changeSize;
                pic.height = height + changeSize;
                aniFlag = !aniFlag;
                this.pic.alpha = 1f - alphaDelta;
            }
            else
            {
                pic.alpha -= alphaDelta / changeTime * Time.unscaledDeltaTime;
                pic.width += changeSize / changeTime * Time.unscaledDeltaTime;
                pic.height += changeSize / changeTime * Time.unscaledDeltaTime;
            }
        }
    }
}
