/*
 * Home-base guide (account.guide[8]: 0 collect coins, 1 collect stamina, 2 send a mission, 3
 * over). CountryPanel fills the stores while guide[8] < 3; the guided mission ends in 10 s
 * (MissionDetailPanel.guideSend). Shown by CountryPanel, BuildingPanel, MissionPanel,
 * MissionDetailPanel and ChooseHeroPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideCountry : GuideBase
{
    private static GuideCountry _instance;

    public static GuideCountry GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideCountry();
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
    /// The step index is not read by this guide. Progress is guide[8] itself: the coin and stamina
    /// actions set it to 1 and 2, and Finish sets it to 3.
    /// </summary>
    protected override int slot { get { return 8; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[8] >= 3; } }

    protected override void Step()
    {
        int g = GameManager.savedata.account.guide[8];
        // Values 0 and 1 are the resource steps, and both need BuildingPanel open. If it is
        // closed, the guide first points at the mine button, and BuildingPanel then shows the
        // guide again.
        if (g < 2)
        {
            if (BuildingPanel.GetInstance().isOnVisible())
            {
                if (g == 0)
                {
                    Go("点击领取铜钱。", BuildingPanel.GetInstance().coinBtn, () =>
                    {
                        BuildingPanel.GetInstance().TakeCoin();
                        GameManager.savedata.SetGuide(8, 1);
                        // Go has already hidden the overlay. Show(true) runs Step again with
                        // guide[8] = 1, which now points at the stamina button.
                        Show(true);
                    });
                }
                else
                {
                    Go("再领取体力。", BuildingPanel.GetInstance().powerBtn, () =>
                    {
                        BuildingPanel.GetInstance().TakePower();
                        GameManager.savedata.SetGuide(8, 2);
                        // With guide[8] = 2, the resource branch is skipped on the next Step and
                        // the mission part begins.
                        Show(true);
                    });
                }
            }
            else
            {
                Go("资源建筑会持续产出铜钱和体力，点击【资源】。", CountryPanel.GetInstance().mineBtn, () => BuildingPanel.GetInstance().Open());
            }
            return;
        }
        // 选武将界面开在任务详情之上
        if (ChooseHeroPanel.GetInstance().transform != null && ChooseHeroPanel.GetInstance().btnlist.Count > 0)
        {
            // The Count > 0 check above keeps btnlist[0] in range. The hero save is captured here,
            // so the OK action chooses that hero.
            HeroSave hero = ChooseHeroPanel.GetInstance().btnlist[0].herosave;
            Go("选择一名武将。", ChooseHeroPanel.GetInstance().btnlist[0].gcom, () => ChooseHeroPanel.GetInstance().ClickHero(hero));
        }
        else if (MissionDetailPanel.GetInstance().transform != null)
        {
            MissionStep();
        }
        else if (MissionPanel.GetInstance().IsShow())
        {
            CountryMissionSave save = null;
            // Every mission is scanned and the last one with state above 0 is kept. A null result
            // sends the guide to choosing a mission.
            for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++)
            {
                if (GameManager.savedata.countrymissionsaves[i].state > 0)
                {
                    save = GameManager.savedata.countrymissionsaves[i];
                }
            }
            if (save == null)
            {
                // 引导不限阵营的任务（没有时第一个），已有的武将都能派遣
                save = GameManager.savedata.countrymissionsaves.Find(p => p.GetInfo().heroCamp == Country.All) ?? GameManager.savedata.countrymissionsaves[0];
                Go("选择一个任务，派遣武将执行。", null, () => MissionPanel.GetInstance().OpenMission(save));
            }
            else if (MissionPanel.GetInstance().IsOver(save))
            {
                Go("任务完成，领取奖励！", null, () =>
                {
                    // Finish sets guideOver. From then on, GuideBase.Show turns any later
                    // Show(true) from the mission screens into false.
                    Finish(8, 3);
                    MissionPanel.GetInstance().TakeMission(save);
                });
            }
            else
            {
                // With a null act, OK only hides the overlay. The guide comes back when one of the
                // mission screens shows it again.
                Go("武将正在执行任务，10秒后即可领取奖励。", null, null);
            }
        }
        else
        {
            Go("去派遣武将执行任务吧！", CountryPanel.GetInstance().sendBtn, () =>
            {
                if (BuildingPanel.GetInstance().isOnVisible())
                {
                    // BuildingPanel can still be open from the resource steps, so it is closed
                    // before MissionPanel opens.
                    BuildingPanel.GetInstance().Close();
                }
                MissionPanel.GetInstance().Open();
            });
        }
    }

    private void MissionStep()
    {
        MissionDetailPanel panel = MissionDetailPanel.GetInstance();
        // The slots are walked in order and the walk stops at the first empty one. Slot 0 empty
        // always asks for a hero; a later empty slot asks only while too few heroes are picked.
        // Example: heroCount 2 with [A, empty, empty] gives count 1 < 2, so the hand points at
        // slot 1. With [A, B, empty] the check passes, the loop breaks, and the hand points at the
        // send button.
        for (int i = 0; i < panel.heroiconlist.Count; i++)
        {
            HeroIcon icon = panel.heroiconlist[i];
            if (icon.herosave == null)
            {
                if (i == 0 || !MissionQualified(panel))
                {
                    Go("点击空位，选择武将。", icon.gcom, () => icon.OnClick());
                    return;
                }
                break;
            }
        }
        Go("点击【派遣】，任务10秒后完成。", panel.sureBtn, () => panel.guideSend());
    }

    /// <summary>
    /// 已选武将满足任务要求
    /// </summary>
    private bool MissionQualified(MissionDetailPanel panel)
    {
        // Filled slots are counted across the whole list and compared with heroCount from
        // MissionPanel.nowsave. Equal or more counts as qualified.
        int count = 0;
        for (int i = 0; i < panel.heroiconlist.Count; i++)
        {
            if (panel.heroiconlist[i].herosave != null)
            {
                count++;
            }
        }
        return count >= MissionPanel.GetInstance().nowsave.GetInfo().heroCount;
    }
}
