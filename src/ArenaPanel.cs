/*
 * Runs the arena hub: it shows the player's rank, stars, account and team slots, and opens the
 * team, rank list, description, rank shop and opponent-search screens. Show(true) loads the arena
 * package and builds the component on first use, then refreshes the red point and all displays.
 * Open and OpenByBackType add the panel to UIControlG only when their transition ends. Child
 * screens are entered by hiding gcom rather than closing it. The onPanelBack callback set in Init
 * makes it visible again and refreshes it. Show(false) closes the UI entry, removes the arena
 * package and disposes.
 */
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ArenaPanel : GPanelBase
{
    public ControlUITVG control;
    public GObject desBtn;
    public GObject RankShopBtn;

    private static ArenaPanel _instance;

    private List<TVBtnG> btns = new List<TVBtnG>();
    public List<TeamBtn> btnlist = new List<TeamBtn>();
    private RankUI rankUI = new RankUI();

    public ArenaPanel() : base()
    {
    }

    public static ArenaPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ArenaPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject ccBtnO = c.GetChild("CloseBtn");
        ccBtnO.onClick.Add(CloseOnClick);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(ccBtnO);

        // btns is cleared first so that a rebuilt component does not keep TV buttons from an
        // earlier one.
        btns.Clear();
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("RankBtn")));
        c.GetChild("RankBtn").onClick.Add(ShowRank);
        c.GetChild("TeamBtn").onClick.Add(GotoTeam);

        desBtn = c.GetChild("DescriptionBtn");
        btns.Add(UIManager.GetInstance().AddTvBtnG(desBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("TeamBtn")));
        c.GetChild("DescriptionBtn").onClick.Add(ShowDes);

        c.GetChild("BattleBtn").onClick.Add(GoFinding);


        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("RankShopBtn")));
        RankShopBtn = c.GetChild("RankShopBtn");
        c.GetChild("RankShopBtn").onClick.Add(OpenRankShop);

        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("BattleBtn")));

        btns.Add(UIManager.GetInstance().AddTvBtnG(c.GetChild("BattleBtn")));
        // isGetOldBut is set before the table is built from the collected TV buttons.
        control.isGetOldBut = true;
        control.refreshButtonsTable(btns, btns.Count, 2, 0, 1, 2);
        rankUI.Init(gcom.GetChild("RankImage").asCom);

        // Team slots are found by scanning all children and keeping those in teamgroup. The nth
        // match gets GameManager.selfpos[n] as its position, so selfpos needs at least as many
        // entries as the group has members.
        btnlist.Clear();
        GGroup group = gcom.GetChild("teamgroup").asGroup;
        int count = gcom.numChildren;
        int count2 = 0;
        for (int i = 0; i < count; ++i)
        {
            GObject go = gcom.GetChildAt(i);
            if (go.group == group)
            {
                TeamBtn teamBtn = new TeamBtn();
                teamBtn.posid = GameManager.selfpos[count2++];
                teamBtn.Init(go.asCom);
                btnlist.Add(teamBtn);


            }
        }

        // Runs when control returns to this panel from a child screen, restoring the hidden panel
        // with fresh data.
        control.onPanelBack = () =>
        {
            TeamRedPoint();
            gcom.visible = true;
            Refresh();
        };
    }
    //判断是否需要显示红点
    private void TeamRedPoint()
    {
        // While guide step 6 is 0, the red point controller is left as it is. OpenOver starts
        // GuideArena in that same state.
        if (GameManager.savedata.account.guide[6] == 0)
        {
            return;
        }

        if (GameManager.GetInstance().GetTeamRedPoint())
        {
            gcom.GetChild("TeamBtn").asCom.GetController("redpoint").selectedIndex = 1; //0红点不显示  1红点显示 

        }
        else
        {
            gcom.GetChild("TeamBtn").asCom.GetController("redpoint").selectedIndex = 0;  //0红点不显示  1红点显示 
        }
    }


    private void GotoTeam()
    {
        gcom.visible = false;
        TeamPanel.GetInstance().Show(true);
    }

    //竞技场说明按钮
    public void ShowDes()
    {
        gcom.visible = false;
        RankNotePanel.GetInstance().Show(true);
    }

    private void ShowRank()
    {
        TopPanel.GetInstance().Show(true);
    }

    public void OpenRankShop()
    {
        RankShopPanel.GetInstance().Show(true);
    }

    private void CloseOnClick()
    {
        this.Close();
    }

    public void Refresh()
    {
        // c2 mirrors the saved star count. A new AccountUI is bound to the account child on each
        // refresh.
        this.SetControllerState("c2", GameManager.savedata.account.rankstar);
        rankUI.Refresh(true, 1);
        AccountUI accountUI = new AccountUI();
        accountUI.Init(gcom.GetChild("account").asCom);
        accountUI.Refresh();

        for (int i = 0; i < btnlist.Count; ++i)
        {
            btnlist[i].Refresh(false);
        }
    }

    private void CheckRankAward()
    {
        // The box panel is told to refresh its rank rewards only when the current rank exceeds the
        // recorded highestRank.
        if (GameManager.savedata.account.rank > GameManager.savedata.account.highestRank)
        {
            BoxPanel.GetInstance().RefreshRankBoxPanel();
        }
    }

    private void GoFinding()
    {
        // An empty team blocks the search with a notice. Otherwise the panel hides and
        // ChooseEnemyPanel opens while the arena package is still loaded.
        if (GameManager.savedata.GetTeamCount() == 0)
        {
            NoticePanel.GetInstance().Refresh("至少上阵1个武将才能\n参加战斗！", false, null);
        }
        else
        {
            AudioManager.GetInstance().PlaySound("ui_call");
            gcom.visible = false;
            ChooseEnemyPanel.GetInstance().Show(true);
        }
    }

    public void OpenByBackType()
    {
        Show(true);
        // Plays openImme instead of openAct and leaves key control untouched.
        gcom.GetTransition("openImme").Play(OpenOver);
    }

    public void Open()
    {
        Show(true);
        // Key control stays off until openAct finishes and OpenOver turns it back on.
        UIControlG.CanResponseKeyControlUITV = false;
        gcom.GetTransition("openAct").Play(OpenOver);
    }

    private void OpenOver()
    {
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(this);
        if (GameManager.savedata.account.guide[6] == 0)
        {
            GuideArena.GetInstance().Show(true);
        }
        CheckRankAward();
    }

    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            UIPackage.AddPackage("ui/arena");
            GComponent go = UIPackage.CreateObject("arena", "ArenaPanel").asCom;
            GRoot.inst.AddChild(go);

            // waitUpdateNum is set before Init runs on the new component.
            waitUpdateNum = 5;
            Init(go);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if (b)
        {
            TeamRedPoint();
            // Opening the arena hides the main menu's component.
            MainMenu.GetInstance().gcom.visible = false;
            AudioManager.GetInstance().PlaySound("z_jz_bingying");
            Refresh();
        }
        else
        {
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            // ChooseEnemyPanel and RankNotePanel create their components from the arena package
            // without adding it. They rely on it staying loaded until this point.
            UIPackage.RemovePackage("ui/arena");
            Dispose();
        }
    }
}
