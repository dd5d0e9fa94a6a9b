/*
 * First-run guide (account.guide[0] 0 -> 2). While guide[0] is 0, Begin runs the opening without the
 * overlay: the nickname (offline, NamePanel calls GameManager.CheckGuide when it closes), then the
 * story (StoryPanel ends in the story battle); the next CheckGuide (the main menu after that battle)
 * sets guide[0] to 1. Then the overlay leads to the first campaign stage; the guide is over at 2,
 * when that stage has a star. Shown by GameManager.CheckGuide, CloudPanel and LevelDetailPanel.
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

    //本次运行已播放过开场剧情（剧情之后是剧情战斗）
    private bool storyPlayed;

    public override bool Begin()
    {
        SaveData save = GameManager.savedata;
        if (save.account.guide[0] != 0)
        {
            return base.Begin();
        }
        if (GameManager.GetInstance().gamenettype != GameNetType.INTERNET && string.IsNullOrEmpty(save.account.nickname))
        {
            NamePanel.GetInstance().Show(true);
        }
        else if (!storyPlayed)
        {
            storyPlayed = true;
            StoryPanel.GetInstance().Show(true);
        }
        else
        {
            save.SetGuide(0, 1);
            if (MainMenu.GetInstance().transform == null)
            {
                LoadingPanel.GetInstance().LoadingFake(() => MainMenu.GetInstance().Show(true));
            }
            else
            {
                base.Begin();
            }
        }
        return true;
    }

    protected override void Step()
    {
        SaveData save = GameManager.savedata;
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
            Go("点击【征战】，开始讨伐敌军。", MainMenu.GetInstance().gcom.GetChild("LevelBtn"), () => MainMenu.GetInstance().OpenLevel());
        }
    }
}
