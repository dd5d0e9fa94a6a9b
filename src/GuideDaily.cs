/*
 * Daily-challenge guide (account.guide[7] 0 -> 1): explains the daily levels when ChooseDailyPanel
 * opens for the first time. Shown by ChooseDailyPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideDaily : GuideBase
{
    private static GuideDaily _instance;

    public static GuideDaily GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideDaily();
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
    /// Step progress lives in account.guidestep[7], the same index as the completion flag guide[7].
    /// </summary>
    protected override int slot { get { return 7; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[7] >= 1; } }

    protected override void Step()
    {
        if (step == 0)
        {
            // OK sets step to 1. GuideBase.Next then calls Step again, which shows the second talk
            // without closing the overlay.
            Say("过关斩将每天都可以挑战，通过前一难度才能开启下一难度。", () => step = 1);
        }
        else
        {
            // Finish(7, 1) clears the step and marks guide[7] done, so Next hides the guide.
            Say("每个场景每天的挑战次数有限，三星通关后可以扫荡。", () => Finish(7, 1));
        }
    }
}
