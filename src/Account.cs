/*
 * Holds a player's account state in public fields and turns part of it into a JSON string with
 * LitJson. GetJson reads the fields directly. It joins the three int lists into comma-separated
 * strings and packs rank with rankstar into one value. Callers must fill the lists before calling
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class Account
{
    // 动态属性
    public int coin;
    public int diamond;
    public int accountlv;
    public int power;
    public System.DateTime autoSaveTime;
    public System.DateTime powerRecoverTime;
    public System.DateTime powerRecoverBeginTime;
    public int rank;            // 竞技场排名
    public int rankstar;      
    public int isAIBattling;    // 是否在排位战中   0：表示没有    1：表示有
    public string logindate;
    public string nickname;
    public string uid;
 
    public int freemopupcount;   // 竞技场每天的免费扫荡 和 袁绍霸体扫荡 的次数 公用一个字符串  每天12点刷新置为0     注意：限购：竞技场：2次    军团：3次

    public int rankShopUpdate;     // 竞技场兑换小店 刷新次数消耗  注意：值为：刷新次数
    public int mysteryShopUpdate;   // 神秘小店刷新次数消耗
    public string action;
    public string cdk_uid;
    public string AccountID;
    // 静态属性
    public int saveUnlock;
    public int highestRank;
    // 战力历史最高数值
    public int MaxHistoryFightPower = 0;
    public int saveid;
    public string saveaccount;
    public int oldsaveid;

    /// <summary>
    /// These lists start empty, and GetJson needs each of them to hold at least one element.
    /// </summary>
    public List<int> guide = new List<int>();
    public List<int> guidestep = new List<int>();
    public List<int> teamlist = new List<int>();

    /// <summary>
    /// 获取Json文本
    /// </summary>
    /// <returns></returns>
    public string GetJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["Coin"] = coin;
        jsonData["Diamond"] = diamond;
        // Rank and rankstar share one string; for example, rank 12 and rankstar 3 give "12,3".
        jsonData["Rank"] = rank + "," + rankstar;
        jsonData["Power"] = power;
        jsonData["LoginDate"] = logindate;
        jsonData["NickName"] = nickname;
        string strGuide = string.Empty;
        for (int i = 0; i < guide.Count; i++)
        {
            strGuide += guide[i] + ",";

        }
        // Drops the trailing comma, so [1,4] builds "1,4," and becomes "1,4". On an empty list
        // Length is 0 and Remove(-1) throws ArgumentOutOfRangeException.
        strGuide = strGuide.Remove(strGuide.Length - 1);
        jsonData["Guide"] = strGuide;

        strGuide = string.Empty;
        for (int i = 0; i < guidestep.Count; i++)
        {
            strGuide += guidestep[i] + ",";

        }
        strGuide = strGuide.Remove(strGuide.Length - 1);
        jsonData["GuideStep"] = strGuide;

        string strTeam = string.Empty;
        for (int i = 0; i < teamlist.Count; i++)
        {
            strTeam += teamlist[i] + ",";

        }
        strTeam = strTeam.Remove(strTeam.Length - 1);

        jsonData["Team"] = strTeam;
        jsonData["AccountID"] = AccountID;
        jsonData["Action"] = action;
        // DateTime.ToString() formats with the current culture, so this text depends on the
        // machine's culture settings.
        jsonData["PowerRecoverBeginTime"] = powerRecoverBeginTime.ToString();
        jsonData["PowerRecoverTime"] = powerRecoverTime.ToString();
        jsonData["FreeMopUpCount"] = freemopupcount;
        jsonData["IsAIBattling"] = isAIBattling;
        jsonData["cdk_uid"] = cdk_uid;
        jsonData["HighestRank"] = highestRank;
     
        jsonData["MaxHistoryFightPower"] = MaxHistoryFightPower;
      
        jsonData["RankShopUpdate"] = rankShopUpdate;
        jsonData["MysteryShopUpdate"] = mysteryShopUpdate;
        // Fields not set above, such as accountlv, saveid and autoSaveTime, do not appear in the
        // result.
        return jsonData.ToJson();
    }

}
