/*
 * One row in the cloud-save list. The list panel sets gamearchiving and isSameDevice, then calls
 * Init and Refresh with the row's index. Refresh writes the character name, the device, the last
 * write time, both restore counters, and the restores left for this device relation, using the
 * thresholds in ServerSaveData's conf. Clicking opens the detail panel for this row's save;
 * focusing scrolls the list.
 */
using FairyGUI;
using UnityEngine;

public class SaveListIcon : GPanelBase
{
    public GameArchiving gamearchiving;
    public TVBtnG tvbtnG;
    public bool isSameDevice;
    private int index;

    override public void Init(GComponent c)
    {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(gcom);
        gcom.onClick.Add(this.OnClick);
        tvbtnG.tvonchoose = this.OnChoose;
    }
    public void Refresh(int id)
    {
        index = id;
        gcom.GetChild("nickname").text = "角色名：" + gamearchiving.Name;
        gcom.GetChild("devicename").text = gamearchiving.Device;
        gcom.GetChild("time").text = "最后更新时间:" + gamearchiving.LastWriteTime.ToShortDateString()+" "+gamearchiving.LastWriteTime.ToShortTimeString();

        gcom.GetChild("count1").text = "同设备回档次数:" + gamearchiving.SameDeviceAccessTimes;
        gcom.GetChild("count2").text = "不同设备回档次数:" + gamearchiving.DifferentDeviceAccessTimes;
        if (isSameDevice)
        {

            // A threshold of 0 leaves the count text empty. Otherwise the remaining count is the
            // threshold minus the times used, floored at zero; for example, a threshold of 3 with
            // 5 used shows 0.
            if (0 == ServerSaveData.GetInstance().conf.SameDeviceAccessTimesThreshold)
			{
				gcom.GetChild("count").text = string.Empty;
            }else
            {
                int restCount = ServerSaveData.GetInstance().conf.SameDeviceAccessTimesThreshold - gamearchiving.SameDeviceAccessTimes;
                if (restCount < 0)
                    restCount = 0;
                gcom.GetChild("count").text = "剩余找回次数:" + restCount;
            }
        }
        else
        {
            if (0 == ServerSaveData.GetInstance().conf.DifferentDeviceAccessTimesThreshold)
			{
				gcom.GetChild("count").text = string.Empty;
			}else
            {
                int restCount = ServerSaveData.GetInstance().conf.DifferentDeviceAccessTimesThreshold - gamearchiving.DifferentDeviceAccessTimes;
                if (restCount < 0)
                    restCount = 0;
                gcom.GetChild("count").text = "剩余找回次数:" + restCount;
            }
        }
    }
    void OnChoose()
    {
        // Only rows with a positive index ask the list to scroll when focused.
        if (index>0)
        {
            SaveListPanel.GetInstance().chooseItem(index, true);
        }
    }
    void OnClick()
    {
        SaveDetailPanel.GetInstance().Refresh(gamearchiving);
    }
}
