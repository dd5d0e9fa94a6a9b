/*
 * A ScriptableObject asset of per-channel behaviour lists, each holding channel names. Each static
 * is-check reports whether GSDK's current channel name appears in the matching list. Init loads
 * the asset from Resources and must run before any is-check, because those read _instance directly
 * rather than through GetInstance. isShowWeixinCode inverts its list: channels that are absent
 * from it show the code.
 */
using GSDKUnityLib;
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PlatformConfig : ScriptableObject
{
    private static PlatformConfig _instance;

    [HeaderAttribute("单机礼包码渠道列表")]
    public List<string> localgiftcodeList = new List<string>();

    [HeaderAttribute("支付二次确认在取消")]
    public List<string> paydefaultnoList = new List<string>();

    [HeaderAttribute("只响应抬起事件列表")]
    public List<string> onlykeyupList = new List<string>();

    [HeaderAttribute("支付前风险提示")]
    public List<string> paywarningList = new List<string>();

    [HeaderAttribute("内网渠道以外的二维码隐藏")]
    public List<string> weixincodehideList = new List<string>();

    [HeaderAttribute("内网渠道以外的不需要存档的")]
    public List<string> dontserversaveList = new List<string>();

    [HeaderAttribute("退出游戏默认在取消上")]
    public List<string> quitdefaultnoList = new List<string>();
    
    [HeaderAttribute("1元测试码")]
    public string paytest1Str =string.Empty;
    
    [HeaderAttribute("1分测试码")]
    public string paytest2Str =string.Empty;

    [HeaderAttribute("跳过教程名字")]
    public string skipguideName =string.Empty;
    
    public static PlatformConfig GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PlatformConfig();
        }
        return _instance;
    }

    public static void Init(string url)
    {
        // Resources.Load returns null when no PlatformConfig asset exists at url, which leaves
        // _instance null.
        _instance = Resources.Load<PlatformConfig>(url);
    }

    public static bool isLocalGiftCode()
    {
        return _instance.localgiftcodeList.Contains(GSDK.Instance.GSDKChannelName);
    }

    public static bool isNoServerSaveData()
    {
        return _instance.dontserversaveList.Contains(GSDK.Instance.GSDKChannelName);
    }

    public static bool isPayDefaultNo()
    {
        return _instance.paydefaultnoList.Contains(GSDK.Instance.GSDKChannelName);
    }

    public static bool isOnlyKeyUp()
    {
        return _instance.onlykeyupList.Contains(GSDK.Instance.GSDKChannelName);
    }


    public static bool isPayWarning()
    {
        return _instance.paywarningList.Contains(GSDK.Instance.GSDKChannelName);
    }

    public static bool isShowWeixinCode()
    {
        // The result is true for every channel that is not listed, including when the list is
        // empty.
        return !_instance.weixincodehideList.Contains(GSDK.Instance.GSDKChannelName);
    }

    public static bool isQuitDefaultNo()
    {
        return _instance.quitdefaultnoList.Contains(GSDK.Instance.GSDKChannelName);
    }

}
