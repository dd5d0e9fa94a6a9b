/*
 * Singleton pre-fight screen for a match against AI. Refresh stores the AiInfo, shows the panel,
 * and fills six hero slots and three special slots for the player from save data, and for the
 * enemy from the info. The open action switches c1 and starts a coroutine that counts down from
 * five. The coroutine then hides the panel, which closes it, disposes it and closes ArenaPanel,
 * and starts the battle with the stored info.
 */
using DG.Tweening;
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIReadyPanel : GPanelBase
{
    private static AIReadyPanel _instance;
    public static AIReadyPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AIReadyPanel();
        }

        return _instance;
    }
    Coroutine timer;
    MonoComponent mono;
    AiInfo info;
    /// <summary>
    /// The MonoComponent added here runs the countdown coroutine.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG controls = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        gcom.fairyBatching = true;
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }
    /// <summary>
    /// Plays the tick sound on every call and writes the number inside a UBB color tag.
    /// </summary>
    void SetTimer(int time)
    {
        AudioManager.GetInstance().PlaySound("timeover");
        gcom.GetChild("timer").asTextField.text = "[color=#FFFFFF,#FFD500]" + time + "[/color]";
    }
    IEnumerator StartBattle()
    {
        // Shows 5, 4, 3, 2 and 1. Each number waits 50 fixed updates, which is one second at
        // Unity's default 0.02 s fixed step, so about five seconds in all.
        int time = 5;
        while (time > 0)
        {
            SetTimer(time);
            time--;

            for (int j = 0; j < 50; j++)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        // Hides the panel before starting the battle, using the info saved by Refresh.
        Show(false);
        BattleManager.GetInstance().StartBattle(info);
    }
    public void Refresh(AiInfo info)
    {
        this.info = info;
        Show(true);
        // These arrays give the team index for each display slot, counted from 1. For the player,
        // slot 1 reads teamlist[3] and slot 2 reads teamlist[0]. For the enemy, slot 1 reads
        // teamlist[0] and slot 2 reads teamlist[3].
        int[] mei1 = new int[] { 4, 1, 5, 2, 6, 3 };
        int[] mei2 = new int[] { 1, 4, 2, 5, 3, 6 };
        for (int i = 1; i <= 6; i++)
        {           
            int id = GameManager.savedata.account.teamlist[mei1[i - 1] - 1];
            // An id of 0 marks an empty slot, which sets controller c1 to 1.
            if (id != 0)
            {
                gcom.GetChild("play0" + i).asCom.text = "LV." + GameManager.savedata.GetHeroSave(id).lv;
                gcom.GetChild("play0" + i).asCom.GetChild("icon").icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                gcom.GetChild("play0" + i).asCom.GetController("star").selectedIndex = GameManager.savedata.GetHeroSave(id).star;
                gcom.GetChild("play0" + i).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("play0" + i).asCom.GetController("c1").selectedIndex = 1;
            }
        }
        // i runs from 6 to 8, so special saves 1 to 3 fill slots play07 to play09. For example, i
        // = 6 reads GetSpecialHeroSave(1) into "play07".
        for (int i = 6; i < 9; i++)
        {
            SpecialHeroSave sh = GameManager.savedata.GetSpecialHeroSave(i - 5);
            if (sh != null && sh.on)
            {
                int id = GameManager.GetInstance().GetSpecialHeroID(sh.step);
                gcom.GetChild("play0" + (i + 1)).asCom.text = "LV." + sh.lv;
                // Special slots set the icon on the component itself, not on its "icon" child.
                gcom.GetChild("play0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                gcom.GetChild("play0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("play0" + (i + 1)).asCom.GetController("c1").selectedIndex = 1;
            }
        }

        for (int i = 1; i <= 6; i++)
        {
            int id = info.teamlist[mei2[i -1] - 1].id;
            if (id != 0)
            {
                gcom.GetChild("enemy0" + i).asCom.text ="LV." + info.teamlist[mei2[i - 1] - 1].lv;
                // Enemy icons are mirrored with an x scale of -1. A "-2" variant of the icon is
                // used when the package has it; otherwise the normal icon is used.
                string icon4 = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon + "-2";
                gcom.GetChild("enemy0" + i).asCom.GetChild("icon").scale = new Vector2(-1, 1);
                if (UIPackage.GetItemByURL(icon4) != null)
                {
                    gcom.GetChild("enemy0" + i).asCom.GetChild("icon").asLoader.url = icon4;
                }
                else
                {
                    gcom.GetChild("enemy0" + i).asCom.GetChild("icon").asLoader.url = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                }
                gcom.GetChild("enemy0" + i).asCom.GetController("star").selectedIndex = info.teamlist[mei2[i - 1] - 1].star;
                gcom.GetChild("enemy0" + i).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("enemy0" + i).asCom.GetController("c1").selectedIndex = 1;
            }
        }
        for (int i = 6; i < 9; i++)
        {
            // A star above 0 marks an enemy special hero as present.
            int starLV = info.specialherolist[i - 6].star;
            if (starLV > 0)
            {
                int id = GameManager.GetInstance().GetSpecialHeroID(starLV);                
                int lv = info.specialherolist[i - 6].lv;
                gcom.GetChild("enemy0" + (i + 1)).asCom.GetChild("icon").scale = new Vector2(-1, 1);
                gcom.GetChild("enemy0" + (i + 1)).asCom.text = "LV." + lv;
                // The icon and quality come from hero 1001, 1002 or 1003 for star 1, 2 or 3. Any
                // other positive star sets only the level and the mirroring.
                switch (starLV)
                {
                    case 1:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1001).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1001).quality;
                        break;
                    case 2:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1002).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1002).quality;
                        break;
                    case 3:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1003).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1003).quality;
                        break;
                }
            }
            else
            {
                gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("c1").selectedIndex = 1;
            }
        }
    }


    /// <summary>
    /// The first show builds the panel from the "arena" package, full screen, and sets the open
    /// action that starts the countdown.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent c = UIPackage.CreateObject("arena", "AIReadyPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            this.openAct = () =>
              {
                  SetControllerState("c1", 1);
                  mono.StartCoroutine(StartBattle());
              };
            // Because the component is batched, the open transition re-batches every frame so that
            // its animated children redraw.
            gcom.GetTransition("open").invalidateBatchingEveryFrame = true;
        }
        base.Show(b);
        if (b)
        {
            // The arena panel is hidden while this screen is open; hiding this screen closes the
            // arena panel after this one is disposed.
            ArenaPanel.GetInstance().gcom.visible = false;
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
            ArenaPanel.GetInstance().Close();
        }
    }



}
