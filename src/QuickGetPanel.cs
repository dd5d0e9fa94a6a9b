/*
 * "Where to get" for a material: the campaign stages whose rewards include it. Choosing an
 * unlocked stage opens LevelDetailPanel. After that battle the caller (GameManager.backtype
 * Equip or SpecialHero) calls Refresh and OpenByBackType, which focuses the stage chosen last.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class QuickGetPanel : GPanelBase
{
    /// <summary>
    /// Created on the first GetInstance call and reused after that. Hiding the panel disposes its
    /// UI, but this instance is kept.
    /// </summary>
    private static QuickGetPanel _instance;
    private ControlUITVG control;
    private GList levelList;
    /// <summary>
    /// Shows the chosen material's icon and owned count at the top of the panel.
    /// </summary>
    private RewardItem materialItem = new RewardItem();
    /// <summary>
    /// 1-based position, among the buttons Refresh builds, of the last unlocked stage clicked. It
    /// starts at 1.
    /// </summary>
    private int nowBtnIndex = 1;

    public static QuickGetPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new QuickGetPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        // The TV-style button controller is attached to the panel's own game object, and the close
        // button becomes its back button.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        levelList = c.GetChild("levelList").asList;
        materialItem.Init(c.GetChild("item").asCom);
    }

    public void Refresh(MaterialInfo info)
    {
        // Show(true) runs first because on first use it creates and calls Init for the component,
        // so gcom and levelList exist before they are filled.
        Show(true);
        MaterialSave save = GameManager.savedata.GetMaterialSave(info.id);
        materialItem.Refresh(new Reward(RewardType.Material, info.id, save == null ? 0 : save.count), 1);
        gcom.GetChild("title").text = info.name;
        gcom.GetChild("des").text = info.des;
        gcom.GetChild("count").text = "拥有：" + (save == null ? 0 : save.count);

        // The list is rebuilt on every call, so buttons from a previous material are removed.
        levelList.RemoveChildren();
        List<TVBtnG> btns = new List<TVBtnG>();
        for (int i = 0; i < GameManager.localdata.levellist.Count; i++)
        {
            LevelInfo level = GameManager.localdata.levellist[i];
            if (!Drops(level, info.id))
            {
                continue;
            }
            GComponent item = levelList.AddChild(UIPackage.CreateObject("leveldetail", "QuickGetItem")).asCom;
            item.text = level.name;
            // A stage counts as locked when its id is greater than the save's NewLevelID. Locked
            // stages are still listed but only show a notice when clicked.
            bool locked = level.id > GameManager.savedata.NewLevelID;
            item.GetController("lock").selectedIndex = locked ? 1 : 0;
            // Captured per stage, this is the position among the listed stages, not among all
            // levels. If only the 3rd and 7th levels drop the material, the 7th gets index 2.
            int index = btns.Count + 1;
            item.onClick.Add(() =>
            {
                if (locked)
                {
                    NoticePanel.GetInstance().Refresh(level.name + "未解锁", false);
                    return;
                }
                // Only unlocked clicks update nowBtnIndex, so a locked click keeps the previous
                // focus for OpenByBackType.
                nowBtnIndex = index;
                LevelDetailPanel.GetInstance().Refresh(level, GameManager.savedata.GetLevelSave(level.id), OpenType.ChooseLevel);
            });
            btns.Add(UIManager.GetInstance().AddTvBtnG(item));
        }
        // The values stored in nowBtnIndex are 1-based positions in this same btns list.
        control.refreshButtonsTable(btns, btns.Count, 1);
        // Controller c1 goes to page 1 when no stage drops the material and to page 0 otherwise.
        SetControllerState("c1", btns.Count == 0 ? 1 : 0);
    }

    /// <summary>
    /// Any rewardChanceList entry that is a Material with this id counts, whatever its chance.
    /// </summary>
    private bool Drops(LevelInfo level, int materialid)
    {
        for (int i = 0; i < level.rewardChanceList.Count; i++)
        {
            Reward reward = level.rewardChanceList[i].reward;
            if (reward.type == RewardType.Material && reward.id == materialid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 战斗返回后选中上次选择的关卡
    /// </summary>
    public void OpenByBackType()
    {
        // Refresh must have rebuilt the buttons first, since the stored index refers to that list.
        control.ChangeChooseBtn(nowBtnIndex);
    }

    public override void Show(bool b)
    {
        // The UI is built on demand, loading the leveldetail package only if it is not already
        // registered. Hiding disposes the UI, so the next Show builds it again.
        if (gcom == null || transform == null)
        {
            if (UIPackage.GetByName("leveldetail") == null)
            {
                UIPackage.AddPackage("ui/leveldetail");
            }
            GComponent c = UIPackage.CreateObject("leveldetail", "QuickGetPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
