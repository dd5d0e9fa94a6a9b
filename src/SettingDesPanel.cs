/*
 * A description panel whose only control closes it. It is a lazily created singleton whose
 * component is built on the first Show. Both the TV back button and the close button close it, and
 * every hide disposes it, so the next Show builds it again. Batching and full-screen are set
 * before Init, not after.
 */
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class SettingDesPanel : GPanelBase
{
    public static SettingDesPanel Instance;

    public static SettingDesPanel GetInstance()
    {
        if (Instance == null)
        {
            Instance = new SettingDesPanel();
        }
        return Instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = this.transform.gameObject.AddComponent<ControlUITVG>();
        GObject button = gcom.GetChild("CloseBtn");
        control.backBtn = UIManager.GetInstance().AddTvBtnG(button);
        button.onClick.Add(Close);
    }

    public override void Show(bool b)
    {
        if (transform == null || gcom == null)
        {
            GComponent g1 = UIPackage.CreateObject("setting", "SettingDesPanel").asCom;
            GRoot.inst.AddChild(g1);
            g1.fairyBatching = true;
            g1.MakeFullScreen();
            Init(g1);
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
			UIControlG.GetInstance ().closeUI (transform.gameObject);
            Dispose();
        }
    }
}
