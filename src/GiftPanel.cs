/*
 * Redeems gift codes typed into the panel's input field. Onclick strips newlines and rejects an
 * empty code; in debug builds, two fixed codes switch GSDKpay test payment instead. When
 * PlatformConfig.isLocalGiftCode() holds, UseLocalCode checks the code locally and it maps to
 * fixed rewards. Otherwise a stored or newly generated uid is sent to testHttp to get an account
 * id, creating an account when the lookup returns -1, and SubmitcdKey sends the code with that id
 * to the redeem endpoint. Server results become rewards shown through ShowAllRewardManager, or a
 * notice naming the failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using LitJson;
using System;
using GSDKUnityLib;
using UnityEngine.UI;
public class GiftPanel : GPanelBase
{
    private MonoComponent mono;
    private static GiftPanel _instance;
    /// <summary>
    /// Text field inside the input component textCom. textCom's c1 controller is set to 0 on focus
    /// and back to 1 when focus leaves an empty field.
    /// </summary>
    private GTextInput textField;
    private GComponent textCom;
    /// <summary>
    /// Base of the redeem request; SubmitcdKey appends the id and code query parameters.
    /// </summary>
    private static string cdkurl = "http://gateway.example/api/activecode?";
    public GiftPanel()
    {

    }
    public static GiftPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GiftPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        // Host for the SubmitcdKey coroutine.
        mono = transform.gameObject.AddComponent<MonoComponent>();

        //输入框
        c.GetChild("scaler").asCom.GetChild("giftLeft").asCom.GetChild("Button").onClick.Add(Onclick);
        List<TVBtnG> buttons = new List<TVBtnG>();
        textCom = c.GetChild("scaler").asCom.GetChild("giftLeft").asCom.GetChild("input").asCom;
        textField = textCom.GetChild("title").asTextInput;
        //手动换颜色
        textField.onFocusIn.Add(RefreshColor);
        textField.onFocusOut.Add(RefreshGreyColor);

        // Navigation table: the input (typed INPUT) first, then the submit button.
        buttons.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("scaler").asCom.GetChild("giftLeft").asCom.GetChild("input")));
        buttons[0].btntype = TVBtnG.btnType.INPUT;
        buttons.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("scaler").asCom.GetChild("giftLeft").asCom.GetChild("Button")));

        control.isGetOldBut = false;
        control.refreshButtonsTable(buttons, buttons.Count, 1, 2, 0, 1);
        
    }
    void Onclick()
    {
        // The code is logged, then newlines are removed before the empty check and the submission.
        string code = textField.text;
        Debug.Log(code);
        code = code.Replace("\n", string.Empty);
        if (code != null && code != String.Empty)
        {
            // These debug-only codes set GSDKpay.openTestPay to 16 or 15 and stop without
            // redeeming anything.
            if (Debug.isDebugBuild && code == "paytestopen")
            {
                GSDKpay.openTestPay = 16;
                return;
            }
            else if (Debug.isDebugBuild && code == "paytestopen2")
            {
                GSDKpay.openTestPay = 15;
                return;
            }
        }
        else
        {
            // An empty code shows a notice and sends nothing.
            NoticePanel.GetInstance().Refresh("礼包码不能为空", false, null, false, false, null);
            return;
        }

        //如果是审核服
        if (PlatformConfig.isLocalGiftCode())
        {
            // UseLocalCode receives the field text as typed and returns a reward type. Types 1..6
            // each give one fixed coin or diamond reward, and all but type 3 also add to the pay
            // count; type 4, for example, gives 5000000 coins and AddPayCount(500). Any other
            // value leaves the list empty, which shows the incorrect-code notice.
            int type = GameManager.savedata.UseLocalCode(textField.text);
            List<Reward> rewardlist = new List<Reward>();

            if (type == 1)
            {
                Reward reward = new Reward(RewardType.Coin, 0, 100000);
                rewardlist.Add(reward);
                GameManager.savedata.AddPayCount(10);
            }
            else if (type == 2)
            {
                Reward reward = new Reward(RewardType.Diamond, 0, 100);
                rewardlist.Add(reward);
                GameManager.savedata.AddPayCount(10);
            }
            else if (type == 3)
            {
                Reward reward = new Reward(RewardType.Diamond, 0, 30);
                rewardlist.Add(reward);
            }
            else if (type == 4)
            {
                Reward reward = new Reward(RewardType.Coin, 0, 5000000);
                rewardlist.Add(reward);
                GameManager.savedata.AddPayCount(500);
            }
            else if (type == 5)
            {
                Reward reward = new Reward(RewardType.Diamond, 0, 5000);
                rewardlist.Add(reward);
                GameManager.savedata.AddPayCount(500);
            }
            else if (type == 6)
            {
                Reward reward = new Reward(RewardType.Diamond, 0, 1000);
                rewardlist.Add(reward);
                GameManager.savedata.AddPayCount(100);
            }

            if (rewardlist.Count > 0)
            {
                List<RewardProcess> list = GameManager.GetInstance().ToGetReward(rewardlist);
                ShowAllRewardManager.GetInstance().BeginShow(list);
            }
            else
            {
                NoticePanel.GetInstance().Refresh("礼包码不正确", false, null, false, false, null);
            }

            // Local handling ends here and no request is made.
            return;
        }

        //如果不是审核服
        string uid = Guid.NewGuid().ToString() + string.Empty;
        if (GameManager.savedata.account.cdk_uid != null && GameManager.savedata.account.cdk_uid != string.Empty && GameManager.savedata.account.cdk_uid != "0")
        {
            uid = GameManager.savedata.account.cdk_uid;
        }
        else
        {
            GameManager.savedata.SetCdkUid(uid);
        }

        try
        {
            // getsave looks up the account for uid. The reply counts only when it is not "Error"
            // and staut is 1; an AccountID of "-1" means no account exists yet.
            testHttp.GetInstance().getsave(uid, (JsonData doc) =>
            {
                if (!doc.Equals("Error"))
                {
                    if ((int)doc["staut"] == 1)
                    {
                        if ((string)doc["AccountID"] == "-1")
                        {
                            // Creates the account. A success with an id other than -1 stores it
                            // and submits the code, a staut other than 1 shows a failure notice,
                            // and an id of -1 ends without a message.
                            testHttp.GetInstance().CreateNewCharacter(uid, (JsonData doc1) =>
                           {
                               if (!doc1.Equals("Error"))
                               {
                                   if ((int)doc1["staut"] == 1)
                                   {
                                       string getID = (string)doc1["AccountID"];
                                       if (getID != "-1")
                                       {
                                           GameManager.savedata.SetAccountID(getID);
                                           mono.StartCoroutine(SubmitcdKey(code, getID));
                                       }
                                   }
                                   else
                                   {
                                       NoticePanel.GetInstance().Refresh("兑换失败", false, null, false, false, null);
                                   }
                               }
                               else
                               {
                                   GameManager.GetInstance().NoticeNoInternet();
                               }
                           });
                        }
                        else
                        {
                            // An existing account id is stored, then used to submit the code.
                            string accountid = (string)doc["AccountID"];
                            GameManager.savedata.SetAccountID(accountid);
                            mono.StartCoroutine(SubmitcdKey(code, accountid));
                        }
                    }
                    else
                    {
                        GameManager.GetInstance().NoticeNoInternet();
                    }

                }
                else
                {
                    GameManager.GetInstance().NoticeNoInternet();
                }
            });
        }
        catch (Exception e)
        {
            // Exceptions raised while making this call show a generic error notice and log their
            // message.
            NoticePanel.GetInstance().Refresh("未知错误", false, null, false, false, null);
            Debug.LogError(e.Message);
        }



    }
    IEnumerator SubmitcdKey(string cdkey, string accountid)
    {
        // The code and account id go into the query string unchanged.
        string url = cdkurl + "id=" + accountid + "&code=" + cdkey;
        WWW www = new WWW(url);
        Debug.Log(url);
        yield return www;
        // A transport error disposes the request and shows the no-internet notice.
        if (www.error != null)
        {
            Debug.Log("提交失败" + www.error);
            www.Dispose();
            GameManager.GetInstance().NoticeNoInternet();
        }
        else
        {
            // The text is read before Dispose. The body is JSON with a boolean status.
            string text = www.text;
            www.Dispose();
            JsonData jsonData = LitJson.JsonMapper.ToObject(text);

            Debug.Log("json ：" + jsonData.ToJson());
            bool json_stat = (bool)jsonData["status"];
            if (json_stat)
            {
                // data carries num, gift_type, gift_name and gift_no. gift_name is only logged,
                // and gift_no is used only as the hero id.
                int num = int.Parse(jsonData["data"]["num"].ToString());
                int gift_type = int.Parse(jsonData["data"]["gift_type"].ToString());
                string gift_name = jsonData["data"]["gift_name"].ToString();
                string gift_no = jsonData["data"]["gift_no"].ToString();
                {
                    Debug.Log("领取成功：！num:" + num + " gift_type:" + gift_type + " gift_name:" + gift_name + " gift_no:" + gift_no);

                    List<Reward> rewardlist = new List<Reward>();

                    // gift_type 1 gives coins, 2 diamonds and 4 Power, each num units. Type 3
                    // gives hero gift_no with count num, but only if that hero exists locally and
                    // num is positive. Other types leave the list empty, which is still passed to
                    // ToGetReward and BeginShow.
                    if (gift_type == 1)
                    {
                        Reward reward = new Reward(RewardType.Coin, 0, num);
                        rewardlist.Add(reward);
                    }
                    else if (gift_type == 2)
                    {
                        Reward reward = new Reward(RewardType.Diamond, 0, num);
                        rewardlist.Add(reward);
                    }
                    else if (gift_type == 3)
                    {
                        int heroId;
                        int.TryParse(gift_no, out heroId);
                        if (GameManager.localdata.GetHeroInfo(heroId) != null && num > 0)
                        {
                            Reward reward = new Reward(RewardType.Hero, heroId, num);
                            rewardlist.Add(reward);
                        }
                    }
                    else if (gift_type == 4)
                    {
                        Reward reward = new Reward(RewardType.Power, 0, num);
                        rewardlist.Add(reward);
                    }
                    List<RewardProcess> list = GameManager.GetInstance().ToGetReward(rewardlist);
                    ShowAllRewardManager.GetInstance().BeginShow(list);
                }
            }
            else
            {
                // On failure the numeric code picks the message: 400 no account, 500 bad
                // parameters, 501 wrong code, 502 already used. Any other code, or no code at all,
                // keeps the generic error.
                string mess = "未知错误";
                if (jsonData.Keys.Contains("code"))
                {
                    switch (int.Parse(jsonData["code"].ToString()))
                    {
                        case 400:
                            mess = "账号不存在";
                            break;
                        case 500:
                            mess = "参数错误";
                            break;
                        case 501:
                            mess = "礼包码不正确";
                            break;
                        case 502:
                            mess = "礼包码已使用";
                            break;
                    }
                }

                NoticePanel.GetInstance().Refresh(mess, false, null, false, false, null);
            }
        }

    }
    void RefreshColor()
    {
        // On focus, c1 goes to 0. RefreshGreyColor returns it to 1 only when the field is left
        // empty.
        textCom.GetController("c1").selectedIndex = 0;
    }
    void RefreshGreyColor()
    {
        if (textField.text.Equals(string.Empty))
        {
            textCom.GetController("c1").selectedIndex = 1;
        }
    }

    public override void Show(bool b)
    {
        if(gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/gift");
            GComponent panel = UIPackage.CreateObject("gift", "GiftPanel").asCom;
            GRoot.inst.AddChild(panel);
            Init(panel);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // c1 is set to 1 when isShowWeixinCode() is false or GSDK reports an internal network
            // platform.
            if(!PlatformConfig.isShowWeixinCode() || GSDK.Instance.IsInternalNetworkPlatform())
            {
                SetControllerState("c1", 1);
            }

            // Teardown is done by closeAct. Show(false) itself neither unregisters nor disposes.
            closeAct = DisposeAct;
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            
        }
    }

    /// <summary>
    /// Unregisters from UIControlG, unloads ui/gift and disposes the view; the next Show(true)
    /// rebuilds it.
    /// </summary>
    private void DisposeAct()
    {
        UIControlG.GetInstance().closeUI(transform.gameObject);
        UIPackage.RemovePackage("ui/gift");
        Dispose();
    }

}
