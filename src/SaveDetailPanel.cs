/*
 * Shows the details of one cloud save and restores it on request. Refresh downloads the save for a
 * GameArchiving; only on a zero status does it show the panel and fill the account, rank, map
 * chapter and team slots from the parsed save. The restore button asks for confirmation, downloads
 * the same save again, writes it over the local save, and then calls the server's Mark. When Mark
 * succeeds, the UI is torn down and rebuilt through the loading screen into the main menu. The
 * panel is a lazily created singleton and is disposed on every hide.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

public class SaveDetailPanel : GPanelBase
{
    private static SaveDetailPanel Instance;
    private AccountUI accountUI;
    private RankUI rankUI;
    /// <summary>
    /// The save chosen in the latest Refresh. The restore path reads its account, ID and device, so
    /// Refresh must run before a restore.
    /// </summary>
    private GameArchiving gamearchiving;
    private GObject mapProgress;
    public static SaveDetailPanel GetInstance()
    {
        if (Instance == null)
        {
            Instance = new SaveDetailPanel();
        }
        return Instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control=this.transform.gameObject.AddComponent<ControlUITVG>();
        GObject button = c.GetChild("CloseBtn");
        control.backBtn = UIManager.GetInstance().AddTvBtnG(button);
        button.onClick.Add(Close);

        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("findBackBtn")));
        c.GetChild("findBackBtn").onClick.Add(OnClick);
        control.refreshButtonsTable(btns, btns.Count, 1, 0, 0, 0);

        accountUI = new AccountUI();
        accountUI.Init(gcom.GetChild("account").asCom);

        rankUI = new RankUI();
        rankUI.Init(gcom.GetChild("RankImage").asCom);

        mapProgress = c.GetChild("mapProgress");
    }

    public void Refresh(GameArchiving ga)
    {
        gamearchiving = ga;
        // The callback receives the literal text "Error" on a network failure; any other text is
        // parsed as JSON.
        ServerSaveData.GetInstance().LoadSaveData(gamearchiving, (result) => {
            if (!result.Equals("Error"))
            {
                JsonData totaljson = JsonMapper.ToObject(result);
                // A non-zero status leaves the panel hidden and shows no notice.
                if ((int)totaljson["status"] == 0)
                {
                    Show(true);
                    // The save is nested under data.data as JSON, so it is turned back into text
                    // and parsed a second time.
                    JsonData OutData = totaljson["data"]["data"];
                    JsonData datajson = JsonMapper.ToObject(OutData.ToString());
                    SaveData savedata = GameManager.savedata.GetSaveFromNet(datajson);
                    accountUI.Refresh(savedata);
                    rankUI.Refresh(savedata.account.rank, savedata.account.rankstar,true,-1);
                    mapProgress.text = "征战进度：第" +  GameManager.GetInstance().GetNumText(savedata.NewMapSceneID)+"章";
                    RefreshTeam(savedata);
                }
            }
            else
            {
                GameManager.GetInstance().NoticeNoInternet();
            }
        });
    }

    /// <summary>
    /// Fills nine slots named myheroicon1 to myheroicon9. Slots 1 to 6 follow account.teamlist and
    /// slots 7 to 9 show the special heroes. Page 3 of controller c1 is used for any slot with
    /// nothing to show.
    /// </summary>
    void RefreshTeam(SaveData savedata)
    {
        for (int i = 0; i < 6; i++)
        {
            GObject g = gcom.GetChild("myheroicon" + (i + 1));
            if (i < savedata.account.teamlist.Count)
            {
                g.visible = true;
                // A team entry of zero or less is an empty position. A team list shorter than six
                // also leaves the remaining slots on page 3.
                if (savedata.account.teamlist[i] > 0)
                {
                    HeroSave hero = savedata.GetHeroSave(savedata.account.teamlist[i]);
                    HeroIcon icon = new HeroIcon();
                    icon.Index = i + 1;
                    icon.Init(g.asCom);
                    icon.Refresh(hero);
                    g.asCom.GetController("showName").selectedIndex = 1;
                    g.asCom.GetController("c1").selectedIndex = 0;
                }
                else {
					g.asCom.GetController("c1").selectedIndex = 3;
				}
            }
            else
            {
                g.asCom.GetController("c1").selectedIndex = 3;
            }
        }
        for (int i = 6; i < 9; i++)
        {
            GObject g = gcom.GetChild("myheroicon" + (i + 1));
            // Loop index 6, 7 and 8 asks for special hero 1, 2 and 3, which go into slots 7, 8 and
            // 9.
            SpecialHeroSave heroSave = savedata.GetSpecialHeroSave(i - 5);
            if (heroSave != null && heroSave.on)
            {
                g.asCom.GetController("c1").selectedIndex = 0;
                int heroID = GameManager.GetInstance().GetSpecialHeroID(heroSave.step);
                int lv = heroSave.lv;
                // The quality page is the step plus two, so step 1 selects page 3. The icon comes
                // from hero info 1001, 1002 or 1003 according to the step; any other step leaves
                // the icon unchanged.
                g.asCom.GetController("quality").selectedIndex = heroSave.step+2;
                g.asCom.GetChild("lv").text = "LV."+ lv;
                switch (heroSave.step)
				{
				case 1:
					g.asCom.icon = "ui://Lib/"+GameManager.localdata.GetHeroInfo(1001).icon;
					break;
				case 2:
					g.asCom.icon = "ui://Lib/"+GameManager.localdata.GetHeroInfo(1002).icon;
					break;
				case 3:
					g.asCom.icon = "ui://Lib/"+GameManager.localdata.GetHeroInfo(1003).icon;
					break;
				}
            }
            else
            {
                g.asCom.GetController("c1").selectedIndex = 3;
            }
        }
    }

    /// <summary>
    /// The save is downloaded again at restore time instead of reusing the data shown by Refresh.
    /// </summary>
    void RestoreSaveConnect()
    {
        ServerSaveData.GetInstance().LoadSaveData(gamearchiving, (result) => {
            if (!result.Equals("Error"))
            {
                RestoreSave(result);

            }
            else
            {
                GameManager.GetInstance().NoticeNoInternet();
            }
        });
    }
    /// <summary>
    /// The local save is overwritten before Mark is called, so it stays replaced even when marking
    /// fails or is refused.
    /// </summary>
    void RestoreSave(string result)
    {
        JsonData json_result = JsonMapper.ToObject(result);
        if ((int)json_result["status"] == 0)
        {
            JsonData OutData = json_result["data"]["data"];
            JsonData datajson = JsonMapper.ToObject(OutData.ToString());
            GameManager.savedata.RestoreSave(datajson);
            GameManager.savedata.SetSaveAccount(gamearchiving.Account);
            GameManager.savedata.SetSaveID((int)gamearchiving.ID);
            ServerSaveData.GetInstance().Mark((markresult) =>
            {
                if (!markresult.Equals("Error"))
                {
                    json_result = JsonMapper.ToObject(markresult);
                    if ((int)json_result["status"] == 0)
                    {
                        Reload();
                    }
                    else
                    {
                        if (gamearchiving.Device == GameManager.deviceID)
                        {
                            Reload();
                        }
                    }
                }
                else
                {
                    // On a network failure during marking, an error is logged, the UI is reloaded
                    // with the restored save, and the no-internet notice is shown.
                    Debug.LogError("网络故障！增加回档次数失败！");
                    Reload();
                    GameManager.GetInstance().NoticeNoInternet();
                }
            });

        }
    }
    /// <summary>
    /// Hides this panel, disposes the other panels, and unloads each UI package that is still
    /// loaded. The setting package is removed without a check. The main menu is then shown from the
    /// loading callback, and backtype is set to ROOT right after the loading call starts.
    /// </summary>
    void Reload()
    {
        Show(false);
        SaveListPanel.GetInstance().Dispose();
        SettingPanel.GetInstance().Dispose();
        TestPanel.GetInstance().Dispose();
        MainMenu.GetInstance().Dispose();
        StartPanel.GetInstance().Dispose();
        if (UIPackage.GetByName("start") != null)
            UIPackage.RemovePackage("ui/start");
        if (UIPackage.GetByName("main") != null)
            UIPackage.RemovePackage("ui/main");
        UIPackage.RemovePackage("ui/setting");
        if (UIPackage.GetByName("test") != null)
            UIPackage.RemovePackage("ui/test");
        LoadingPanel.GetInstance().LoadingFake(()=> {
            MainMenu.GetInstance().Show(true);
        });
        GameManager.GetInstance().backtype = BackMainType.ROOT;
    }

    public void OnClick()
    {
        // RestoreSaveConnect runs only if the player confirms the notice.
        NoticePanel.GetInstance().Refresh("是否要恢复成这个存档,恢复后现有存档将被替换！", true, RestoreSaveConnect);
    }

    override public void Show(bool b)
    {
        // The setting package is not added here, so it must already be loaded when this panel is
        // first shown.
        if (transform == null || gcom == null)
        {
            GComponent g1 = UIPackage.CreateObject("setting", "SaveDetailPanel").asCom;
            GRoot.inst.AddChild(g1);
            Init(g1);
            g1.fairyBatching = true;
            g1.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
			UIControlG.GetInstance ().closeUI (transform.gameObject);
            Dispose();
        }
    }
}
