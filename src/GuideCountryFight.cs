/*
 * Territory-war guide (account.guide[9] 0 -> 1): explains the war map when CountryFightPanel first
 * opens (CountryPanel sets UIControlG.IsOnGuideControl for it), shows the box rewards in
 * GuideRewardDetailPanel, whose button shows this guide again, and hands control back. Shown by
 * CloudPanel and GuideRewardDetailPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideCountryFight : GuideBase
{
    private static GuideCountryFight _instance;

    public static GuideCountryFight GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideCountryFight();
        }
        return _instance;
    }

    public static void DisposeSelf()
    {
        if (_instance != null)
        {
            _instance.Dispose();
            _instance = null;
        }
    }

    protected override int slot { get { return 9; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[9] >= 1; } }

    protected override void Step()
    {
        if (step == 0)
        {
            Say("这里是争夺地图，攻占城池可以掠夺铜钱和体力。", () => step = 1);
        }
        else if (step == 1)
        {
            Go("攻占城池达到一定数量，可以开启宝箱。", null, () =>
            {
                step = 2;
                GuideRewardDetailPanel.GetInstance().Show(true);
            });
        }
        else
        {
            Say("选择一座城池发起进攻吧！", () =>
            {
                Finish(9, 1);
                UIControlG.IsOnGuideControl = false;
            });
        }
    }
}
