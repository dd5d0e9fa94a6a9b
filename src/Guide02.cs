/*
 * Recruit guide (account.guide[0] 2 -> 3): the free diamond recruit in the pub (hero 108), then
 * putting the new hero into the team. Shown by GameManager.CheckGuide (PubPanel, ShowPubPanel,
 * CloudPanel) and by ChooseHeroPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The guide follows the save state on every Step, so it can pick up again on whichever panel
/// happens to be open.
/// </summary>
public class Guide02 : GuideBase
{
    private const int HERO = 108;
    private static Guide02 _instance;

    public static Guide02 GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Guide02();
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

    protected override int slot { get { return 2; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[0] >= 3; } }

    /// <summary>
    /// This guide cannot start until guide[0] has reached 2.
    /// </summary>
    protected override bool canStart { get { return GameManager.savedata.account.guide[0] >= 2; } }

    protected override void Step()
    {
        // Step works from the save each time. If hero 108 isn't owned, the guide leads to the pub.
        // Once IsOnBattle is above 0 for him, the guide finishes with guide[0] at 3. Otherwise the
        // open panel decides the next prompt.
        HeroSave hero = GameManager.savedata.GetHeroSave(HERO);
        if (hero == null)
        {
            if (PubPanel.GetInstance().transform == null)
            {
                Go("主公，去酒馆招募更多武将吧！", MainMenu.GetInstance().gcom.GetChild("PubBtn"), () => PubPanel.GetInstance().Show(true));
            }
            else
            {
                Go("首次元宝招募免费，点击招募！", PubPanel.GetInstance().diamondBtn, () => PubPanel.GetInstance().diamondBuy(true));
            }
        }
        else if (GameManager.savedata.IsOnBattle(HERO) > 0)
        {
            Say("新武将已上阵，战力大增！", () => Finish(0, 3));
        }
        else if (ChooseHeroPanel.GetInstance().transform != null)
        {
            Go("选择新招募的武将。", null, () => ChooseHeroPanel.GetInstance().ClickHero(hero));
        }
        else if (TeamPanel.GetInstance().transform != null)
        {
            Go("点击空位，让新武将上阵。", null, () => TeamPanel.GetInstance().OnClick(EmptyPos()));
        }
        else
        {
            Go("新武将需要上阵才能参战，去布阵吧！", MainMenu.GetInstance().gcom.GetChild("TeamBtn"), () =>
            {
                // The pub is closed before the team panel opens, because the guide may reach this
                // point straight from the pub.
                if (PubPanel.GetInstance().transform != null)
                {
                    PubPanel.GetInstance().Close();
                }
                TeamPanel.GetInstance().Show(true);
                Show(true);
            });
        }
    }

    /// <summary>
    /// 第一个空的武将位置（1-6），全满时为最后一个
    /// </summary>
    private int EmptyPos()
    {
        // The first 6 team entries are checked, and the result is 1-based. For example, a team of
        // 5, 0, and so on returns 2.
        for (int i = 0; i < 6; i++)
        {
            if (GameManager.savedata.account.teamlist[i] <= 0)
            {
                return i + 1;
            }
        }
        return 6;
    }
}
