// Stand-in for GSDKUnityLib (the pay and sign-in SDK): sign-in answers with the account of this machine; a purchase always answers unpaid.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GSDKUnityLib.Account.Information;
using GSDKUnityLib.Account.Login;
using GSDKUnityLib.Account.WXLogin;
using GSDKUnityLib.Pay;
using GSDKUnityLib.Pay.CheckOrder;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

namespace GSDKUnityLib
{
    // Settings (environment): GAME_CHANNEL channel name, GAME_VERSION package version, GAME_ACCOUNT and GAME_AGE
    // the account id and age that phone and WeChat sign-in answer with, GAME_CHECKORDER 1 opens order checks.
    public class GSDK
    {
        // "local" is a channel that src never compares with (unlike dev, andTV, miTV, leTV, konkaTV, cyberTV,
        // HneGameTV, AheGameTV, AheGameTV1, HebeGameTV, QuanoTraTV1) and that PlatformConfig does not list,
        // so it switches on no channel-specific behaviour: the default products, no prefixes, no extra fields.
        private const string DefaultChannel = "local";
        private const string DefaultVersion = "1.0.0";
        private const int DefaultAge = 18;

        // Tests may set these to answer a purchase or an order check; nothing in the game does (they are
        // internal to the Engine assembly and visible to Tests only). Unset, every purchase answers Failed
        // and every order check answers NotPaid.
        internal static Func<PayInfo, EPayResultStatus> PayAnswer;
        internal static Func<string, ECheckOrderResultStatus> CheckOrderAnswer;

        private static GSDK _instance;
        private Action<string> returnCheckOrder;
        private string wxLoginUUID = Guid.NewGuid().ToString();
        private int orderCount;

        public static GSDK Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GSDK();
                }
                return _instance;
            }
        }

        public string GSDKChannelName { get; set; } = Setting("GAME_CHANNEL", DefaultChannel);
        public string PackageVersionName { get; } = Setting("GAME_VERSION", DefaultVersion);

        public bool IsInternalNetworkPlatform() { return false; }
        public bool hasPlatformExitGame() { return false; }
        public bool GetIsOpenCheckOrder() { return Setting("GAME_CHECKORDER", "0") == "1"; }
        public string GetExchangeName() { return "Currency"; }

        // Prices come in fen; the plain currency is the yuan.
        public float GetExchangePrice(float priceInCurrency) { return priceInCurrency / 100f; }

        // With no platform exit dialog the platform agrees at once.
        public void platformExitGame(Action<bool> callback)
        {
            Answer(() => callback(true));
        }

        public void StartLoginAsnyc(Action<LoginResultInfo> callback)
        {
            LoginResultInfo result = new LoginResultInfo();
            result.Status = ELoginResultStatus.LoginResultSucc;
            result.AccountInfo = new AccountInfo();
            result.AccountInfo.UID = SignInAccount();
            result.AccountInfo.ExtraJson = AgeJson();
            Answer(() => callback(result));
        }

        // A new login session for the next WeChat sign-in; this stand-in has one WeChat account, so it answers the same.
        public void ChangeWXLoginUUID()
        {
            this.wxLoginUUID = Guid.NewGuid().ToString();
        }

        public void StartWXLoginWithGUI(Action<WXLoginResultInfo> callback)
        {
            WXLoginResultInfo result = new WXLoginResultInfo();
            result.Status = EWXLoginResultStatus.Succ;
            result.wxAccountInfo = new WXAccountInfo();
            result.wxAccountInfo.AccountID = SignInAccount();
            result.wxAccountInfo.ExtraJson = AgeJson();
            Answer(() => callback(result));
        }

        // No password is kept here, so there is none to restore.
        public void StartRestorePassAsync(Action<RestorePassResultInfo> callback)
        {
            Answer(() => callback(new RestorePassResultInfo()));
        }

        // The order-id callback hears of every order that StartPayAsync opens.
        public void SetReturnCheckOrder(Action<string> callback)
        {
            this.returnCheckOrder = callback;
        }

        public void StartPayAsync(PayInfo info, Action<PayResultInfo> callback)
        {
            PayResultInfo result = new PayResultInfo();
            result.OrderIDStr = "GSDK" + DateTime.Now.ToString("yyyyMMddHHmmss") + (++this.orderCount).ToString("D4");
            result.Status = PayAnswer != null ? PayAnswer(info) : EPayResultStatus.Failed;
            Action<string> orderCallback = this.returnCheckOrder;
            if (orderCallback != null)
            {
                Answer(() => orderCallback(result.OrderIDStr));
            }
            Answer(() => callback(result));
        }

        public void StartCheckOrderAsync(string orderId, Action<CheckOrderResultInfo> callback)
        {
            CheckOrderResultInfo result = new CheckOrderResultInfo();
            result.Order = orderId;
            result.Status = CheckOrderAnswer != null ? CheckOrderAnswer(orderId) : ECheckOrderResultStatus.NotPaid;
            Answer(() => callback(result));
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        private static string SignInAccount()
        {
            return Setting("GAME_ACCOUNT", Environment.UserName);
        }

        private static JSONNode AgeJson()
        {
            JSONNode extra = new JSONNode();
            extra["Age"] = new JSONNode(Setting("GAME_AGE", DefaultAge.ToString()));
            return extra;
        }

        // Answers come like an SDK's, later and on the main thread: in the player loop's next EachFrame steps.
        private static void Answer(Action answer)
        {
            Player.EachFrame(() =>
            {
                answer();
                return false;
            });
        }
    }

    // The SDK's small JSON node: an object indexed by key, or a value read with AsInt.
    public class JSONNode
    {
        private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();
        private readonly string value;

        public JSONNode(string value = null)
        {
            this.value = value;
        }

        public JSONNode this[string key]
        {
            get { return this.items.TryGetValue(key, out JSONNode node) ? node : new JSONNode(); }
            set { this.items[key] = value; }
        }

        public int AsInt
        {
            get { return int.TryParse(this.value, out int number) ? number : 0; }
        }
    }

    public class RestorePassResultInfo
    {
    }
}
