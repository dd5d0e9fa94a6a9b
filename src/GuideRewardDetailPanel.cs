/*
 * Previews three groups of box rewards during the guide and then leads on to the guided country
 * fight. Init fills slots reward1–3, reward4–6 and reward7–9 from countryBoxRewardList entries 0,
 * 1 and 2, and hides any slot that has no reward, so those three lists must exist. Show builds the
 * panel on first use, and Show(false) disposes it, so the rewards are read again when it is next
 * created.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using System.Linq;

public class GuideRewardDetailPanel : GPanelBase
{
    private static GuideRewardDetailPanel _instance;

    public static GuideRewardDetailPanel GetInstance ()
    {
        if (_instance == null) {
            _instance = new GuideRewardDetailPanel ();
        }
        return _instance;
    }

    public override void Init (GComponent c)
    {
        base.Init (c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG> ();

        c.GetChild ("button").onClick.Add (GoOnGuide);


        List<TVBtnG> btns = new List<TVBtnG>();

        btns.Add (UIManager.GetInstance ().AddTvBtnG (c.GetChild ("button")));
        // The single button is the only navigation target.
        control.refreshButtonsTable (btns, 1, 1, 0);

        for (int i = 0; i < 3; i++) {
            RewardItem item = new RewardItem ();
            item.Init (gcom.GetChild ("reward" + (i + 1)).asCom);
            // Each group shows at most three rewards; a group with two rewards hides its third
            // slot.
            if (i < GameManager.localdata.countryBoxRewardList [0].Count) {
                item.Refresh (GameManager.localdata.countryBoxRewardList [0] [i], 2);
            } else {
                item.gcom.visible = false;
            }
        }


        for (int i = 0; i < 3; i++) {
            RewardItem item = new RewardItem ();
            item.Init (gcom.GetChild ("reward" + (i + 4)).asCom);
            if (i < GameManager.localdata.countryBoxRewardList [1].Count) {
                item.Refresh (GameManager.localdata.countryBoxRewardList [1] [i], 2);
            } else {
                item.gcom.visible = false;
            }
        }

        for (int i = 0; i < 3; i++) {
            RewardItem item = new RewardItem ();
            item.Init (gcom.GetChild ("reward" + (i + 7)).asCom);
            if (i < GameManager.localdata.countryBoxRewardList [2].Count) {
                item.Refresh (GameManager.localdata.countryBoxRewardList [2] [i], 2);
            } else {
                item.gcom.visible = false;
            }
        }

    }


    void GoOnGuide ()
    {
        // Closes first, then opens the GuideCountryFight step.
        Close ();
        GuideCountryFight.GetInstance ().Show (true);
    }

    public override void Show (bool b)
    {
        if (gcom == null || transform == null) {
            GComponent com = UIPackage.CreateObject ("guide", "GuideRewardDetailPanel").asCom;
            GRoot.inst.AddChild (com);
            Init (com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ();
        }
        base.Show (b);
        if (b) {
            // The flag is cleared every time the panel is shown, not only when it is created.
            UIControlG.IsOnGuideControl = false;
            UIControlG.GetInstance ().addUI (this);
        } else {
            UIControlG.GetInstance ().closeUI (transform.gameObject);
            Dispose ();
        }
    }
}
