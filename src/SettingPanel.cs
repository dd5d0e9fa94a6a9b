/*
 * Runs the settings screen's cloud save: it binds a WeChat account to a server save, uploads
 * progress and opens the list of recoverable saves. Refresh picks one of four c1 states from the
 * local save account and the server archive (0 unbound, 1 bound, 2 no network, 3 the status-4001
 * reply) and rebuilds the TV focus buttons to match. Login and CreateAccount bind the account and
 * then call Refresh. UpdateBtn and Refresh drive UpdateSave, whose server reply feeds back into
 * Refresh or RefreshLastWriteTime. Show builds the panel on first open and tears it down
 * completely on close.
 */
using DG.Tweening;
using FairyGUI;
using GSDKUnityLib;
using GSDKUnityLib.Account.WXLogin;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : GPanelBase
{
    private bool broken;
    private static SettingPanel _instance;
    /// <summary>
    /// Focus-button sets, one per c1 state: btns0 for unbound (bind and description), btns1 for
    /// bound and no-network (upload and description), and btns2 for state 3 (recover only).
    /// Refresh, UpdateSave and NoInternetRefresh each hand one of them to control.
    /// </summary>
    List<TVBtnG> btns0 = new List<TVBtnG>();
    List<TVBtnG> btns1 = new List<TVBtnG>();
    List<TVBtnG> btns2 = new List<TVBtnG>();
    /// <summary>
    /// Seconds since startup, truncated to int, of the last accepted upload click. Starting at -10
    /// lets the very first click pass the 10-second gate in UpdateBtn.
    /// </summary>
    private int lastClickUpdateTime = -10;

    public static SettingPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SettingPanel();
        }
        return _instance;
    }


    private ControlUITVG control;
    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();


        GObject endBtn = c.GetChild("CloseBtn");
        endBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(endBtn);
        control.isGetOldBut = false;
        // Show disposes the panel on close and calls Init again on the next open of the same
        // singleton, so the lists are emptied here to drop buttons from the disposed component.
        btns0.Clear();
        btns1.Clear();
        btns2.Clear();
        btns0.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("SetAccountBtn")));
        btns0.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("desBtn")));
        btns1.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("updateBtn")));
        btns1.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("desBtn")));
        btns2.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("findBackBtn")));
        c.GetChild("SetAccountBtn").onClick.Add(Login);
        c.GetChild("updateBtn").onClick.Add(UpdateBtn);
        c.GetChild("findBackBtn").onClick.Add(GetListBtn);
        c.GetChild("desBtn").onClick.Add(DesBtn);


        Refresh();

    }
    void Update()
    {
    }

    void Refresh()
    {
        // An account string of "0" or a save ID of 0 each counts as not bound, so either one alone
        // sends the panel to the bind state.
        if (GameManager.savedata.account.saveaccount == "0" || GameManager.savedata.account.saveid == 0)
        {
            SetControllerState("c1", 0);
            control.refreshButtonsTable(btns0, btns0.Count, btns0.Count, 0, 0, 0);
        }
        else
        {
            SetControllerState("c1", 1);
            control.refreshButtonsTable(btns1, btns1.Count, btns1.Count, 0, 0, 0);
            gcom.GetChild("accountname").text = "账号ID：" + GameManager.savedata.account.saveaccount;
            // Placeholder until the save time is known; the branch below either fetches the
            // archive or fills in the stored time.
            gcom.GetChild("savetime").text = "???";
            // An archive ID of 0 means ServerSaveData holds no server archive yet, so a silent
            // upload is made and its reply decides the final state.
            if (ServerSaveData.GetInstance().gamearchiving.ID == 0)
            {
                UpdateSave(false);
            }
            else
            {
                RefreshLastWriteTime(true);
            }
        }
    }
    void DesBtn()
    {
        SettingDesPanel.GetInstance().Show(true);
    }
    void UpdateBtn()
    {
        // Cooldown of 10 seconds: a first click at 3.7 s passes (3.7 - (-10) = 13.7) and stores 3;
        // a click at 12.5 s gives 9.5 and only shows the too-fast notice.
        if (Time.realtimeSinceStartup - lastClickUpdateTime >= 10)
        {
            lastClickUpdateTime = (int)Time.realtimeSinceStartup;
            UpdateSave(true);
        }
        else
        {
            NoticePanel.GetInstance().Refresh("点太快拉，请稍后再试", false, null);
        }
    }

    public void GetListBtn()
    {
        // WebGL builds skip the WeChat login and open the save list with a fixed account key.
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            SaveListPanel.GetInstance().Refresh("wx_16");
            return;
        }
        
        //微信切换账号
        GSDK.Instance.ChangeWXLoginUUID();
        // On success the save list is keyed "wx_" plus the WeChat account ID, the same form
        // CreateAccount stores when binding. A ConflictCancel ends quietly, and any other status
        // is reported with its name and numeric value.
        GSDK.Instance.StartWXLoginWithGUI((result) =>
        {
            //回调接口
            switch (result.Status)
            {
                case EWXLoginResultStatus.Succ:
                    {
                        SaveListPanel.GetInstance().Refresh("wx_" + result.wxAccountInfo.AccountID);
                    }
                    break;
                case EWXLoginResultStatus.ConflictCancel:
                    break;
                default:
                    GameManager.GetInstance().NoticeNoInternet("微信登录错误。result.Status:" + result.Status + "  =  " + (int)result.Status);
                    break;
            }
        });
    }
    void RefreshLastWriteTime( bool success)
    {
        // success means a fresh server reply: the time is formatted from the archive and cached in
        // lastWriteTime so that later failures can still show it.
        if (success)
        {
            SetControllerState("noTime", 0);
            DateTime savetime = ServerSaveData.GetInstance().gamearchiving.LastWriteTime;
            lastWriteTime = savetime.ToShortDateString() + " " + savetime.ToShortTimeString();
            gcom.GetChild("savetime").text = "最后保存时间：" + lastWriteTime;
        }
        else if (lastWriteTime != null)
        {
            // After a failed request the cached time is shown again; noTime state 1 is used only
            // when no time has been cached yet.
            SetControllerState("noTime", 0);
            gcom.GetChild("savetime").text = "最后保存时间：" + lastWriteTime;
        }
        else
        {
            SetControllerState("noTime", 1);
        }
    }

    string lastWriteTime;
    void UpdateSave(bool shownotice)
    {
        HttpLoadingPanel.GetInstance().Show(true);
        ServerSaveData.GetInstance().UpdateSaveData((result) =>
        {
            // The callback gets the literal "Error" on a failed request, otherwise a JSON body
            // whose integer status field is 0 on success.
            if (result.Equals("Error"))
            {
                NoInternetRefresh();
                GameManager.GetInstance().NoticeNoInternet();
            }
            else
            {
                JsonData jd = JsonMapper.ToObject(result);
                if ((int)jd["status"] == 0)
                {
                    if (shownotice)
                    {
                        NoticePanel.GetInstance().Refresh("存档成功", false, null);
                    }
                    // Refresh re-reads the account and archive, so the bound state and last save
                    // time are redrawn from the updated data.
                    Refresh();
                }
                else
                {
                    switch ((int)jd["status"])
                    {
                        // Status 4001 switches to c1 state 3 and leaves only the recover button
                        // focusable; here the third argument is 1, where the other states pass the
                        // list length.
                        case 4001:
                            RefreshLastWriteTime(false);
                            SetControllerState("c1", 3);
                            control.refreshButtonsTable(btns2, btns2.Count, 1, 0, 0, 0);
                            break;
                    }
                    // Every nonzero status, 4001 included, shows the text ServerSaveData maps to
                    // it, but only for uploads the user started.
                    if (shownotice)
                    {
                        NoticePanel.GetInstance().Refresh(ServerSaveData.GetInstance().GetNoticeByStatus((int)jd["status"]), false, null);
                    }
                }
            }
        });
    }

    void NoInternetRefresh()
    {
        Debug.Log("NoInternetRefresh");
        // Marks the time as failed, which shows the cached time if one exists, then keeps the
        // bound button set under c1 state 2.
        RefreshLastWriteTime(false);
        SetControllerState("c1", 2);
        control.refreshButtonsTable(btns1, btns1.Count, btns1.Count, 0, 0, 0);
    }

    void Login()
    {
        string accountname = "tester";
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            CreateAccount(accountname);
        }
        {
            //微信登陆
            GSDK.Instance.ChangeWXLoginUUID();
            GSDK.Instance.StartWXLoginWithGUI((result) =>
            {
                //回调接口
                switch (result.Status)
                {
                    case EWXLoginResultStatus.Succ:
                        {
                            // The account name gets the "wx_" prefix before CreateAccount stores
                            // it, matching the key GetListBtn passes to SaveListPanel.
                            accountname = "wx_" + result.wxAccountInfo.AccountID;
                            CreateAccount(accountname);
                        }
                        break;
                    case EWXLoginResultStatus.ConflictCancel:
                        break;
                    default:
                        NoticePanel.GetInstance().Refresh("登录发生错误" + (int)result.Status, false, null);
                        break;
                }
            });
        }
    }

    void CreateAccount(string n)
    {
        // The account name is written to the local save before the server request is sent.
        GameManager.savedata.SetSaveAccount(n);
        ServerSaveData.GetInstance().AddSaveData(result =>
        {
            if (!result.Equals("Error"))
            {
                JsonData jd = JsonMapper.ToObject(result);
                if ((int)jd["status"] == 0)
                {
                    Debug.Log("新建存档结果" + (jd["data"].ToJson()));
                    // On status 0 the returned data becomes the current archive and its ID is
                    // stored as the local save ID, so the next Refresh finds both values set and
                    // shows the bound state.
                    ServerSaveData.GetInstance().gamearchiving.ToGameArchiving(jd["data"]);
                    GameManager.savedata.SetSaveID((int)ServerSaveData.GetInstance().gamearchiving.ID);
                    UIManager.GetInstance().Notice("绑定成功！", 1);
                    Refresh();
                }
                else
                {
                    NoticePanel.GetInstance().Refresh("绑定失败\n" + ServerSaveData.GetInstance().GetNoticeByStatus((int)jd["status"]), false, null);
                }
            }
            else
            {
                GameManager.GetInstance().NoticeNoInternet();
            }
        });
    }

    public override void Show(bool b)
    {
        // The panel is built lazily: on first open, or after a close has disposed it, the package
        // is loaded and Init wires everything again.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/setting");
            GComponent c = UIPackage.CreateObject("setting", "SettingPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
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
            // Closing unloads the UI package and disposes the component, so nothing of this panel
            // remains until the next Show.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/setting");
            Dispose();
        }
    }
}
