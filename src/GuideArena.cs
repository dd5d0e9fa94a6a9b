/*
 * Arena guide (account.guide[6] 0 -> 1): explains the arena when ArenaPanel opens for the first
 * time. Shown by ArenaPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideArena : GuideBase
{
    private static GuideArena _instance;

    public static GuideArena GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideArena();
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
    /// Index into account.guidestep that the inherited step property reads and writes, so the
    /// choice between the two talks survives a restart partway through.
    /// </summary>
    protected override int slot { get { return 6; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[6] >= 1; } }

    protected override void Step()
    {
        if (step == 0)
        {
            Say("这里是兵营，挑战其他主公可以提升段位。", () => step = 1);
        }
        else
        {
            // The second talk points the hand at the rank shop button. On OK, Finish(6, 1) puts
            // the step back to 0 and sets guide[6] to 1, so guideOver becomes true and Next closes
            // the overlay.
            Say("段位越高，兑换小店的折扣越大。", () => Finish(6, 1), ArenaPanel.GetInstance().RankShopBtn);
        }
    }
}
