/*
 * Shows one equipment item's details and levels it up with materials, animating the attribute
 * change. Refresh(EquipSave) stores the save and shows the panel, which builds the view through
 * Init. Refresh(bool) then fills quality, stars, pieces, upgrade cost and, when asked, level and
 * attributes. OnClick spends the material, raises the level in the save and updates the cost at
 * once, but leaves the level text and the three attributes at their old values. A coroutine chain
 * (WaitAction, transition t0, LevelUpAni) later animates them to the new values and gives back key
 * control; level 50 is treated as the cap throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using Random = UnityEngine.Random;

public class EquipPanel : GPanelBase
{
    private static EquipPanel _instance;
    private EquipInfo equipInfo;
    private EquipSave equipSave;
    public GObject button;
    private MonoComponent mono;
    /// <summary>
    /// Attribute bonuses currently shown, from GetEquipAddition. LevelUpAni compares them with the
    /// post-upgrade list before replacing them.
    /// </summary>
    private List<AddtionInfo> addInfoList;
    private ControlUITVG control;
    private RewardItem materialIcon;
    /// <summary>
    /// add1..add3 show the animated gain and text1..text3 the attribute values. Both lists are
    /// filled in Init and indexed 0..2 to match addInfoList.
    /// </summary>
    private List<GTextField> addTextList = new List<GTextField>();
    private List<GTextField> textList = new List<GTextField>();
    
    public EquipPanel()
    {

    }
    public static EquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new EquipPanel();
        }
        return _instance;
    }
    public override void Init(GComponent c)
    {
        base.Init(c);
        // Kept in a field because Refresh clears its focused button at max level and LevelUpAni
        // refocuses it.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closebtn = c.GetChild("CloseBtn");
        closebtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closebtn);
        
        List<TVBtnG> buts = new List<TVBtnG>();
        materialIcon = new RewardItem();
        materialIcon.Init(gcom.GetChild("materialIcon").asCom);
        // The material icon and the upgrade button, in that order, form the key-navigation table.
        buts.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("materialIcon").asCom));
        
        button = gcom.GetChild("button").asCom;
        button.onClick.Add(OnClick);
        button.touchable = true;
        buts.Add(UIManager.GetInstance().AddTvBtnG(button));
        UIManager.GetInstance().AddTvBtnG(button).noAniFlag = true;
        
        // Reads equipSave, so Init relies on Refresh(EquipSave) having stored it before
        // Show(true). At level 50 no navigation table is set up.
        if(equipSave.lv != 50)
        {
            control.refreshButtonsTable(buts, 2, 2, 1, 1, 0);
        }

        // Host for the panel's coroutines.
        mono = transform.gameObject.AddComponent<MonoComponent>();

        // The level-up clip hides and stops itself when it finishes, so it is only seen while
        // OnClick has it playing.
        gcom.GetChild("LvUp").asMovieClip.onPlayEnd.Add(() => {
            gcom.GetChild("LvUp").visible = false;
            //播放完成后停止
            gcom.GetChild("LvUp").asMovieClip.playing = false;
        });
        
        // Cleared first because the singleton keeps these lists while Show(false) disposes the
        // view. The next Init refills them from the new view.
        addTextList.Clear();
        addTextList.Add(gcom.GetChild("add1").asTextField);
        addTextList.Add(gcom.GetChild("add2").asTextField);
        addTextList.Add(gcom.GetChild("add3").asTextField);
        
        textList.Clear();
        textList.Add(gcom.GetChild("text1").asTextField);
        textList.Add(gcom.GetChild("text2").asTextField);
        textList.Add(gcom.GetChild("text3").asTextField);
    }

    public void Refresh(EquipSave equipSave)
    {
        // Stored before Show(true) because Init may run inside it and reads equipSave.lv.
        this.equipSave = equipSave;
        Show(true);
        this.equipInfo = equipSave.GetInfo();
        this.addInfoList = GameManager.GetInstance().GetEquipAddition(this.equipSave);
        Refresh(true);
    }
    /// <summary>
    /// all=false leaves the level text and attributes alone so LevelUpAni can animate them.
    /// </summary>
    public void Refresh(bool all = true)
    {
        SetControllerState("quality", (int)equipInfo.quality);
        gcom.GetChild("star").asCom.GetController("c1").selectedIndex = equipSave.star;
        gcom.GetChild("title").text = equipInfo.name;
        gcom.GetChild("icon").icon = "ui://Lib/"+ equipInfo.icon;
        gcom.GetChild("Des").text = equipInfo.des;
        // At 5 stars the piece counter shows a full-star message. Below that it shows owned pieces
        // over GetComposeAllCount for this quality and star, using 0 when no piece save exists.
        if (equipSave.star == 5)
        {
            gcom.GetChild("pieceText").text = "神兵已满星";
        }
        else
        {
            EquipPieceSave pieceSave = GameManager.savedata.GetEquipPieceSave(equipSave.id);
            if (pieceSave == null)
            {
                gcom.GetChild("pieceText").text = "0/" + GameManager.localdata.GetComposeAllCount(equipInfo.quality, equipSave.star);
            }
            else
            {
                gcom.GetChild("pieceText").text = "" + pieceSave.count + "/" + GameManager.localdata.GetComposeAllCount(equipInfo.quality, equipSave.star);
            }
        }
        // At the cap, c2 switches to its max-level state and no button keeps focus.
        if(equipSave.lv == 50)
        {
            SetControllerState("c2", 1);
            control.nowBtn = null;
        }
        else
        {
            SetControllerState("c2", 0);

            // The material type changes every 10 levels and the amount changes per level within
            // that band. At level 23, for example, the cost is meterialNum[3] of meterialID[2].
            MaterialInfo info = GameManager.localdata.GetMaterialById(equipInfo.meterialID[equipSave.lv / 10]);
            int havanum = 0;
            if (GameManager.savedata.GetMaterialSave(info.id) != null)
            {
                havanum = GameManager.savedata.GetMaterialSave(info.id).count;
            }

            // The owned count is red below the cost and green at or above it, e.g.
            // "[color=#06B813]12[/color]/10" when 12 are owned and 10 needed.
            string color = "[color=#FF0000]";
            if (havanum >= equipInfo.meterialNum[equipSave.lv % 10])
            {
                color = "[color=#06B813]";
            }
            gcom.GetChild("priceText").text = color + havanum + "[/color]/" + equipInfo.meterialNum[equipSave.lv % 10];

            materialIcon.Refresh(new Reward(RewardType.Material, info.id, 1), 2);
        }

        if (all)
        {
            gcom.GetChild("LvText").text = "等级：" + equipSave.lv;
            RefreshAttribute(1);
            RefreshAttribute(2);
            RefreshAttribute(3);
        }
    }
    /// <summary>
    /// index is 1-based (1..3). It maps to list slot index-1 and to children named icon1, textPre1
    /// and so on. Add types other than the four listed update only the value text.
    /// </summary>
    void RefreshAttribute(int index)
    {
        textList[index - 1].text = ""+addInfoList[index - 1].addvalue;
        switch (addInfoList[index - 1].addtype)
        {
            case AddType.HP:
                gcom.GetChild("icon" + index).icon = "ui://main/UI_wjxq_sm";
                gcom.GetChild("textPre" + index).text = "生命：";
                break;
            case AddType.ATT:
                gcom.GetChild("icon" + index).icon = "ui://main/UI_wjxq_gj";
                gcom.GetChild("textPre" + index).text = "攻击：";
                break; 
            case AddType.DEF1:
                gcom.GetChild("icon" + index).icon = "ui://main/UI_wjxq_wf";
                gcom.GetChild("textPre" + index).text = "防御：";
                break;
            case AddType.DEF2:
                gcom.GetChild("icon" + index).icon = "ui://main/UI_wjxq_ff";
                gcom.GetChild("textPre" + index).text = "技能抗性：";
                break;
        }
    }
    public void OnClick()
    {
        if(equipSave.lv == 50)
        {
            NoticePanel.GetInstance().Refresh("已升至满级！", false, null, false, false, null);
        }
        else
        {
            // Indexes come from the current level, before AddEquipLvById raises it, so this
            // charges the cost that was displayed. When UseMaterial returns false, the else branch
            // runs.
            if (GameManager.savedata.UseMaterial(equipInfo.meterialID[equipSave.lv / 10], equipInfo.meterialNum[equipSave.lv % 10], false))
            {
                GameManager.savedata.dailytaskprogress.godequipuplvtimes++;
                GameManager.savedata.SaveDailyTaskProgress();
                // Plays the level-up clip once from its first frame.
                gcom.GetChild("LvUp").asMovieClip.SetPlaySettings(0, -1, 1, -1);
                // Three frames later transition t0 plays, and LevelUpAni starts when it completes.
                // The save update and Refresh below run right away, before any of this.
                mono.StartCoroutine(WaitAction(() => {
                    gcom.GetTransition("t0").Play(() => {
                        mono.StartCoroutine(LevelUpAni());
                    });
                }));
                GameManager.savedata.AddEquipLvById(equipInfo.id);
                // Shows the cost for the new level immediately; the level and attributes wait for
                // the animation.
                Refresh(false);
                // Key input stays off until LevelUpAni finishes.
                UIControlG.CanResponseKeyControlUITV = false;
                // Keeps an open hero panel in step with the new equipment level.
                if (HeroPanel.GetInstance().gcom != null && HeroPanel.GetInstance().gcom.visible)
                {
                    HeroPanel.GetInstance().EquipChangedRefresh();
                }
            }
            else
            {
                // Opens the quick-get panel for the needed material and shows a red
                // insufficient-materials notice.
                QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.meterialID[equipSave.lv / 10]));
                UIManager.GetInstance().Notice("[color=#FF0000]材料不足！[/color]", 0);
            }
        }
    }

    /// <summary>
    /// Runs action after three end-of-frame waits.
    /// </summary>
    IEnumerator WaitAction(System.Action action)
    {
        for (int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        action();
    }
    IEnumerator LevelUpAni()
    {
        // equipSave already holds the raised level at this point.
        gcom.GetChild("LvText").text = "等级：" + equipSave.lv;
        //先播放转场
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        gcom.GetTransition("t3").Play();
        //播放数字增长动画
        List<AddtionInfo> addInfoListNew = GameManager.GetInstance().GetEquipAddition(this.equipSave);
        float[] addText = new float[3];
        // Each gain counts up in 10 steps of diff/10 plus 0.01. The extra 0.01 keeps float error
        // from truncating the final value too low: a diff of 25 gives steps of 2.51, reaching 25.1
        // and shown as "+25".
        float[] addNum = new float[3] { 0.01f + (addInfoListNew[0].addvalue - addInfoList[0].addvalue) / 10.0f, 0.01f + (addInfoListNew[1].addvalue - addInfoList[1].addvalue) / 10.0f, 0.01f + (addInfoListNew[2].addvalue - addInfoList[2].addvalue) / 10.0f };
        //用于展示的数字---开始
        addInfoList = addInfoListNew;
        //更新数字
        for (int i = 0; i < 10; i++)
        {
            // Each of the 10 steps shows the truncated running total, then waits 4 fixed updates.
            for (int j = 0; j < 3; j++)
            {
                addText[j] += addNum[j];
                addTextList[j].text = "+" + (int)addText[j];
            }
            for (int j = 0; j < 4; j++)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        //用于展示的数字---开始
        int[] weishu = new int[3] { (int)Mathf.Log10(addInfoList[0].addvalue), (int)Mathf.Log10(addInfoList[1].addvalue), (int)Mathf.Log10(addInfoList[2].addvalue) };
        // weishu is floor(log10(value)), one less than the digit count, and tempNum keeps only the
        // leading digit. For 3456, weishu is 3 and tempNum is 3000.
        int[] tempNum = new int[3] { (int)(((int)(addInfoList[0].addvalue / Mathf.Pow(10, weishu[0]))) * Mathf.Pow(10, weishu[0])), (int)(((int)(addInfoList[1].addvalue / Mathf.Pow(10, weishu[1]))) * Mathf.Pow(10, weishu[1])), (int)(((int)(addInfoList[2].addvalue / Mathf.Pow(10, weishu[2]))) * Mathf.Pow(10, weishu[2])) };
        //进入循环
        bool addOrDown = true;
        // Shows six frames of scrambled numbers, 5 fixed updates apart, before RefreshAttribute
        // writes the exact new values. Every digit below the leading one is random 1..9, since the
        // int Random.Range excludes 10. On alternate frames, starting with the first, the leading
        // digit is raised by one, or lowered when it is 9. So 3456 flickers between 4xxx and 3xxx,
        // and 9123 between 8xxx and 9xxx.
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                int num = 0;
                //计算随机值
                for (int q = 0; q < weishu[j]; q++)
                {
                    num += (int)(Random.Range(1, 10) * Mathf.Pow(10, q));
                }
                if (addOrDown)
                {
                    if (tempNum[j] / Mathf.Pow(10, weishu[j]) == 9)
                    {
                        num += tempNum[j] - (int)Mathf.Pow(10, weishu[j]);
                    }
                    else
                    {
                        num += tempNum[j] + (int)Mathf.Pow(10, weishu[j]);
                    }
                }
                else
                {
                    num += tempNum[j];
                }
                textList[j].text = "" + num;
            }
            addOrDown = !addOrDown;
            for (int j = 0; j < 5; j++)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        //更新显示信息
        RefreshAttribute(1);
        RefreshAttribute(2);
        RefreshAttribute(3);
        //然后打开按钮
        for (int j = 0; j < 13; j++)
        {
            yield return new WaitForFixedUpdate();
        }
        // After 13 more fixed updates the button group reappears and focus returns to the current
        // button, which is null at max level.
        gcom.GetChild("buttonGroup").visible = true;
		if (control.nowBtn != null)
		{
			control.nowBtn.ChooseNow(true, false);
		}
		
		// Restores the key input that OnClick disabled.
		UIControlG.CanResponseKeyControlUITV = true;
		
		// An unfinished treasure guide resumes only after the animation.
		if (!GuideTreasure.GetInstance().guideOver)
        {
            GuideTreasure.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// Opens the quick-get panel, through its back-type entry, for the material the current level
    /// needs.
    /// </summary>
    public void OpenByBackType()
    {
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.meterialID[equipSave.lv / 10]));
        QuickGetPanel.GetInstance().OpenByBackType();
    }

    public override void Show(bool b)
    {
        // With no live view, the panel is rebuilt from ui/equip. Hiding unregisters it, unloads
        // the package and disposes the view.
        if(gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/equip");
            GComponent panel = UIPackage.CreateObject("equip", "EquipPanel").asCom;
            GRoot.inst.AddChild(panel);
            Init(panel);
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
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/equip");
            Dispose();
        }
    }
}
