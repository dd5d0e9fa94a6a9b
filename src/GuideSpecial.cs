/*
 * Special-hero guide (account.guide[1]: 0 locked, 1 running, 2 over): the free unlock of special
 * hero 2 in SpecialHeroPanel, then putting it into the team. Shown by GameManager.CheckGuide
 * (CloudPanel, SpecialHeroPanel, UnlockHeroPanel).
 */
using System;
using FairyGUI;
using UnityEngine;

public class GuideSpecial : GuideBase
{
    private static GuideSpecial _instance;

    public static GuideSpecial GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GuideSpecial();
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
    /// This Step never reads the step property. It decides from guide[1], the save of special hero
    /// 2 and the open panels; Finish still resets guidestep[1] to 0.
    /// </summary>
    protected override int slot { get { return 1; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[1] >= 2; } }

    protected override void Step()
    {
        //解锁提示(UnlockModelPanel)之后开始:战车位开放
        if (GameManager.savedata.account.guide[1] == 0)
        {
            // The first time any step runs, the guide is marked as running (guide[1] goes 0 -> 1)
            // before the unlock state is checked.
            GameManager.savedata.SetGuide(1, 1);
        }
        SpecialHeroSave save = GameManager.savedata.GetSpecialHeroSave(2);
        if (save == null)
        {
            if (SpecialHeroPanel.GetInstance().transform == null)
            {
                Go("去看看攻城器械吧！", MainMenu.GetInstance().gcom.GetChild("SpecialBtn"), () => SpecialHeroPanel.GetInstance().Open());
            }
            else
            {
                // The hand points at the second entry of specialHeroList. Go hides the overlay
                // before OnClick runs, so the screens reached from here must show the guide again.
                SpecialHeroUI ui = SpecialHeroPanel.GetInstance().specialHeroList[1];
                Go("这辆攻城器械可以免费解锁，点击解锁。", ui.gcom, () => ui.OnClick());
            }
        }
        else if (!save.on)
        {
            if (TeamPanel.GetInstance().transform == null)
            {
                Go("去布阵让攻城器械上阵吧！", MainMenu.GetInstance().gcom.GetChild("TeamBtn"), () =>
                {
                    if (SpecialHeroPanel.GetInstance().transform != null)
                    {
                        SpecialHeroPanel.GetInstance().Close();
                    }
                    // Show(true) after TeamPanel opens runs Step again. Step now finds TeamPanel
                    // open and moves to the put-on-team talk.
                    TeamPanel.GetInstance().Show(true);
                    Show(true);
                });
            }
            else
            {
                Go("让攻城器械上阵。", null, () =>
                {
                    // Hero 2 is put into the team directly. After RefreshAll, Show(true) runs Step
                    // again, sees save.on is true, and reaches the final talk.
                    GameManager.savedata.SetSpecialHeroOn(2, true);
                    TeamPanel.GetInstance().RefreshAll();
                    Show(true);
                });
            }
        }
        else
        {
            // Finish(1, 2) makes guideOver true, so Next closes the overlay after this talk.
            Say("攻城器械上阵后，会在战斗中轰击敌军！", () => Finish(1, 2));
        }
    }
}
