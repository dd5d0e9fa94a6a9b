/*
 * Builds the leaderboard window from a fixed list of AI players and inserts the player at the
 * position their rank earns. InitData wraps the rows of the top grid and of the nearby grid. Show
 * builds the window on first use and then calls InitData before Refresh. Refresh finds the
 * player's position, fills the top grid with AIs around the player, then fills the nearby grid
 * with up to ten entries centred on the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

public class TopPanel : GPanelBase
{
    static TopPanel _instance;
    List<topinfoUI> toplist = new List<topinfoUI>();
    List<topinfoUI> toplist02 = new List<topinfoUI>();
    List<AiInfo> ranklist = new List<AiInfo>();
   
    public TopPanel()
    {
    }

    public static TopPanel GetInstance()
    {
        if (_instance == null)
            _instance = new TopPanel();

        return _instance;
    }

    /// <summary>
    /// The AI list is taken from local data only while it is empty. The row wrappers are cleared
    /// and recreated on each call.
    /// </summary>
    public void InitData()
    {
        if(ranklist.Count == 0)
        {
            ranklist = GameManager.localdata.ais;
        }

        toplist.Clear();
        toplist02.Clear();
        GList grid = gcom.GetChild("TopRank").asCom.GetChild("grid").asList;
        if (grid != null)
        {
            foreach (GObject child in grid.GetChildren())
            {
                topinfoUI rinfo = new topinfoUI();
               rinfo.Init(child.asCom);
                toplist.Add(rinfo);
            }
        }

        GList grid02 = gcom.GetChild("MyRank").asCom.GetChild("grid").asList;
        if (grid02 != null)
        {
            foreach (GObject child in grid02.GetChildren())
            {
                topinfoUI rinfo = new topinfoUI();
                rinfo.Init(child as GComponent);
                toplist02.Add(rinfo);
            }
        }

    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG controlUITVG = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        controlUITVG.backBtn = UIManager.GetInstance().AddTvBtnG(backbtn);
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/top");
            GComponent com = UIPackage.CreateObject("top", "TopPanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            InitData();
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            Refresh(GameManager.savedata.account.nickname, GameManager.savedata.account.rank);
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/top");
            Dispose();
        }
    }

    /// <summary>
    /// The player's position is 1 more than the index of the first AI whose rank is below the
    /// player's; if there is no such AI, the player goes last. For example, AI ranks 19, 18, 15 and
    /// player rank 17 give position 3.
    /// </summary>
    public void Refresh(string myname, int myRank)
    {
        int michrank = ranklist.Count + 1;

        for (int i = 0; i < ranklist.Count; i++)
        {
            if (myRank > ranklist[i].rank) 
            {
                michrank = i + 1;
                break;
            }
        }
        Debug.Log("自己排名" + michrank);
        int aiCount = 0;
        // aiCount advances only on AI rows, so the AIs after the player's row shift down by one
        // position.
        for (int i = 0; i < toplist.Count; i++)
        {
            if (i + 1 == michrank)
            {
                toplist[i].Refresh(i + 1,myname, myRank, true);
            }
            else
            {
                toplist[i].Refresh(i + 1, ranklist[aiCount].name, ranklist[aiCount].rank, false);
                aiCount++;
            }


        }

        if (toplist02.Count > 0)
        {
          
            List<AiInfo> m2 = new List<AiInfo>();
            // Collects up to nine AIs above the player, walking upward from the one just before.
            // Reversing them restores top-to-bottom order.
            for (int i = michrank - 1 - 1; i >= 0 ; i--)
            {
                AiInfo stat = new AiInfo();
                stat.id = (i + 1) ;
                stat.name = ranklist[i].name;
                stat.rank = ranklist[i].rank;
                m2.Add(stat);
                if(m2.Count >= 9) { break; }
            }
            m2.Reverse();
            AiInfo meinfo = new AiInfo();
            meinfo.id = michrank;
            meinfo.name = myname;
            meinfo.rank = myRank;
            m2.Add(meinfo);
            // AIs from the player's position onward get id i + 2 because the player takes one
            // position, e.g. with position 3 the AI at index 2 becomes 4. Collection stops at ten
            // entries in total.
            for (int i = michrank - 1; i < ranklist.Count; i++)
            {
                AiInfo stat = new AiInfo();
                stat.id = (i + 2);
                stat.name = ranklist[i].name;
                stat.rank = ranklist[i].rank;
                m2.Add(stat);
                if (m2.Count >= 10) { break; }
            }
       
            for (int i = 0; i < toplist02.Count; i++)
            {
                toplist02[i].Refresh(
                     m2[i].id,
                      m2[i].name,
                      m2[i].rank,
                      ((m2[i].id)==michrank));
                ;
            }
        }
    }

 
}



/// <summary>
/// One leaderboard row showing position, name and rank name.
/// </summary>
public class topinfoUI : GPanelBase
{
    public topinfoUI()
    {
    }
   
    public void Refresh(int id, string name, int rank, bool self, bool isLittle = false)
    {
        gcom.GetChild("rank").asTextField.text = id + "";
        gcom.GetChild("playerName").asTextField.text = name + "";
        // The rank is 1-based, so index rank − 1 gives its name.
        gcom.GetChild("level").asTextField.text = GameManager.localdata.ranks[rank - 1].name;
        // Positions 1 to 3 set controller c1 to the same number. The player's row outside the top
        // three uses state 4, and other rows leave c1 unchanged.
        if (id >= 1 && id <= 3)
        {
            SetControllerState("c1", id);
        }
        else if(self)
        {
            SetControllerState("c1", 4);
        }
    }
}
