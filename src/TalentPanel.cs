/*
 * Popup showing one talent's name, description, detail text and icon, tinted by a quality
 * controller; it is built on demand and disposed on close.
 */
using FairyGUI;
using UnityEngine;

public class TalentPanel : GPanelBase
{

    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
    }

    public void Refresh(TalentInfo info,Quality quality)
    {
        // Show runs first so the component exists before its children are written.
        Show(true);

        gcom.GetController("quality").selectedIndex = (int)quality;

        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = info.GetDes();
        // The detail text is indented with leading spaces, and the icon resolves from the Lib
        // package by the talent's icon name.
        gcom.GetChild("desDetail").text = "       "+info.des;
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gcom = UIPackage.CreateObject("hero", "SkAndTalentPanel").asCom;

            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
        }

        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            this.Dispose();
        }
    }

    static TalentPanel _instance;

    public static TalentPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TalentPanel();
        }
        return _instance;
    }
}
