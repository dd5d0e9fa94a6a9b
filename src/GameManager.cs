/*
 * 场景0上的游戏管理器:持有存档(savedata)和配置表(localdata)、全局开关和各处共用的计算。
 * Start里完成启动:渠道、平台配置、支付、GameConfig、读表再读档、http、网络,然后显示开始界面。
 * 按功能分在 GameManager.Hero / Reward / Shop / Country 几个文件里。
 */
using System;
using System.Collections.Generic;
using GSDKUnityLib;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// These are static, so the partial files and the guides reach the save and the tables without
    /// a GameManager reference.
    /// </summary>
    public static SaveData savedata;
    public static LocalData localdata;
    public static string deviceID;
    //布阵按钮(界面顺序)对应的站位
    public static int[] selfpos = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
    /// <summary>
    /// The enemy order is the same 1 to 9 layout as selfpos.
    /// </summary>
    public static int[] enemypos = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

    public GameNetType gamenettype = GameNetType.NONE;
    public GameType gameType;
    public bool itempay;        //道具付费版本(界面的gametype控制器)
    public bool cantouch;       //可以手机操作
    public bool skiploading;    //跳过加载等待
    public BackMainType backtype;
    public bool countryLevelUp; //攻城战中主公府升级了,战斗结束回来后再弹出升级界面
    public int MaxPower = 100;
    public int MaxLevelChallengeTimes = 3;
    public int HeroMaxLevel = 100;
    public int powerOnce = 6;   //小关卡每次消耗体力

    private GameConfig config;
    private static GameManager _instance;

    /// <summary>
    /// This returns null until Awake has run.
    /// </summary>
    public static GameManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    //启动:localdata必须在savedata.Init之前读好
    void Start()
    {
        Debug.Log("渠道:" + GSDK.Instance.GSDKChannelName + " 版本:" + GSDK.Instance.PackageVersionName);
        config = Resources.Load<GameConfig>("GameConfig");
        gameType = config.gameType;
        cantouch = config.touchable;
        PlatformConfig.Init("PlatformConfig");
        GSDKpay.GetInstance().Init();
        // deviceID is the machine name.
        deviceID = Environment.MachineName;
        localdata = new LocalData();
        localdata.Init();
        savedata = new SaveData();
        savedata.Init(false);
        testHttp.GetInstance().Init();
        NetManager.Init();
        // The start panel opens last, once config, tables, save and network are all set up.
        StartPanel.GetInstance().Show(true);
    }

    //进入游戏前检查是否跳过引导:GameConfig勾了skipguide或昵称是PlatformConfig.skipguideName时所有引导记为完成
    public void CheckSkip()
    {
        string name = PlatformConfig.GetInstance().skipguideName;
        // Each guide value is only raised to its finished value, never lowered. The loop stops at
        // the shorter of the two lengths, so a short guide list is left as it is.
        if (config.skipguide || (!string.IsNullOrEmpty(name) && savedata.account.nickname == name))
        {
            //各引导完成时的guide值:0主线 1战车 3倍速和自动 6竞技场 7过关斩将 8主公府 9争夺
            int[] over = { 5, 2, 0, 1, 0, 0, 1, 1, 3, 1 };
            for (int i = 0; i < over.Length && i < savedata.account.guide.Count; i++)
            {
                if (savedata.account.guide[i] < over[i])
                {
                    savedata.SetGuide(i, over[i]);
                }
            }
        }
    }

    //按存档的引导进度开始下一段引导,开始了返回true
    //主线Guide01/02/03/GuideTreasure依次进行,战车引导在战车解锁后开始(先弹解锁提示)
    public bool CheckGuide()
    {
        // The guides are tried in order, and the first one that isn't over and starts with Begin
        // wins. Later guides are not tried in the same call.
        GuideBase[] guides = { Guide01.GetInstance(), Guide02.GetInstance(), Guide03.GetInstance(), GuideTreasure.GetInstance() };
        foreach (GuideBase guide in guides)
        {
            if (!guide.guideOver && guide.Begin())
            {
                return true;
            }
        }
        if (!GuideSpecial.GetInstance().guideOver && IsUnlock(UnlockModelType.SpecialHero))
        {
            // guide[1] at 0 means the special hero guide hasn't started. The unlock panel is shown
            // first, and Begin runs as its callback.
            if (savedata.account.guide[1] == 0)
            {
                UnlockModelPanel.GetInstance().Unlock(UnlockModelType.SpecialHero, () => GuideSpecial.GetInstance().Begin());
                return true;
            }
            return GuideSpecial.GetInstance().Begin();
        }
        return false;
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void NoticeNoInternet(string msg = "网络连接失败,请检查网络后重试")
    {
        NoticePanel.GetInstance().Refresh(msg, false);
    }

    //数字转中文,如12为"十二"
    public string GetNumText(int num)
    {
        // Numbers 10 to 19 drop the leading digit, so 15 gives "十五" and 20 gives "二十". A zero ones
        // digit is left out, and 100 or more is written in digits.
        string[] nums = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
        if (num < 10)
        {
            return nums[num];
        }
        if (num < 100)
        {
            return (num < 20 ? string.Empty : nums[num / 10]) + "十" + (num % 10 == 0 ? string.Empty : nums[num % 10]);
        }
        return num.ToString();
    }

    //解锁条件:通关这些关卡(关卡id)后开启
    private static readonly int[] unlockModelLevel = { 9 };
    /// <summary>
    /// These arrays are indexed by casting the enum, so each array needs an entry for every value
    /// of its enum. The unlock stage counts as cleared once its saved star is above 0.
    /// </summary>
    private static readonly int[] unlockBuildingLevel = { 3 };
    private static readonly string[] unlockModelName = { "攻城器械" };
    private static readonly string[] unlockBuildingName = { "过关斩将" };

    public bool IsUnlock(UnlockModelType model)
    {
        return savedata.GetLevelSave(unlockModelLevel[(int)model]).star > 0;
    }

    public bool IsUnlock(UnlockBuildingType building)
    {
        return savedata.GetLevelSave(unlockBuildingLevel[(int)building]).star > 0;
    }

    //解锁条件的提示,b为true时说建筑building,否则说模块model
    public string GetUnlockTips(UnlockModelType model, UnlockBuildingType building, bool b)
    {
        int level = b ? unlockBuildingLevel[(int)building] : unlockModelLevel[(int)model];
        return "通关" + localdata.GetLevelInfo(level).name + "后开启" + (b ? unlockBuildingName[(int)building] : unlockModelName[(int)model]);
    }

    //从pool中随机取count个,取完一轮再重复
    private List<T> RandomPick<T>(List<T> pool, int count)
    {
        // rest is refilled from pool whenever it is empty, so nothing repeats within a round. For
        // example, pool 3 and count 5 gives 3 distinct items and then 2 more from a fresh round.
        // An empty pool ends the loop at once.
        List<T> rest = new List<T>();
        List<T> list = new List<T>();
        for (int i = 0; i < count && pool.Count > 0; i++)
        {
            if (rest.Count == 0)
            {
                rest.AddRange(pool);
            }
            int index = UnityEngine.Random.Range(0, rest.Count);
            list.Add(rest[index]);
            rest.RemoveAt(index);
        }
        return list;
    }
}
