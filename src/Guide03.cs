/*
 * Equipment guide (account.guide[0] 3 -> 4): open a hero, open one of his basic equipment and
 * level it up (free while guide[0] < 4, FixedEquipPanel). The last talk is a NoticePanel; with
 * waitNotice set, NoticePanel calls GameManager.CheckGuide when it closes, which goes on to the
 * next guide. Shown by GameManager.CheckGuide (HeroUpPanel), FixedEquipPanel and HeroPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class Guide03 : GuideBase
{
    private static Guide03 _instance;

    /// <summary>
    /// 等待提示框关闭后继续引导
    /// </summary>
    public bool waitNotice;

    public static Guide03 GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Guide03();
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

    protected override int slot { get { return 4; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[0] >= 4; } }

    protected override bool canStart { get { return GameManager.savedata.account.guide[0] >= 3; } }

    protected override void Step()
    {
        if (FixedEquipPanel.GetInstance().transform != null)
        {
            if (step == 0)
            {
                Go("装备升级可以提升武将属性，点击【升级】。", FixedEquipPanel.GetInstance().button, () =>
                {
                    step = 1;
                    FixedEquipPanel.GetInstance().OnClick();
                });
            }
            else
            {
                Go("升级成功！", null, () =>
                {
                    Finish(0, 4);
                    FixedEquipPanel.GetInstance().Close();
                    waitNotice = true;
                    NoticePanel.GetInstance().Refresh("装备每10级需要消耗材料升星，材料可在征战中获得。");
                });
            }
        }
        else if (HeroPanel.GetInstance().transform != null)
        {
            FixedEquipItem item = HeroPanel.GetInstance().fixedlist[0];
            Go("点击武将的装备。", item.gcom, () =>
            {
                item.OnClick();
                Show(true);
            });
        }
        else
        {
            Go("主公，去武将界面强化装备吧！", MainMenu.GetInstance().gcom.GetChild("HeroBtn"), () => HeroPanel.GetInstance().Open());
        }
    }
}
