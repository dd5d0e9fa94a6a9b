/*
 * Shows a single full-screen loading overlay while a network request is pending. On first Show it
 * builds the panel from the UI package and draws it on top. Showing records the real time and
 * pauses game time. A per-frame Update calls NetManager.TimeOut and hides the panel after 5
 * seconds, and hiding restores game time and disposes the panel.
 */
using FairyGUI;
using UnityEngine;

//加载UI
public class TcpLoadingPanel : GPanelBase
{
    private float openTime;
    private bool pausedTime;
    private static TcpLoadingPanel _instance;

    public static TcpLoadingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TcpLoadingPanel();
        }
        return _instance;
    }

    private bool CanResponseKeyControlUITVRecord = true;

    public override void Init(GComponent c)
    {
        base.Init(c);

        MonoComponent m = this.transform.gameObject.AddComponent<MonoComponent>();
        m.OnUpdate = Update;
    }

    private void Update()
    {
        // Real time is used because Time.timeScale is 0 while the panel is shown.
        if (Time.realtimeSinceStartup - openTime >= 5)
        {
            NetManager.TimeOut();
            this.Show(false);
        }
    }


    public override void Show(bool b)
    {

        if (gcom == null || this.transform == null)
        {
            GComponent h = UIPackage.CreateObject("Lib", "HttpLoadingPanel").asCom;
            GRoot.inst.AddChild(h);

            this.Init(h);

            gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            gcom.sortingOrder = 1000;
        }

        base.Show(b);

        if (b)
        {
            openTime = Time.realtimeSinceStartup;

            // Pauses only from normal speed and remembers it, so hiding restores timeScale only
            // when this panel changed it.
            if (Time.timeScale == 1)
            {
                Time.timeScale = 0;
                pausedTime = true;
            }
        }
        else
        {
            if (pausedTime)
            {
                Time.timeScale = 1;
                pausedTime = false;
            }

            Dispose();
        }
    }
}
