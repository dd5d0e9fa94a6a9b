/*
 * Shows a newly obtained piece of equipment, with a second state for an item the player already
 * owns that gets converted instead. refresh shows the panel, loading the "rewardget" package if
 * needed, and fills name, description, quality and icon from EquipInfo. The close button either
 * runs the caller's callback or hides the panel. Hiding unloads the package and disposes the
 * panel.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GetEquipPanel : GPanelBase
{
    private GObject titleText;

    private GObject icon;
    private GObject item;
    private GObject desText;
    private GObject toPieceText;

    ControlUITVG control;

    System.Action OnCloseAction;

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(onbackBtn);
        // The close button is both the back button and the only entry in the navigation table.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        titleText = c.GetChild("title");
        icon = c.GetChild("icon");
        item = c.GetChild("item");
        desText = c.GetChild("des");
        toPieceText = c.GetChild("toPieceText");

        List<TVBtnG> buts = new List<TVBtnG>();
        buts.Add(control.backBtn);
        control.refreshButtonsTable(buts, buts.Count, 1, 1, 0, 0);
        // The "open" transition follows the engine time scale.
        gcom.GetTransition("open").ignoreEngineTimeScale = false;
    }


    /// <summary>
    /// When a callback is set, the click only runs it and does not hide the panel; hiding is then
    /// left to the callback, for example through Close.
    /// </summary>
    public void onbackBtn()
    {
        if (OnCloseAction != null)
        {
            OnCloseAction();
        }
        else
        {
            Show(false);
        }
    }

    /// <summary>
    /// The callback is cleared after hiding, so a later click without a new refresh hides the panel
    /// directly.
    /// </summary>
    public override void Close()
    {
        Show(false);
        OnCloseAction = null;
    }

    public void refresh(EquipInfo info, System.Action _OnCloseAction = null, int index = 0)
    {
        Show(true);
        OnCloseAction = _OnCloseAction;
        desText.text = info.des;
        // The quality enum value is used directly as the controller index, and the icon URL points
        // into the Lib package.
        item.asCom.GetController("quality").selectedIndex = (int)info.quality;
        item.icon = "ui://Lib/" + info.icon;
        titleText.text = info.name;
        // A non-zero index selects the owned state, whose text shows the conversion count that
        // GetComposeAllCount gives for this quality.
        if (index != 0)
        {
            SetControllerState("Have", 1);
            icon.asCom.GetController("quality").selectedIndex = (int)info.quality;
            icon.icon = "ui://Lib/" + info.icon;
            toPieceText.text = "[color=#FFFFFF,#FFD500]已拥有该神兵，本次寻宝转化为             X" + GameManager.localdata.GetComposeAllCount(info.quality) + "[/color]";
        }
        else
        {
            SetControllerState("Have", 0);
        }
        // c1 is switched to 1 only while BagPanel has a transform; otherwise it is left as it was.
        if (BagPanel.GetInstance().transform)
        {
            SetControllerState("c1", 1);
        }
    }

    static GetEquipPanel _instance;

    public static GetEquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GetEquipPanel();
        }
        return _instance;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("rewardget") == null)
            {
                UIPackage.AddPackage("ui/rewardget");
            }
            GComponent r = UIPackage.CreateObject("rewardget", "GetEquipPanel").asCom;
            GRoot.inst.AddChild(r);
            Init(r);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            // The package is removed after closeUI and before Dispose.
            if (UIPackage.GetByName("rewardget") != null)
            {
                UIPackage.RemovePackage("ui/rewardget");
            }
            Dispose();
        }
    }
}
