/*
 * Lists one DailyItem per daily stage save in the dailylevel package and remembers which stage was
 * clicked last. Init binds save i to child level(i+1), and each click both runs the item's OnClick
 * and stores its index in backIndex. Open plays openAct with key input disabled and re-enables it
 * in OpenOver. OpenByBackType reopens at once on the remembered stage and reopens the detail panel
 * for it.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class ChooseDailyPanel : GPanelBase
{
	List<DailyItem> itemList=new List<DailyItem>();
	ControlUITVG control;
	/// <summary>
	/// Index of the last clicked stage, used by OpenByBackType. It starts at 0 and lives on the
	/// singleton across Dispose.
	/// </summary>
	int backIndex = 0;
	#region 单例
	static ChooseDailyPanel _instance;
	public static ChooseDailyPanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = new ChooseDailyPanel();
		}
		return _instance;
	}
	#endregion
	#region override
	public override void Init(GComponent c)
	{
		base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);

        List<TVBtnG> btnlist = new List<TVBtnG>();
        itemList.Clear();
        for (int i = 0; i < GameManager.savedata.dailyscenesaves.Count; i++)
        {
            DailyItem item = new DailyItem();
            var t = gcom.GetChild("level" + (i + 1));
            item.Init(t.asCom);
            item.Refresh(GameManager.savedata.dailyscenesaves[i], i);
            itemList.Add(item);
            btnlist.Add(UIManager.GetInstance().AddTvBtnG(t));
            t.onClick.Add(item.OnClick);
            // The lambda captures the item declared inside the loop, so each button stores its own
            // index.
            t.onClick.Add(() => { backIndex = item.index; });
        }

        control.refreshButtonsTable(btnlist, btnlist.Count, btnlist.Count, 1);
    }

	public override void Show(bool b)
	{
		if (gcom == null || transform == null)
		{
			UIPackage.AddPackage("ui/dailylevel");
			GComponent panel = UIPackage.CreateObject("dailylevel", "DailyLevelPanel").asCom;
			GRoot.inst.AddChild(panel);
			Init(panel);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen();
		}
		base.Show(b);
		if (b)
		{
			MainMenu.GetInstance().gcom.visible = false;
		}
		else
		{
			UIControlG.GetInstance().closeUI(transform.gameObject);
			UIPackage.RemovePackage("ui/dailylevel");
			Dispose();
		}
	}
	#endregion

	public void Refresh()
	{
		for(int i = 0; i < itemList.Count; i++)
		{
			itemList[i].Refresh();
		}
	}

    public void OpenByBackType()
    {
        Show(true);
        gcom.GetTransition("openImme").Play();
        UIControlG.GetInstance().addUI(this);


        // ChangeChooseBtn receives backIndex plus one, and the detail panel is refreshed with that
        // item's save.
        control.ChangeChooseBtn(backIndex + 1);
        DailyLevelDetailPanel.GetInstance().Refresh(itemList[backIndex].mapSave);
        DailyLevelDetailPanel.GetInstance().OpenByBackType();
    }

	public void Open()
	{
		Show(true);
		UIControlG.CanResponseKeyControlUITV = false;
		// Key control stays off until openAct finishes and OpenOver runs.
		gcom.GetTransition("openAct").Play(OpenOver);
	}

	void CheckGuide()
	{
		// When guide flag 7 is still zero, the daily guide is shown after opening.
		if(GameManager.savedata.account.guide[7]==0)
		{
			GuideDaily.GetInstance().Show(true);
		}
	}

	void OpenOver()
	{
		UIControlG.CanResponseKeyControlUITV = true;
		UIControlG.GetInstance().addUI(this);
		CheckGuide();
	}
}
