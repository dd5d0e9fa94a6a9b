/*
 * Forge guide (account.guide[0] 4 -> 5): the free forge draw in TreasurePanel (divine weapon 8),
 * then wearing it on a hero and levelling it in EquipPanel. Shown by GameManager.CheckGuide
 * (TreasurePanel, ShowPubPanel, DirChoosePanel, UnlockFatePanel), EquipPanel and HeroPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideTreasure : GuideBase
{
    /// <summary>
    /// Id of the divine weapon this guide follows; every branch of Step keys on
    /// GetEquipSave(EQUIP).
    /// </summary>
    private const int EQUIP = 8;
    private static GuideTreasure _instance;

    public static GuideTreasure GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideTreasure();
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

    /// <summary>
    /// The step is kept in guidestep[5], but start and end are read from guide[0]. Because canStart
    /// needs 4 or more and guideOver needs 5 or more, the guide runs only while guide[0] is exactly
    /// 4.
    /// </summary>
    protected override int slot { get { return 5; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[0] >= 5; } }

    protected override bool canStart { get { return GameManager.savedata.account.guide[0] >= 4; } }

    protected override void Step()
    {
        // The checks run in a fixed order and the first match picks the step: no weapon yet,
        // EquipPanel open, weapon not worn (host 0), ChangeEquipPanel open, HeroPanel open,
        // otherwise the hero button.
        EquipSave equip = GameManager.savedata.GetEquipSave(EQUIP);
        if (equip == null)
        {
            if (TreasurePanel.GetInstance().transform == null)
            {
                Go("主公，去铁匠铺打造神兵吧！", MainMenu.GetInstance().gcom.GetChild("TreasureBtn"), () => TreasurePanel.GetInstance().Show(true));
            }
            else
            {
                Go("首次元宝打造免费，点击打造！", TreasurePanel.GetInstance().diamondBtn, () => TreasurePanel.GetInstance().diamondBuy(true));
            }
        }
        else if (EquipPanel.GetInstance().transform != null)
        {
            if (step == 0)
            {
                Go("消耗材料可以升级神兵。", EquipPanel.GetInstance().button, () =>
                {
                    // The level is read before OnClick so the two can be compared. Example: lv 1
                    // becoming 2 moves to step 1; an unchanged lv keeps step 0.
                    int lv = equip.lv;
                    EquipPanel.GetInstance().OnClick();
                    //材料不足时没有升级,下次还从这一步开始
                    if (equip.lv > lv)
                    {
                        step = 1;
                    }
                });
            }
            else
            {
                Say("神兵升级成功，武将更强了！", () =>
                {
                    Finish(0, 5);
                    // Finish makes guideOver true before EquipPanel closes. After that,
                    // GuideBase.Show turns any Show(true) into false.
                    EquipPanel.GetInstance().Close();
                });
            }
        }
        else if (equip.host == 0)
        {
            if (HeroPanel.GetInstance().transform == null)
            {
                Go("把神兵交给武将吧！", MainMenu.GetInstance().gcom.GetChild("HeroBtn"), () =>
                {
                    if (TreasurePanel.GetInstance().transform != null)
                    {
                        TreasurePanel.GetInstance().Close();
                    }
                    HeroPanel.GetInstance().Open();
                });
            }
            else
            {
                Go("点击神兵栏，装备新神兵。", HeroPanel.GetInstance().equipBtn, () =>
                {
                    // Show(true) brings back the overlay that Go hid and picks the step again from
                    // the panels now open.
                    HeroPanel.GetInstance().EquipBtn();
                    Show(true);
                });
            }
        }
        else if (ChangeEquipPanel.GetInstance().transform != null)
        {
            Go("选择神兵。", null, () =>
            {
                ChangeEquipPanel.GetInstance().changeClick(equip);
                // If changing the weapon opened UnlockFatePanel, the guide stays hidden here; that
                // panel is one of the screens that shows it again through CheckGuide.
                if (UnlockFatePanel.GetInstance().transform == null)
                {
                    Show(true);
                }
            });
        }
        else if (HeroPanel.GetInstance().transform != null)
        {
            Go("点击神兵，升级神兵。", HeroPanel.GetInstance().equipBtn, () =>
            {
                // EquipPanel is opened for this weapon directly. Show(true) then finds EquipPanel
                // open and reaches the upgrade talk while step is 0.
                EquipPanel.GetInstance().Refresh(equip);
                Show(true);
            });
        }
        else
        {
            // Fallback when a weapon exists but neither EquipPanel, HeroPanel nor ChangeEquipPanel
            // is open and the weapon has a host.
            Go("去武将界面查看神兵。", MainMenu.GetInstance().gcom.GetChild("HeroBtn"), () => HeroPanel.GetInstance().Open());
        }
    }
}
