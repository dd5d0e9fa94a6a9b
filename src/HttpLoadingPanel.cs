/*
 * Full-screen overlay shown during network requests; while it is up,
 * UIControlG.CanResponseKeyControlUITV is cleared.
 */
using FairyGUI;
using UnityEngine;

public class HttpLoadingPanel : GPanelBase
{
    public override void Init(GComponent c)
    {
        base.Init(c);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gcom = UIPackage.CreateObject("Lib", "HttpLoadingPanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            this.gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        // Key control is turned off while the overlay shows; hiding turns it back on and disposes
        // the component, so the next Show rebuilds it.
        if (b)
        {
            UIControlG.CanResponseKeyControlUITV = false;
        }
        else
        {
            UIControlG.CanResponseKeyControlUITV = true;
            this.Dispose();
        }
    }

    static HttpLoadingPanel _instance;
    public static HttpLoadingPanel GetInstance()
    {
        if (_instance == null)
        { _instance = new HttpLoadingPanel(); }
        return _instance;
    }
}
