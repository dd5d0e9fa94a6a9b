using System;
using UnityEngine;

public class TimeUtil
{
    public static float LoginRealTime;

    /// <summary>
    /// For internet games, returns the server login time plus real seconds since LoginRealTime,
    /// which must be set when loginTimeStamp arrives; otherwise the local clock.
    /// </summary>
    public static DateTime GetNowTime()
    {
        if (GameManager.GetInstance().gamenettype == GameNetType.INTERNET)
        {
            DateTime now = NetManager.ConvertLongToDateTime(NetManager.loginTimeStamp);
            float runningTime = Time.realtimeSinceStartup - LoginRealTime;

            return now.AddSeconds(runningTime);
        }
        else
        {
           return DateTime.Now;
        }
    }
}
