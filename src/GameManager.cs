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
    public static SaveData savedata;
    public static LocalData localdata;
    public static string deviceID;
    //布阵按钮(界面顺序)对应的站位
    public static int[] selfpos = { 1, 2, 3, 4, 5, 6 };
    public static int[] enemypos = { 1, 2, 3, 4, 5, 6 };

    public GameNetType gamenettype = GameNetType.NONE;
    public GameType gameType;
    public bool itempay;        //道具付费版本(界面的gametype控制器)
    public bool cantouch;       //可以手机操作
    public bool skiploading;    //跳过加载等待
    public BackMainType backtype;
    public int MaxPower = 100;
    public int MaxLevelChallengeTimes = 3;
    public int HeroMaxLevel = 100;
    public int powerOnce = 6;   //小关卡每次消耗体力

    private GameConfig config;
    private static GameManager _instance;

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
        deviceID = Environment.MachineName;
        localdata = new LocalData();
        localdata.Init();
        savedata = new SaveData();
        savedata.Init(false);
        testHttp.GetInstance().Init();
        NetManager.Init();
        StartPanel.GetInstance().Show(true);
    }

    //进入游戏前检查是否跳过引导
    public void CheckSkip()
    {
        throw new NotImplementedException();
    }

    //按存档的引导进度开始下一段引导,开始了返回true
    public bool CheckGuide()
    {
        throw new NotImplementedException();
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

    //模块解锁条件的提示
    public string GetUnlockTips(UnlockModelType model, UnlockBuildingType building, bool b)
    {
        throw new NotImplementedException();
    }

    //从pool中随机取count个,取完一轮再重复
    private List<T> RandomPick<T>(List<T> pool, int count)
    {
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
