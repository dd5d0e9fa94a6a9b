/*
 * Builds the arena rules screen, showing each tier's icon, colored name and shop discount from
 * rank data. Init fills six rows from every third rank ID and a seventh row from rank 19, once per
 * created component. Show only registers the panel, or closes and disposes it.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 城墙-竞技场说明面板
/// </summary>
public class RankNotePanel : GPanelBase
{
    private static RankNotePanel _instance;
    private ControlUITVG control;
    private MonoComponent mono;
    private GComponent des;
    public string[] colors = new string[] { "#7A491B", "#5F9DE8", "#F07878", "#FCA160", "#1A6FD7", "#F648FC", "#FF9C00" };
    public RankNotePanel() : base()
    {
    }

    public static RankNotePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new RankNotePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtnG = c.GetChild("CloseBtn");
        closeBtnG.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtnG);

        mono = gcom.displayObject.gameObject.AddComponent<MonoComponent>();

        //刷新说明数据
        des = gcom.GetChild("scaler").asCom.GetChild("des").asCom;

        // Row i uses rank i*3 (3, 6, up to 18) and colors[i - 1].
        for (int i = 1; i <= 6; i++)
        {
            RankInfo rank = GameManager.localdata.GetRankInfo(i * 3);

            // Keeps the text before the first 'I' and appends "III-I", so a name such as "GoldIII"
            // is shown as "GoldIII-I".
            string[] grandnamesplits = rank.name.Split('I');
            des.GetChild("level" + i).text = "[color=" + colors[i - 1] + "]" + grandnamesplits[0] + "III-I[/color]";
            des.GetChild("level" + i).icon = "ui://Lib/" + rank.icon;
            des.GetChild("level" + i).asCom.GetChild("icon2").icon = "ui://Lib/" + rank.icon;
            // discount is divided by 10 for display, so 85 becomes 8.5 followed by 折.
            des.GetChild("level" + i).asCom.GetChild("disCount").text = "[color=" + colors[i - 1] + "]" + rank.discount / 10f + "折[/color]";
        }

        RankInfo rank19 = GameManager.localdata.GetRankInfo(19);
        // The last row shows rank 19's full name in #FF9C00, the same color as colors[6].
        des.GetChild("level7").text = "[color=#FF9C00]" + rank19.name + "[/color]";
        des.GetChild("level7").asCom.GetChild("icon2").icon = "ui://Lib/" + rank19.icon;
        des.GetChild("level7").icon = "ui://Lib/" + rank19.icon;
        des.GetChild("level7").asCom.GetChild("disCount").text = "[color=#FF9C00]" + rank19.discount / 10f + "折[/color]";
    }

    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            // Like ChooseEnemyPanel, this creates the component from the arena package without
            // adding the package.
            GComponent go = UIPackage.CreateObject("arena", "RankNotePanel").asCom;
            GRoot.inst.AddChild(go);
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            Dispose();
        }
    }
}
