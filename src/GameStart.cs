//程序入口:像Unity一样搭起场景0,交给播放循环,再从控制台读命令
using System;
using FairyGUI;
using UnityEngine;

public static class GameStart
{
    //选项 --online 联网游戏,默认单机
    private static bool online;

    static void Main(string[] args)
    {
        // The game is online if any argument equals "--online".
        online = Array.IndexOf(args, "--online") >= 0;
        //遥控器焦点:当前界面的选中按钮
        UIConsole.Focus = () =>
        {
            ControlUITVG control = UIControlG.NowShowControlUITV;
            return control != null && control.nowBtn != null ? control.nowBtn.gobj : null;
        };
        // The scene is built before the console starts reading commands.
        Player.Start(BuildScene0);
        Player.RunConsole(Console.In, Console.Out);
    }

    //场景0:主摄像机,和挂着UIManager、AudioManager、GameManager的物体
    private static void BuildScene0()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject obj = new GameObject("GameManager");
        obj.AddComponent<UIManager>();
        obj.AddComponent<AudioSource>().loop = true;
        obj.AddComponent<AudioManager>();
        // The net type is set right after the component is added, based on the online flag.
        obj.AddComponent<GameManager>().gamenettype = online ? GameNetType.INTERNET : GameNetType.NONE;
    }
}
