/*
 * One training slot of TrainPanel (child pos1..pos4): locked (no TrainSave), empty, or training a
 * hero towards targetlv with the time left. A click opens TrainDetailPanel for the slot.
 */
using System;
using FairyGUI;
using UnityEngine;

public class TrainPos : GPanelBase
{
    /// <summary>
    /// Slot number starting at 1; it is the key for GetTrainSave and matches the child name
    /// pos1..pos4.
    /// </summary>
    public int index;
    public TrainSave trainsave;
    public TVBtnG tvbtn;

    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        c.onClick.Add(OnClick);
    }

    public void Refresh()
    {
        // The save is read again on every Refresh, and OnClick uses whatever the last Refresh
        // found.
        trainsave = GameManager.savedata.GetTrainSave(index);
        if (trainsave == null)
        {
            // On controller c1, page 2 is locked, page 0 is empty and page 1 is training.
            SetControllerState("c1", 2);
            return;
        }
        if (trainsave.heroid <= 0)
        {
            SetControllerState("c1", 0);
            gcom.text = "空闲";
            return;
        }
        SetControllerState("c1", 1);
        HeroSave hero = GameManager.savedata.GetHeroSave(trainsave.heroid);
        HeroInfo info = hero.GetInfo();
        gcom.text = info.name;
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        // The int value of the quality picks the page, so it must be a valid page index of
        // "quality".
        SetControllerState("quality", (int)info.quality);
        gcom.GetChild("lv").text = "LV." + hero.lv + "→" + trainsave.targetlv;
        gcom.GetChild("time").text = TrainDetailPanel.GetTimeText(trainsave);
    }

    private void OnClick()
    {
        if (trainsave == null)
        {
            // A slot with no TrainSave only shows a notice.
            NoticePanel.GetInstance().Refresh("训练位未开启", false);
        }
        else
        {
            TrainDetailPanel.GetInstance().Open(trainsave);
        }
    }
}
