/*
 * Upgrades one fixed-equipment slot of a hero and animates the result. A slot has a level capped
 * at 50 and a step (tier) starting at 1, and the step is used minus one to index the equipment's
 * names, icons and star materials. At every multiple of 10 where level/10 + 1 exceeds the step,
 * the slot must first be starred up with materials before its level can rise. Refresh(bool)
 * chooses among three controller states: maximum, star-up, or normal coin levelling. Purchases run
 * in a fixed order: Refresh(false), then the save change, then the BuyOK and WaitAddNumAni
 * coroutines, and AniOver ends with a full Refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class FixedEquipPanel : GPanelBase
{
    private static FixedEquipPanel _instance;

    public FixedEquipPanel()
    {
    }

    public static FixedEquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FixedEquipPanel();
        }
        return _instance;
    }

    private FixedEquip equipInfo;

    private HeroSave herosave;
    /// <summary>
    /// Zero-based slot position within the hero's fixed-equipment level and step lists. Save calls
    /// receive index + 1.
    /// </summary>
    private int index;
    private RewardItem materialIcon;
    public GObject button;
    public GObject buttonSuper;
    private MonoComponent mono;
    /// <summary>
    /// The addition currently on screen. WaitAddNumAni replaces it only after measuring the gain
    /// against it.
    /// </summary>
    private AddtionInfo addtionInfo;
    /// <summary>
    /// Preview addition for the pending upgrade, written by RefreshNum.
    /// </summary>
    private AddtionInfo nextInfo;
    private GTextField addNum;
    private GTextField addNumGreen;
    private ControlUITVG control;
    /// <summary>
    /// Cost and level gain for a jump to the next multiple of 10. Both are recomputed only when
    /// SuperButtonOnchoose runs with showNext true.
    /// </summary>
    private int superPrice;
    private int superUplevel;
    /// <summary>
    /// Inline arrow image placed between a current value and its green preview value.
    /// </summary>
    private string picRight = "  <img src='ui://Lib/UI_wjxq_fx1' width=24 height=20 /> ";

    public override void Init(GComponent c)
    {
        base.Init(c);
        addNum = gcom.GetChild("AddNum").asTextField;
        addNumGreen = gcom.GetChild("AddNumGreen").asTextField;

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        var btns = new List<TVBtnG>();
        // Focus entries are collected in this list and passed, with its count, to
        // refreshButtonsTable.
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("materialIcon").asCom));
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("materialIcon").asCom));

        button = gcom.GetChild("button").asCom;
        button.onClick.Add(OnClick);
        btns.Add(UIManager.GetInstance().AddTvBtnG(button));
        buttonSuper = gcom.GetChild("buttonSuper").asCom;
        buttonSuper.onClick.Add(SuperLevelUp);
        btns.Add(UIManager.GetInstance().AddTvBtnG(buttonSuper));

        // Moving focus onto either button reruns its preview, so the level, addition and price
        // always match the focused action.
        UIManager.GetInstance().AddTvBtnG(button).tvonchoose = () => { OneButtonOnchoose(true); };
        UIManager.GetInstance().AddTvBtnG(buttonSuper).tvonchoose = () => { SuperButtonOnchoose(true); };
        control.refreshButtonsTable(btns, btns.Count, 2, 1, 0, 1);

        materialIcon = new RewardItem();
        materialIcon.Init(gcom.GetChild("materialIcon").asCom);
        // Runs the purchase animations as coroutines on this panel's game object.
        mono = transform.gameObject.AddComponent<MonoComponent>();

        var account = new AccountUI();
        account.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);

        // Runs when the player comes back from another panel, for example the material source
        // panel: it shows the panel again, refreshes the hero panel and redraws the preview for
        // whichever button has focus.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            HeroPanel.GetInstance().RefreshFixedEquip(true);
            if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
            {
                SuperButtonOnchoose(true);
            }
            else
            {
                OneButtonOnchoose(true);
            }
        };
    }

    /// <summary>
    /// Entry point for one slot. It stores the slot, computes the current addition, builds and
    /// shows the panel, redraws everything and then re-applies focus to the current button.
    /// </summary>
    public void Refresh(FixedEquip equipInfo, HeroSave herosave, int index)
    {
        this.equipInfo = equipInfo;
        this.herosave = herosave;
        this.index = index;
        addtionInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);

        Show(true);
        Refresh(true);

        control.nowBtn.ChooseNow(true,false);
    }

    /// <summary>
    /// Runs at the end of transition t0 and reverses what BuyOK did: volume back up, key and touch
    /// input back on, and a full redraw with the new save values.
    /// </summary>
    private void AniOver()
    {
        AudioManager.GetInstance().SetVolume(0.7f);
        UIControlG.CanResponseKeyControlUITV = true;
        control.StopReceivingTouch = false;
        Refresh(true);
        if (!Guide03.GetInstance().guideOver)
        {
            Guide03.GetInstance().Show(true);
        }
    }

    private void OneButtonOnchoose(bool showNext)
    {
        // At level 50 nothing is previewed.
        if (herosave.fixedequiplvlist[index] < 50)
        {
            
            var price = GameManager.localdata.GetFixedEquipPrice(herosave.fixedequiplvlist[index], herosave.GetInfo().quality);
            // Previews one level for the coin price of the current level and quality. For example,
            // level 23 is shown as 23 to 24.
            RefreshNum(price <= GameManager.savedata.account.coin, price, herosave.fixedequiplvlist[index], herosave.fixedequiplvlist[index] + 1,herosave.fixedequipsteplist[index], showNext);
        }
    }

    private void SuperButtonOnchoose(bool showNext)
    {
        if (herosave.fixedequiplvlist[index] < 50)
        {
            var data = GameManager.GetInstance().GetFixedEquipAddLevel(herosave.fixedequiplvlist[index], herosave.GetInfo().quality);


            if (showNext)
            { 
                // Counts the levels up to the next multiple of 10. Level 23 gives 20 + 10 - 23 =
                // 7, so 23 to 30, and level 20 gives 10.
                superUplevel = herosave.fixedequiplvlist[index] / 10 * 10 + 10 - herosave.fixedequiplvlist[index];
                superPrice = data.toMaxCoin;
            }
            // When showNext is false, the superPrice and superUplevel stored by the last preview
            // are reused.
            RefreshNum(superPrice <= GameManager.savedata.account.coin, superPrice, herosave.fixedequiplvlist[index], superUplevel + herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index], showNext);
        }
    }

    private void RefreshNum(bool moneyEnough,int price,int oldLv,int newLv, int newStep, bool showNext)
    {
        // In the star-up state the level stays the same, and the preview shows the next step's
        // addition instead. Level 20 at step 2 meets the test because 20 % 10 == 0 and 20/10 + 1 =
        // 3 > 2.
        if (showNext && (herosave.fixedequiplvlist[index] % 10 == 0) && (herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index]))
        {
            newLv = oldLv; 
            nextInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]+1);
        }
        else
        {
            nextInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, newLv, newStep);
        }

        // The price is written only when the level would change, so the material count placed in
        // priceText during star-up is never overwritten.
        if (oldLv != newLv)
        {
            if (!moneyEnough)
            {
                gcom.GetChild("priceText").text = "[color=#FF0000]"+price+ "[/color]";
            }
            else if (!(gcom.GetChild("priceText").text == "免费" && GameManager.savedata.account.guide[0] < 4))
            {
                gcom.GetChild("priceText").text = price + "";
            }
        }

        // With showNext true, each value is followed by the arrow and the green target. Without
        // it, only the current value is shown.
        gcom.GetChild("LvText").text = "等级：" + oldLv + (showNext?(picRight + "[color=#06B813]" +newLv+"[/color]"):"");
        addNum.text = ""+ addtionInfo.addvalue + (showNext ? (picRight + "[color=#06B813]" + nextInfo.addvalue + "[/color]") : "");
        RefreshPosition();
    }

    private void RefreshPosition()
    {
        // The combined label and number are copied into the hidden position field so its width can
        // be measured. The label is then placed half that width left of the field, and the number
        // right after the label, which centres the pair on the field.
        gcom.GetChild("position").text = gcom.GetChild("AddText").text + addNum.text;
        gcom.GetChild("AddText").position = gcom.GetChild("position").position - new Vector3(gcom.GetChild("position").width / 2, 0, 0);
        addNum.position= gcom.GetChild("AddText").position + new Vector3(gcom.GetChild("AddText").width + addNum.width / 2, 0, 0);
    }

    public void Refresh(bool refreshController = true)
    {
        UIManager.GetInstance().RefreshAccount();
        if (refreshController)
        {
            // refreshController true means a full redraw: a fresh addition, a preview for the
            // focused button, and tier-dependent art, name and quality.
            addtionInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);

            if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
            {
                SuperButtonOnchoose(true);
            }
            else
            {
                OneButtonOnchoose(true);
            }
            SetControllerState("c1", herosave.fixedequipsteplist[index] - 1);
            gcom.GetChild("AddText").text = addtionInfo.GetEquipDes();
            gcom.GetChild("icon").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index] - 1];
            gcom.GetChild("icon").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index];
            gcom.GetChild("title").text = equipInfo.name[herosave.fixedequipsteplist[index] - 1];
            
            RefreshPosition();
        }

        // Maximum level shows controller state c2 = 1 with no preview or price.
        if (herosave.fixedequiplvlist[index] == 50)
        {
            if (refreshController)
            {
                SetControllerState("c2", 1);
                control.ChangeChooseBtn(3);
                RefreshNum(false, 0, 50, 50, herosave.fixedequipsteplist[index], false);
            }
        }
        else if ((herosave.fixedequiplvlist[index] % 10 == 0) && (herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index]))
        {
            if (refreshController)
            {
                SetControllerState("c2", 2);
                control.ChangeChooseBtn(3);
                gcom.GetChild("titleRight").text = equipInfo.name[herosave.fixedequipsteplist[index]];
                SetControllerState("c3", herosave.fixedequipsteplist[index]);
                gcom.GetChild("iconRight").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index]];
                gcom.GetChild("iconRight").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index] + 1;

                int id = equipInfo.materialID[herosave.fixedequipsteplist[index] - 1];
                int nowcount = 0;
                if (GameManager.savedata.GetMaterialSave(id) != null)
                {
                    nowcount = GameManager.savedata.GetMaterialSave(id).count;
                }
                var color="[color=#FF0000]";
                if (nowcount >= equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1])
                {
                    color = "[color=#06B813]";
                }
                gcom.GetChild("priceText").text = color + nowcount + "[/color]/" + equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1];
                var mreward=new Reward(RewardType.Material,id,1);

                materialIcon.Refresh(mreward,2);
            }
            else
            {
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                addNum.text = "" + addtionInfo.addvalue;
                RefreshPosition();
            }
        }
        else
        {
            if (refreshController)
            {
                SetControllerState("c2", 0);
                control.ChangeChooseBtn(3);
            }
            else
            {
                if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
                {
                    SuperButtonOnchoose(false);
                }
                else
                {
                    OneButtonOnchoose(false);
                }
            }

            // While the guide is unfinished, controller state 4 overrides any state chosen above.
            if (!Guide03.GetInstance().guideOver)
            {
                SetControllerState("c2", 4);
            }

        }
    }


    /// <summary>
    /// Blocks touch and key input and lowers the volume for the whole animation. It waits three
    /// frames, then plays t2 and, after it, either the level path (t3) or the star path (t4 plus a
    /// sound).
    /// </summary>
    private IEnumerator BuyOK(bool isLevel = true)
    {
        control.StopReceivingTouch = true;
        UIControlG.CanResponseKeyControlUITV = false;
        AudioManager.GetInstance().SetVolume(0.3f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (isLevel)
        {
            gcom.GetTransition("t2").Play(() =>
            {
                gcom.GetTransition("t3").Play();
                GameObject fx = (GameObject)GameObject.Instantiate(Resources.Load("sgry/fx/ui/YellowLightJump"));
                // Any effect already in the fx holder is disposed before the new wrapped prefab is
                // set, so repeated purchases don't pile up effects.
                if (gcom.GetChild("fx").displayObject != null)
                {
                    gcom.GetChild("fx").displayObject.Dispose();
                }
                GoWrapper wrapper = new GoWrapper(fx);
                
                gcom.GetChild("fx").asGraph.SetNativeObject(wrapper);
                gcom.GetChild("fx").visible = true;
                // The level text is read from save data that the caller has already updated, so it
                // now shows the new level.
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                mono.StartCoroutine(WaitAddNumAni(0.6f));
            });
        }
        else
        {
            gcom.GetTransition("t2").Play(() =>
            {
                gcom.GetTransition("t4").Play();
                GameObject fx = (GameObject)GameObject.Instantiate(Resources.Load("sgry/fx/ui/BeamUpCloudYellow"));
                GoWrapper wrapper = new GoWrapper(fx);
                if (gcom.GetChild("fx").displayObject != null)
                {
                    gcom.GetChild("fx").displayObject.Dispose();
                }
                gcom.GetChild("fx").asGraph.SetNativeObject(wrapper);
                gcom.GetChild("fx").visible = true;
                AudioManager.GetInstance().PlaySound("ui/clear2");
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                mono.StartCoroutine(WaitAddNumAni(0.6f));
            });
        }
    }

    /// <summary>
    /// Redraws the tier art, then waits (int)(time / 0.02) + 1 fixed updates, which is 31 for 0.6.
    /// It then starts t0, whose end calls AniOver, and plays the number effects while t0 runs.
    /// </summary>
    private IEnumerator WaitAddNumAni(float time)
    { 
        SetControllerState("c1", herosave.fixedequipsteplist[index] - 1);
        gcom.GetChild("icon").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index] - 1];
        gcom.GetChild("icon").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index];
        gcom.GetChild("title").text = equipInfo.name[herosave.fixedequipsteplist[index] - 1];

        int count = (int)(time / 0.02f);
        for (int i = 0; i <= count; i++)
        {
            yield return new WaitForFixedUpdate();
        }
        gcom.GetTransition("t0").Play(AniOver);
        AddtionInfo addtionInfoNew = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);
        // Sets the green gain label's horizontal offset from the digit count of the gain plus two.
        // A gain of 35 gives (int)1.54 + 2 = 3.
        int weishu = (int)Mathf.Log10(addtionInfoNew.addvalue-addtionInfo.addvalue) + 2;
        addNumGreen.position = addNum.position + new Vector3((addNum.width + 8) / 2f * 1.4f + (weishu + 1) * 7, 0, 0);
        float greenNum = 0;
        // Counts the green label up in ten steps of 4 fixed updates each. For a gain of 35 the
        // step is 3.51, and ten steps reach 35.1, which prints +35. The 0.01 keeps float error
        // from stopping one short.
        float space = 0.01f + (addtionInfoNew.addvalue - addtionInfo.addvalue)/10f;
        // The old addition must be read before this line, because the gain above is measured
        // against it.
        addtionInfo = addtionInfoNew;
        RefreshPosition();
        for (int i = 0; i < 10; i++)
        {
            greenNum += space;
            addNumGreen.text = "+" + (int)greenNum;
            for (int j = 0; j < 4; j++)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        weishu = (int)Mathf.Log10(addtionInfo.addvalue);
        // Keeps only the leading digit. For 4567, weishu is 3 and tempNum is 4000.
        int tempNum = (int)((int)(addtionInfo.addvalue / Mathf.Pow(10,weishu)) * Mathf.Pow(10,weishu));
        bool pause = true;
        // Six frames of 5 fixed updates each fill the lower digits at random (1 to 9 each) and
        // alternate the leading digit. For 4567 that is 5xxx, then 4xxx, and so on. A leading 9
        // steps down to 8 instead, so the digit count stays the same. The true value is written
        // last.
        for (int i = 0; i < 6; i++)
        {
            int randomNum = 0;
            for (int j = 0; j < weishu; j++)
            {
                randomNum += (int)(UnityEngine.Random.Range(1, 10) * Mathf.Pow(10,j));
            }
            if (pause)
            {
                if (tempNum / Mathf.Pow(10, weishu) == 9)
                {
                    randomNum += tempNum - (int)Mathf.Pow(10, weishu);
                }
                else
                {
                    randomNum += tempNum + (int)Mathf.Pow(10, weishu);
                }
            }
            else
            {
                randomNum += tempNum;
            }
            pause = !pause;
            addNum.text = "" + randomNum;
            for (int j = 0; j < 5; j++)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        addNum.text = "" + addtionInfo.addvalue;
    }

    private void SuperLevelUp()
    {
        // Moves focus to the jump button and recomputes the price and level gain before any money
        // check, so the values checked and saved are current.
        control.ChangeChooseBtn(UIManager.GetInstance().AddTvBtnG(buttonSuper));
        SuperButtonOnchoose(true);
        // The save is changed only if IsMoneyEnough returns true for superPrice.
        if (GameManager.GetInstance().IsMoneyEnough(1, superPrice, true))
        {
            SetControllerState("c2", 3);
            Refresh(false);
            GameManager.savedata.AddFixedEquipLv(herosave.id, index + 1, superUplevel);
            // Daily-task progress grows by the number of levels gained, not by one.
            GameManager.savedata.dailytaskprogress.equipuplvtimes += superUplevel;
            GameManager.savedata.SaveDailyTaskProgress();

            mono.StartCoroutine(BuyOK(true));
            HeroPanel.GetInstance().FixedChangedRefresh();
        }
    }


    public void OnClick()
    {
        if (herosave.fixedequiplvlist[index] == 50)
        {
            // At level 50 the click only shows a notice.
            NoticePanel.GetInstance().Refresh("已升至满级！", false, null, false, false, null);

        }
        else if ((herosave.fixedequiplvlist[index] % 10 == 0) && (herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index]))
        {
            // In the star-up state the click spends the tier's material. If UseMaterial fails, the
            // panel hides, records Equip as the way back, and opens the quick-get panel for that
            // material.
            if (GameManager.savedata.UseMaterial(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1], equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1], false))
            {
                SetControllerState("c2", 3);
                Refresh(false);
                // Raises the step, so WaitAddNumAni draws the next tier's art and addition.
                GameManager.savedata.AddFixedEquipStar(herosave.id, index + 1);
                mono.StartCoroutine(BuyOK(false));
                HeroPanel.GetInstance().FixedChangedRefresh();
            }
            else
            {
                gcom.visible = false;
                GameManager.GetInstance().backtype = BackMainType.Equip;
                gcom.GetChild("fx").visible = false;
                QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1]));
                UIManager.GetInstance().Notice("[color=#FF0000]材料不足！[/color]", 0);
            }
        }
        else
        {
            control.ChangeChooseBtn(UIManager.GetInstance().AddTvBtnG(button));
            OneButtonOnchoose(true);
            // While the guide is unfinished the level-up goes ahead without a money check, because
            // the || skips IsMoneyEnough.
            if (!Guide03.GetInstance().guideOver || GameManager.GetInstance().IsMoneyEnough(1, GameManager.localdata.GetFixedEquipPrice(herosave.fixedequiplvlist[index], herosave.GetInfo().quality), true))
            {
                GameManager.savedata.dailytaskprogress.equipuplvtimes++;
                GameManager.savedata.SaveDailyTaskProgress();
                SetControllerState("c2", 3);
                Refresh(false);
                // Refresh(false) runs before this save change so the old numbers stay on screen,
                // and the BuyOK coroutine then reveals the new level.
                GameManager.savedata.AddFixedEquipLv(herosave.id, index + 1, 1);
                mono.StartCoroutine(BuyOK());
                HeroPanel.GetInstance().FixedChangedRefresh();
            }
        }

    }

    /// <summary>
    /// Opens the material source panel for the current tier's star material, as the failed star-up
    /// path does, and hides this panel until the player returns.
    /// </summary>
    public void OpenByBackType()
    {
        gcom.visible = false;
        GameManager.GetInstance().backtype = BackMainType.Equip;
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1]));
        QuickGetPanel.GetInstance().OpenByBackType();
    }

    public override void Show(bool b)
    {
        // Builds the component from the hero package whenever gcom or transform is missing, then
        // registers the panel when it is shown. Hiding unregisters and disposes it.
        if (gcom == null || transform == null)
        {
            GComponent gc=UIPackage.CreateObject("hero", "FixedEquipPanel").asCom;
            GRoot.inst.AddChild(gc);
            Init( gc);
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
            Dispose();
        }
    }
}
