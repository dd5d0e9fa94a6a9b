/*
 * Shows a lucky-draw notice whose close button and main button both call Close. Show builds the
 * panel on first use and installs closeAct, which unregisters the panel from UIControlG and
 * disposes it. Show(false) itself only passes to the base, which leaves that work to closeAct.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class LuckNotePanel : GPanelBase
{

    private static LuckNotePanel _instance;

    public static LuckNotePanel GetInstance ()
    {
        if (_instance == null) {
            _instance = new LuckNotePanel ();
        }
        return _instance;
    }

    public override void Init (GComponent c)
    {
        base.Init (c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG> ();
        GObject closebtn = c.GetChild ("CloseBtn");
        closebtn.onClick.Add (Close);
        control.backBtn = UIManager.GetInstance ().AddTvBtnG (closebtn);

        GObject button = c.GetChild ("button");
        button.onClick.Add (Close);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add (UIManager.GetInstance ().AddTvBtnG (button));
        // The main button is the only navigation target, and the close button is bound as back.
        control.refreshButtonsTable (btns, 1, 1, 0);

    }


    public override void Show (bool b)
    {
        if (gcom == null || transform == null) {
            GComponent com = UIPackage.CreateObject ("luckdraw", "LuckNotePanel").asCom;
            GRoot.inst.AddChild (com);
            Init (com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ();
            closeAct = delegate {
                UIControlG.GetInstance ().closeUI (transform.gameObject);
                Dispose ();
            };
        }
        base.Show (b);
        if (b) {
            UIControlG.GetInstance ().addUI (this);
        } else {
        }
    }

}
