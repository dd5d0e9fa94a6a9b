/*
 * Lists an account's cloud saves. Refresh shows the panel and fetches the server's restore
 * configuration for the account; only on a zero status does it go on to RefreshList. RefreshList
 * loads the save list, builds one SaveListIcon per entry, sorts them, then creates and fills a
 * record component for each. Both requests hide the panel on a non-zero status or a network
 * failure, and a network failure also shows a no-connection notice. Hiding disposes the panel.
 */
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;

public class SaveListPanel : GPanelBase
{
    private ControlUITVG control;
    private GList listui;
    private List<SaveListIcon> savelisticonlist = new List<SaveListIcon>();

    private static SaveListPanel _instance;
    public static SaveListPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new SaveListPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject button = c.GetChild("CloseBtn");
        button.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(button);
        listui = c.GetChild("n2").asList;
    }
    public override void Dispose()
    {
        base.Dispose();
        savelisticonlist.Clear();
    }

    public void chooseItem(int pos,bool anim)
    {
        // setFirst is passed as true, so the target row is placed first in the view.
        listui.ScrollToView(pos-1,anim,true);

    }
    public void Refresh(string saveaccount)
    {
        Show(true);
        gcom.GetChild("accountname").text = "账户名:"+saveaccount;
        gcom.GetChild("note").text = "...";
        // Rows read ServerSaveData's conf when they refresh, and the list is loaded only after
        // this request succeeds.
        ServerSaveData.GetInstance().GetConfiguration(saveaccount, (result) => {
            if (!result.Equals("Error"))
            {
                JsonData totaljson = JsonMapper.ToObject(result);
                if ((int)totaljson["status"] == 0)
                {
                    RefreshList(saveaccount);
                }
                else
                {
                    Show(false);
                }
            }else
            {
                Show(false);
                GameManager.GetInstance().NoticeNoInternet();
            }
        });


    }
    public void RefreshList(string saveaccount)
    {
        List<TVBtnG> btns = new List<TVBtnG>();
        ServerSaveData.GetInstance().LoadList(saveaccount, (result) => {
            if (!result.Equals("Error"))
            {
                JsonData totaljson = JsonMapper.ToObject(result);
                if ((int)totaljson["status"] == 0)
                {
                    List<SaveListIcon> icons = new List<SaveListIcon>();
                    // An account with no saves shows note2 and adds no rows, so the count line
                    // reads zero.
                    if (totaljson["data"].Count == 0)
                    {
                        Debug.Log("帐号" + saveaccount + "没有存档");
                        gcom.GetChild("note2").visible = true;
                    }
                    else
                    {
                        gcom.GetChild("note2").visible = false;
                        for (int i = 0; i < totaljson["data"].Count; i++)
                        {
                            SaveListIcon item = new SaveListIcon();
                            icons.Add(item);
                            GameArchiving ga = new GameArchiving();
                            ga.ToGameArchiving(totaljson["data"][i]);
                            item.gamearchiving = ga;
                            // A save counts as same-device when its device field equals this
                            // device's id. The flag is set before sorting because the comparer
                            // orders by it.
                            if (totaljson["data"][i]["device"].ToString() == GameManager.deviceID)
                            {
                                item.isSameDevice = true;
                            }
                        }
                        // Sorting happens before any component is created, so rows appear in
                        // sorted order, with saves from this device first.
                        icons.Sort(new SaveListIconComparor());
                        for (int i = 0; i < icons.Count; i++)
                        {
                            GObject g = UIPackage.CreateObject("setting", "record");
                            GObject g1 =listui.AddChild(g);
                            // Icon i is bound to the child at position i, which matches the new
                            // record only if the list held no children before this refresh.
                            icons[i].Init(listui.GetChildAt(i).asCom);
                            icons[i].Refresh(i + 1);
                            btns.Add(icons[i].tvbtnG);
                        }

                    }
                    gcom.GetChild("note").text= "云存档数量:"+ icons.Count;
                }
                else {
                    Show(false);
                }
                control.refreshButtonsTable(btns, btns.Count, 1, btns.Count, 0, 0);
                // More than four rows switch controller c1 to page 1.
                if (btns.Count > 4)
                {
                    SetControllerState("c1", 1);
                }
            }
            else
            {
                Show(false);
                GameManager.GetInstance().NoticeNoInternet();
            }
        });

    }


    public void Ceshi()
    {
        Debug.Log(listui.GetChildAt(0).asCom.width); ;
    }

    override public void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/setting");
            GComponent g1 = UIPackage.CreateObject("setting", "SaveListPanel").asCom;
            GRoot.inst.AddChild(g1);
            Init(g1);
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
			UIControlG.GetInstance ().closeUI (transform.gameObject);
            // The setting package is kept loaded while SettingPanel still has a transform.
            if (SettingPanel.GetInstance().transform == null)
            {
                UIPackage.RemovePackage("ui/setting");
            }
            Dispose();
        }
    }
}
