/*
 * First-run guide (account.guide[0] 0 -> 2): the opening story and its battle, the nickname, then
 * the first campaign stage. guide[0] is 1 once the story part is done; the guide is over at 2,
 * when the first stage has a star. Shown by GameManager.CheckGuide, CloudPanel and LevelDetailPanel.
 */
using System;
using FairyGUI;
using UnityEngine;

public class Guide01 : GuideBase
{
    private static Guide01 _instance;

    public static Guide01 GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Guide01();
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

    protected override int slot { get { return 0; } }

    public override bool guideOver { get { return GameManager.savedata.account.guide[0] >= 2; } }

    protected override void Step()
    {
        SaveData save = GameManager.savedata;
        if (save.account.guide[0] == 0)
        {
            if (step == 0)
            {
                Go("主公，天下大乱，群雄并起……", null, () =>
                {
                    step = 1;
                    StoryPanel.GetInstance().Show(true);
                });
            }
            else if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET && string.IsNullOrEmpty(save.account.nickname))
            {
                Go("主公，请留下尊姓大名。", null, () => NamePanel.GetInstance().Show(true));
            }
            else
            {
                Say("欢迎主公！随我一同征战天下吧！", () => save.SetGuide(0, 1));
            }
            return;
        }
        LevelInfo first = GameManager.localdata.levellist[0];
        LevelSave firstsave = save.GetLevelSave(first.id);
        if (firstsave.star > 0)
        {
            Say("首战告捷！继续征战可获得更多奖励。", () => Finish(0, 2));
        }
        else if (BattlePreviewPanel.GetInstance().transform != null)
        {
            Go("准备就绪，点击【开战】！", BattlePreviewPanel.GetInstance().gcom.GetChild("fightbtn"), () => BattlePreviewPanel.GetInstance().FightBtn());
        }
        else if (LevelDetailPanel.GetInstance().transform != null)
        {
            Go("点击【战斗】，讨伐敌军！", LevelDetailPanel.GetInstance().fightBtn, () => LevelDetailPanel.GetInstance().Fight());
        }
        else if (ChooseLevelPanel.GetInstance().transform != null)
        {
            Go("选择第一个关卡。", null, () => LevelDetailPanel.GetInstance().Refresh(first, firstsave, OpenType.ChooseLevel));
        }
        else
        {
            Go("点击【征战】，开始讨伐敌军。", MainMenu.GetInstance().GetButton("LevelBtn"), () => MainMenu.GetInstance().OpenLevel());
        }
    }
}
