/*
 * Drives a rank badge: icon, name, stars and the transitions played when the player's rank drops
 * or rises. GoDown and GoUp pick a full or a small out-transition from the current rank. On
 * completion they refresh the badge with stars shown and text state 3, then play the matching
 * in-transition. Refresh reads the rank and stars from save data, and its overload applies any
 * given rank.
 */
using UnityEngine;
using FairyGUI;

public class RankUI : GPanelBase
{
    /// <summary>
    /// Rank value treated as the top rank in GoUp.
    /// </summary>
    public int HighestID = 19;
   
    public RankUI()
    {
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
    }

    public void InitFx()
    {
        GameObject effect = UnityEngine.GameObject.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow1")) as GameObject;
        GoWrapper wrapper = new GoWrapper(effect);
        gcom.GetChild("fx").asGraph.SetNativeObject(wrapper);
    }

    /// <summary>
    /// Ranks divisible by 3 take the full transition, e.g. rank 6 plays out/in while rank 5 plays
    /// smallOut/smallIn.
    /// </summary>
    public void GoDown()
    {
        if (GameManager.savedata.account.rank % 3 == 0)
        {
            gcom.GetTransition("out").Play(GoDown2);
        }
        else
        {
            gcom.GetTransition("smallOut").Play(GoDown3);
        }
    }

    private void GoDown2()
    {
        Refresh(true, 3);
        gcom.GetTransition("in").Play();
    }
    private void GoDown3()
    {
        Refresh(true, 3);
        gcom.GetTransition("smallIn").Play();
    }

    /// <summary>
    /// A rank with remainder 1 when divided by 3, or the highest rank, takes the full transition,
    /// e.g. rank 4 or 19 plays upOut/upIn while rank 5 plays the small pair.
    /// </summary>
    public void GoUp()
    {
        if (GameManager.savedata.account.rank % 3 == 1 || GameManager.savedata.account.rank == HighestID)
        {
            gcom.GetTransition("upOut").Play(GoUp2);
        }
        else
        {
            gcom.GetTransition("smallUpOut").Play(GoUp3);
        }
    }

    public void GoUp2()
    {
        Refresh(true, 3);
        gcom.GetTransition("upIn").Play();
     }
    public void GoUp3()
    {
        Refresh(true, 3);
        // The glow effect in fx2 is created only after the small rise-in transition finishes.
        gcom.GetTransition("smallUpIn").Play(()=> {
            GameObject effect = UnityEngine.GameObject.Instantiate(Resources.Load("sgry/fx/ui/YellowLightJump")) as GameObject;
            GoWrapper wrapper = new GoWrapper(effect);
            gcom.GetChild("fx2").asGraph.SetNativeObject(wrapper);
            gcom.GetChild("fx2").visible = true;
        });
    }

    /// <summary>
    /// Passes ShowText to the overload and then applies this switch, which has no case 3, so a
    /// state 3 set by the overload is left in place.
    /// </summary>
    public void Refresh(bool showStar = false, int ShowText = 0)
    {

        Refresh(GameManager.savedata.account.rank, GameManager.savedata.account.rankstar, showStar, ShowText);
        switch (ShowText)
        {
            case 0:
                SetControllerState("c2", 0);
                SetControllerState("c3", 0);
                break;
            case 1:
                SetControllerState("c2", 1);
                break;
            case 2:
                SetControllerState("c3", 1);
                break;
        }
    }

    /// <summary>
    /// Stars map to controller c1 as rankstar + 1, so state 0 stays free for the hidden state, e.g.
    /// 2 stars gives state 3. ShowText values outside 0 to 3, including the default −1, leave c2
    /// and c3 untouched.
    /// </summary>
    public void Refresh(int rank, int rankstar, bool showStar = false, int ShowText = -1)
    {
        RankInfo ri = GameManager.localdata.GetRankInfo(rank);

        gcom.icon = "ui://Lib/" + ri.icon;
        gcom.GetChild("icon2").icon =  "ui://Lib/" + ri.icon;
        gcom.text = "[color=#FFFFFF,#FFD500]" + ri.name + "[/color]";
        gcom.GetChild("title2").text = "[color=#FFFFFF,#FFD500]" + ri.name + "[/color]";
        gcom.GetChild("title3").text = "[color=#FFFFFF,#FFD500]" + ri.name + "[/color]";

        if (showStar)
        {
            SetControllerState("c1", rankstar + 1);
        }
        else
        {
            SetControllerState("c1", 0);
        }
        switch (ShowText)
        {
            case 0:
                SetControllerState("c2", 0);
                SetControllerState("c3", 0);
                break;
            case 1:
                SetControllerState("c2", 1);
                break;
            case 2:
                SetControllerState("c3", 1);
                break;
            case 3:
                SetControllerState("c3", 2);
                break;
        }
    }
}
