// Stand-in for GSDKUnityLib (the pay and sign-in SDK): purchase and order-check requests and results, as GSDKpay and ShopPanel use them.
namespace GSDKUnityLib.Pay
{
    public enum EPayResultStatus
    {
        Success,
        Cancel,
        Failed
    }

    public class PayInfo
    {
        public string PropID { get; set; }
        public int PriceInCurrency { get; set; }
        public string PropName { get; set; }
        public string PropDesc { get; set; }
        public string UserID { get; set; }
        public string ServerID { get; set; }
        public string UserAccount { get; set; }
    }

    public class PayResultInfo
    {
        public EPayResultStatus Status { get; set; }
        public string OrderIDStr { get; set; } = string.Empty;
    }
}

namespace GSDKUnityLib.Pay.CheckOrder
{
    public enum ECheckOrderResultStatus
    {
        OK,
        NotPaid,
        Failed
    }

    public class CheckOrderResultInfo
    {
        public ECheckOrderResultStatus Status { get; set; }
        public string Order { get; set; }
    }
}
