// Stand-in for GSDKUnityLib (the pay and sign-in SDK): sign-in results, as BindPanel, StartPanel and SettingPanel read them.
namespace GSDKUnityLib.Account.Information
{
    public class AccountInfo
    {
        public string UID { get; set; }
        public JSONNode ExtraJson { get; set; }
    }

    public class WXAccountInfo
    {
        public string AccountID { get; set; }
        public JSONNode ExtraJson { get; set; }
    }
}

namespace GSDKUnityLib.Account.Login
{
    public enum ELoginResultStatus
    {
        LoginResultSucc,
        LoginResultCancel,
        LoginResultFail
    }

    public class LoginResultInfo
    {
        public ELoginResultStatus Status { get; set; }
        public Information.AccountInfo AccountInfo { get; set; }
    }
}

namespace GSDKUnityLib.Account.WXLogin
{
    public enum EWXLoginResultStatus
    {
        Succ,
        Cancel,
        ConflictCancel,
        Fail
    }

    public class WXLoginResultInfo
    {
        public EWXLoginResultStatus Status { get; set; }
        public Information.WXAccountInfo wxAccountInfo { get; set; }
    }
}
