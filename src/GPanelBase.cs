/*
 * Wraps a FairyGUI GComponent as a panel that plays optional "open" and "close" transitions. Init
 * stores the component and its transform, sets the "gametype" controller and sets touchability
 * from GameManager. Show(true) blocks touch on the panel and its ControlUITVG, then waits
 * waitUpdateNum end-of-frame ticks through a lazily added MonoComponent before it plays the open
 * transition. When that transition completes, touch returns, openAct runs and the controller's
 * current button is reselected. Show(false) plays the close transition, then hides the panel and
 * calls closeAct. Init must run before Show, which reads transform and gcom.
 */
using System;
using System.Collections;
using FairyGUI;
using UnityEngine;

public class GPanelBase
{
    public GComponent gcom;
    public Transform transform;
    
    public ControlUITVG control;
    
    public Transition opentrans;
    public Transition closetrans;

    public MonoComponent mono;

    public Action closeAct;
    public Action openAct;

    /// <summary>
    /// When true, Init leaves touchable as the component had it instead of copying GameManager's
    /// cantouch.
    /// </summary>
    public bool IngoreTouchable = false;

    public virtual void Init(GComponent c)
    {
        gcom = c;
        transform = c.displayObject.gameObject.transform;
        // If the panel has a "gametype" controller, it shows page 1 when itempay is set and page 0
        // otherwise.
        Controller ic=GetController("gametype");
        if(ic!=null)
        {
            ic.SetSelectedIndex(GameManager.GetInstance().itempay?1:0);
        }
        if(!IngoreTouchable)
        {
            gcom.touchable=GameManager.GetInstance().cantouch;
        }

    }

    public void SetControllerState(string cName, int index, bool b = false)
    {
        GetController(cName).selectedIndex = index;
    }

    public int GetControllerIndex(string cName)
    {
        return GetController(cName).selectedIndex;
    }

    public int GetControllerPageCount(string cName)
    {
        return GetController(cName).pageCount;
    }

    public string GetControllerNowName(string cName)
    {
        return GetController(cName).selectedPage;
    }

    public Controller GetController(string cName)
    {
        return gcom.GetController(cName);
    }

    /// <summary>
    /// The number of end-of-frame waits before the open transition starts; 0 plays it synchronously
    /// inside Show.
    /// </summary>
    protected int waitUpdateNum = 3;

    IEnumerator WaitOpenAni()
    {
        for (int i = 0; i < waitUpdateNum; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        OpenAni();
    }

    void OpenAni()
    {
        opentrans.Stop();
        if (closetrans != null)
        {
            // Forces a running close transition to its end without running its callback, so
            // reopening mid-close neither hides the panel nor fires closeAct.
            closetrans.Stop(true,false);
        }

        opentrans.Play(delegate
        {
            // Touch comes back only when the open transition completes, which undoes what
            // Show(true) disabled.
            gcom.touchable = true;
            if (openAct != null)
            {
                openAct();
            }
            if (control)
            {
                control.StopReceivingTouch = false;
                if (control.nowBtn != null)
                {
                    control.nowBtn.ChooseNow(true, false);
                }
            }
        });
    }

    public virtual void Show(bool b)
    {
        // Transitions and controller are looked up again on every call, so the first Show must
        // come after Init.
        opentrans = gcom.GetTransition("open");
        closetrans = gcom.GetTransition("close");

        control = transform.GetComponent<ControlUITVG>();

        if (b)
        {
            gcom.visible = b;
            // Without an "open" transition only visibility changes; touchability and the
            // GameObject's active state are left as they are.
            if (opentrans != null)
            {
                if (control)
                {
                    control.StopReceivingTouch = true;
                }

                gcom.touchable = false;
                if (mono == null)
                    mono = transform.gameObject.AddComponent<MonoComponent>();
                transform.gameObject.SetActive(true);
                if (waitUpdateNum == 0)
                {
                    OpenAni();
                }
                else
                    mono.StartCoroutine(WaitOpenAni());
            }
        }
        else
        {
            if (mono != null)
            {
                // Stops a pending WaitOpenAni so a delayed open cannot start after closing.
                mono.StopAllCoroutines();
            }
            if (closetrans != null)
            {
                closetrans.Stop();
                if (control)
                {
                    control.StopReceivingTouch = true;
                }

                gcom.touchable = false;
                closetrans.Play(delegate
                {
                    // Visibility drops only once the close transition finishes, so the panel stays
                    // visible while it animates out.
                    gcom.visible = b;
                    if (closeAct != null)
                    {
                        closeAct();
                    }
                });
            }
            else
            {
                gcom.visible = b;
                if (closeAct != null)
                {
                    closeAct();
                }
            }
        }
    }

    public virtual void Close()
    {
        Show(false);
    }

    public virtual void Dispose()
    {
        if (gcom != null)
        {
            gcom.Dispose();
        }

        // Clearing transform makes IsShow report false from now on.
        transform = null;
    }

    public bool IsShow()
    {
        bool b = true;
        return (transform != null && (gcom.visible == b));
    }

    //子类像MonoBehaviour一样直接调用的Unity方法
    public static T Instantiate<T>(T original) where T : UnityEngine.Object
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public static void Destroy(UnityEngine.Object obj)
    {
        UnityEngine.Object.Destroy(obj);
    }

    public T GetComponent<T>()
    {
        return transform.GetComponent<T>();
    }
}
