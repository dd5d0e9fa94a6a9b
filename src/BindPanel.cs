/*
 * Binds the current guest account to a phone or WX login. Each button runs a GSDK login, and on
 * success Bind sends a ChangeAccountRequest carrying a prefixed account name and a birth timestamp
 * derived from the reported age. The server's answer comes back through ClientCommand.BindAct,
 * which Init points at BindOver. BindOver stores the login type, resets the save UID and, once the
 * notice is dismissed, hides the panel and returns to the start. The panel is a lazily created
 * singleton: its package is loaded when it is built and removed again on every hide.
 */
using System.Collections.Generic;
using FairyGUI;
using GSDKUnityLib;
using GSDKUnityLib.Account.Information;
using GSDKUnityLib.Account.Login;
using GSDKUnityLib.Account.WXLogin;
using UnityEngine;
using UnityEngine.Events;
using CyvaTec.Games.Entity;

public class BindPanel : GPanelBase
{
    private bool broken;
    private static BindPanel _instance;
    private ControlUITVG control;
    private string lastWriteTime;
    private int lastClickUpdateTime = -10;
    /// <summary>
    /// Login type of the last bind request, kept until BindOver so the confirmed bind is stored
    /// under the right type.
    /// </summary>
    private LoginType currenttype;

    public static BindPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BindPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject button = c.GetChild("CloseBtn");
        button.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(button);
        control.isGetOldBut = false; //设置不监听Obj的点击事件
        c.GetChild("accountlogin").onClick.Add(AccountLogin);
        c.GetChild("wxlogin").onClick.Add(WXLogin);
        List<TVBtnG> lists = new List<TVBtnG>()
        {
            UIManager.GetInstance().AddTvBtnG(c.GetChild("wxlogin")),
            UIManager.GetInstance().AddTvBtnG(c.GetChild("accountlogin"))
        };
        control.refreshButtonsTable(lists, lists.Count, lists.Count, 1, 0, 0);

        // Any later bind reply calls this instance's BindOver, replacing whatever handler was set
        // before.
        ClientCommand.BindAct = this.BindOver;
        // Shows the current account and character id on two lines.
        c.GetChild("uid").text = NetManager.Account + "\n" + NetManager.character.Id;
    }

    void AccountLogin()
    {
        GSDK.Instance.StartLoginAsnyc((LoginResultInfo result) =>
        {
            ELoginResultStatus status = result.Status;
            if (status != ELoginResultStatus.LoginResultSucc)
            {
                NoticePanel.GetInstance().Refresh("登录失败" + result.Status, false);
                return;
            }
            Debug.Log("手机号登录结果:" + result.AccountInfo.UID);
            int age = result.AccountInfo.ExtraJson["Age"].AsInt;
            Debug.Log("年龄:" + age);
            string channel=string.Empty;
            // Only the two listed channel names add themselves as an extra prefix, giving
            // P_<channel>_<UID>; every other channel gives P_<UID>.
            if (GSDK.Instance.GSDKChannelName == "miTV"|| GSDK.Instance.GSDKChannelName == "leTV")
            {
                channel = GSDK.Instance.GSDKChannelName + "_";
            }
            this.Bind(LoginType.Phone, "P_"+channel + result.AccountInfo.UID,NetManager.AgeToTimeStamp(age));
        });
    }

    void WXLogin()
    {
        // In the Windows editor no SDK login runs; a fixed account name and age 10 are bound
        // directly.
        if (Application.platform == RuntimePlatform.WindowsEditor) //测试用
        {
            this.Bind(LoginType.WX, "wx_18", NetManager.AgeToTimeStamp(10));
            return;
        }
        GSDK.Instance.ChangeWXLoginUUID();
        GSDK.Instance.StartWXLoginWithGUI((WXLoginResultInfo result) =>
        {
            EWXLoginResultStatus status= result.Status;
            if (status != EWXLoginResultStatus.Succ)
            {
                NoticePanel.GetInstance().Refresh("登录失败" + result.Status, false);
                return;
            }
            Debug.Log("微信号登录结果:" + result.wxAccountInfo.AccountID);
            int age = result.wxAccountInfo.ExtraJson["Age"].AsInt;
            Debug.Log("年龄:" + age);
            this.Bind(LoginType.WX, "wx_" + result.wxAccountInfo.AccountID, NetManager.AgeToTimeStamp(age));
        });
    }
    /// <summary>
    /// Sends the request and returns at once; success is known only when BindOver runs. currenttype
    /// is set first so that BindOver can read it.
    /// </summary>
    void Bind(LoginType type, string accoutname,long birthTime)
    {
        this.currenttype = type;
        ChangeAccountRequest req = new ChangeAccountRequest();
        req.Name = accoutname;
        req.BirthTimestamp=birthTime;
        NetManager.Session.ChangeAccount(req);
    }

    void BindOver()
    {
        NetManager.logintype = currenttype;
        // The type is saved as its integer value, so changing the order of LoginType changes how a
        // stored value is read back.
        PlayerPrefs.SetInt("LastLogin", (int)currenttype);
        GameManager.savedata.SetUID("0");
        // Hiding and going back to the start happen only in the notice callback, after the player
        // dismisses it.
        NoticePanel.GetInstance().Refresh("绑定成功\n请重新登录游戏", false,()=> {
            this.Show(false);
            NetManager.BacktoStart();
        });
    }

    override public void Show(bool b)
    {
        // The component is rebuilt whenever it has been disposed, because every hide disposes the
        // panel and unloads its package.
        if (gcom==null||transform==null)
        {
            UIPackage.AddPackage("ui/setting");
            GComponent g1 = UIPackage.CreateObject("setting", "BindPanel").asCom;
            GRoot.inst.AddChild(g1);
            Init(g1);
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
			UIControlG.GetInstance ().closeUI (transform.gameObject);
            // The package is removed on every hide, so the next Show has to add it again above.
            UIPackage.RemovePackage("ui/setting");
            Dispose();
        }
    }
}
