/*
 * Drives one special hero card: unlocking it, paying for level-ups, opening the breakthrough panel
 * and playing the upgrade effect. Refresh reads the hero's save and picks the button mode, price
 * and model. On a full refresh it also records the level and step that UpAni later counts up from.
 * OnClick chooses the action from the save state, and ShowFx runs UpAni on a coroutine host,
 * restarting it if one is already running. UpAni plays a transition and effect, counts up the
 * gains, rolls the power and attack digits, and ends with a full Refresh that re-enables the back
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones;
using DG.Tweening;
using UnityEngine;
using FairyGUI;

public class SpecialHeroUI : GPanelBase
{
    /// <summary>
    /// Id of the hero graph currently wrapped into the "graph" child; starting at 0 makes the first
    /// Refresh build it, since heroGraphId is never below 1001.
    /// </summary>
    private int heroGraphIdOld = 0;

    public int specialHeroId;
    public SpecialHeroSave specialherosave = null;
    public SpecialHeroInfo specialheroInfo = null;
    /// <summary>
    /// Baseline level and step recorded by a full Refresh; UpAni measures the gains it counts up
    /// from these.
    /// </summary>
    private int oldLv;
    private int oldStep;
    private MonoComponent mono;

    /// <summary>
    /// Running effect coroutine, or null when idle; ShowFx checks it to cut short an effect that is
    /// still playing.
    /// </summary>
    Coroutine ani = null;

    public TVBtnG tvBtnG;
    public GObject levelText;
    public GObject priceText;
    public GObject attackText;
    public GObject attackNum;
    public GObject powerText;
    /// <summary>
    /// addTextField and text are paired by index with the values in UpAni: index 0 is fight power,
    /// index 1 is attack.
    /// </summary>
    List<GObject> addTextField = new List<GObject>();
    List<GObject> text = new List<GObject>();

    public override void Init(GComponent c)
    {
        base.Init(c);

        tvBtnG = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("buttonBg"));
        gcom.GetChild("buttonBg").onClick.Add(OnClick);
        levelText = gcom.GetChild("levelText");
        priceText = gcom.GetChild("priceText");
        attackText = gcom.GetChild("attackText");
        attackNum = gcom.GetChild("attackNum");
        powerText = gcom.GetChild("fightpower");
        text.Clear();
        text.Add(powerText);
        text.Add(attackText);

        addTextField.Clear();
        addTextField.Add(gcom.GetChild("add1").asTextField);
        addTextField.Add(gcom.GetChild("add2").asTextField);

        // The level-up clip hides and stops itself once its single play finishes, so UpAni only
        // has to make it visible and start it.
        gcom.GetChild("lvup").asMovieClip.onPlayEnd.Add(() =>
        {
            gcom.GetChild("lvup").visible = false;
            gcom.GetChild("lvup").asMovieClip.playing = false;
        });
        gcom.GetChild("lvup").asMovieClip.SetPlaySettings(0, -1, 1, -1);
        gcom.GetChild("lvup").asMovieClip.playing = false;

        // Config is taken from the first entry of the special hero list, whatever specialHeroId
        // holds.
        specialheroInfo = GameManager.localdata.specialherolist[0];
        heroGraphIdOld = 0;

        // Coroutines need a MonoBehaviour host, so one is added to this panel's GameObject.
        mono = transform.gameObject.AddComponent<MonoComponent>();
    }

    void ShowFx(bool step)
    {
        // The back button stays locked for the whole effect; UpAni releases it at the end.
        SpecialHeroPanel.GetInstance().SetBackBtn(false);

        // A running effect is cut short: Refresh resets oldLv and oldStep to the current save and
        // the new effect starts from there. For a breakthrough the save has already advanced
        // before this call, since the step panel upgrades it and then runs the callback, so
        // stepDown lowers the baseline step by one to keep the gain.
        if (ani != null)
        {
            mono.StopCoroutine(ani);
            gcom.GetTransition("t0").Stop();
            Refresh(true,step);
            gcom.GetChild("lvup").visible = false;
            gcom.GetChild("lvup").asMovieClip.playing = false;

            ani = mono.StartCoroutine(UpAni(step,step));
        }
        else
            ani = mono.StartCoroutine(UpAni(step, false));
    }

    public IEnumerator UpAni(bool step, bool stepDown)
    {
        GameObject fxObj = null;
        // The step flag picks transition t2 and one effect prefab for a breakthrough, or t1, the
        // level-up clip and another prefab for a level-up.
        if (step)
        {
            gcom.GetTransition("t2").Play();
            fxObj = Instantiate(Resources.Load("sgry/fx/ui/BeamUpCloudYellow")) as GameObject;
        }
        else
        {
            gcom.GetTransition("t1").Play();

            gcom.GetChild("lvup").visible = true;
            gcom.GetChild("lvup").asMovieClip.SetPlaySettings(0, -1, 1, -1);
            gcom.GetChild("lvup").asMovieClip.playing = true;

            fxObj = Instantiate(Resources.Load("sgry/fx/ui/YellowLightJump")) as GameObject;
        }
        GoWrapper go = new GoWrapper(fxObj);
        // The previous effect's display object is disposed before the new wrapper replaces it.
        if (gcom.GetChild("fx").displayObject != null)
        {
            gcom.GetChild("fx").displayObject.Dispose();
        }
        gcom.GetChild("fx").asGraph.SetNativeObject(go);
        gcom.GetChild("fx").visible = true;
		
        // 30 fixed updates pass before the numbers animate; by then OnClick has already written
        // the upgraded save, which the sums below read.
        for(int i=0; i<30; i++){
            yield return new WaitForFixedUpdate();
        }
        gcom.GetTransition("t0").Play();

        float[] addText = { 0, 0 };
        // Each gain is split into ten increments plus 0.01, so ten additions total the gain plus
        // 0.1 and truncation still reaches the full gain despite float error. Example: power
        // rising by 25 gives 2.51 per step, shown as +2, +5, +7 up to +25.
        float[] addNum = { 0.01f + (GameManager.GetInstance().GetSpecialPower(specialherosave.lv, specialherosave.step) - GameManager.GetInstance().GetSpecialPower(oldLv, oldStep + (stepDown ? -1 : 0))) / 10f,
              0.01f+ (GameManager.GetInstance().GetSpecialHeroAtt(specialherosave.lv, specialherosave.step, false) - GameManager.GetInstance().GetSpecialHeroAtt(oldLv, oldStep + (stepDown ? -1 : 0), false)) / 10f };

        for (int i = 0; i < 10; i++)
        {
            for (int a = 0; a < addText.Length; a++)
            {
                addText[a] += addNum[a];
                addTextField[a].text = "+" + (int)addText[a];
            }
            
            for(int j=0; j < 4; j++)
                yield return new WaitForFixedUpdate();
        }

        // weishu holds floor(log10) of each final value and tempNum keeps only its leading digit.
        // Example: 4372 gives weishu 3 and tempNum 4000.
        int[] weishu = { (int)Mathf.Log10(GameManager.GetInstance().GetSpecialPower(specialherosave.lv, specialherosave.step)), (int)Mathf.Log10(GameManager.GetInstance().GetSpecialHeroAtt(specialherosave.lv, specialherosave.step, false)) };
        int[] tempNum = { (int)(GameManager.GetInstance().GetSpecialPower(specialherosave.lv, specialherosave.step) / Mathf.Pow(10, weishu[0])) * (int)Mathf.Pow(10, weishu[0]),
                                                    (int)(GameManager.GetInstance().GetSpecialHeroAtt(specialherosave.lv, specialherosave.step, false) / Mathf.Pow(10, weishu[1])) * (int)Mathf.Pow(10, weishu[1])};

        bool b = true;
        // Six rolling frames: the lower weishu digits are random 1 to 9, and the leading digit
        // alternates between one higher (one lower when it is 9) and its true value. For 4000 the
        // display flips between 5xxx and 4xxx.
        for (int i = 0; i < 6; i++)
        {
            for (int a = 0; a < weishu.Length; a++)
            {
                int num = 0;
                for (int j = 0; j < weishu[a]; j++)
                {
                    num += (int)(UnityEngine.Random.Range(1, 10) * Mathf.Pow(10, j));
                }

                if (b)
                {
                    if(tempNum[a]/ Mathf.Pow(10, weishu[a]) == 9)
                        num += tempNum[a] - (int)Mathf.Pow(10, weishu[a]);
                    else
                        num += tempNum[a] + (int)Mathf.Pow(10, weishu[a]);
                }
                else
                    num += tempNum[a];

                text[a].text = string.Empty + num;
            }

            b = !b;
            for(int j=0; j < 5; j++)
                yield return new WaitForFixedUpdate();
        }
        // Final values replace the rolling numbers, then the back button and the coroutine slot
        // are released.
        Refresh(true, false);
        SpecialHeroPanel.GetInstance().SetBackBtn(true);
        ani = null;
    }

    /// <summary>
    /// all controls whether power and attack are rewritten and the baseline for UpAni is recorded;
    /// stepDown shows them one step lower, for a breakthrough the save already holds.
    /// </summary>
    public void Refresh(bool all = true, bool stepDown = false)
    {
        // Graph id follows the step: 1001 when locked or at step 1, 1002 at step 2, 1003 at step
        // 3.
        int heroGraphId = 1001;
        specialherosave = GameManager.savedata.GetSpecialHeroSave(specialHeroId);
        // A null save means the hero is still locked: controller state 0, with unlock price and
        // base attack from config.
        if (specialherosave == null)
        {
            gcom.text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.specialherolist[0].name[0] + "[/color]";
            SetControllerState("c1",0);

            // The unlock price overwrites the label unless the label already holds that fixed
            // text.
            if(priceText.text!="免费")
                priceText.text = specialheroInfo.unlockPrice + string.Empty;

            attackText.text = string.Empty + GameManager.localdata.specialherolist[0].att ;
        }
        else
        {
            if (specialherosave.step == 2)
                heroGraphId = 1002;
            else if (specialherosave.step == 3)
                heroGraphId = 1003;

            gcom.text = "[color=#FFFFFF,#FFD500]" + GameManager.localdata.specialherolist[0].name[specialherosave.step-1] + "[/color]";


            // c1 picks the button mode: 3 at level 30, 2 when a breakthrough is due, else 1. A
            // breakthrough is due at a multiple of 10 whose tier, lv/10+1, exceeds the step: level
            // 10 at step 1 gives 2 > 1, while level 10 at step 2 falls through to level-up.
            if (specialherosave.lv == 30)
                SetControllerState("c1",3);
            else if (specialherosave.lv % 10 == 0 && (specialherosave.lv / 10 + 1) > specialherosave.step)
                SetControllerState("c1",2);
            else
                SetControllerState("c1",1);

            // lvUpPrice is indexed by lv-1, the cost to leave the current level; it turns red when
            // the account has fewer coins.
            if (specialheroInfo.lvUpPrice[specialherosave.lv-1] > GameManager.savedata.account.coin)
                priceText.text = "[color=#FF0000]" + specialheroInfo.lvUpPrice[specialherosave.lv-1] + "[/color]";
            else
                priceText.text = specialheroInfo.lvUpPrice[specialherosave.lv-1] + string.Empty;

            levelText.text = "等级：" + specialherosave.lv;

            RefreshRedPoint();

            if (all)
            {
                oldLv = specialherosave.lv;
                oldStep = specialherosave.step;
                powerText.text = string.Empty+GameManager.GetInstance().GetSpecialPower(specialherosave.lv, specialherosave.step + (stepDown ? -1 : 0));
                attackText.text = string.Empty + GameManager.GetInstance().GetSpecialHeroAtt(specialherosave.lv, specialherosave.step + (stepDown ? -1 : 0), false);
            }
        }

        // The hero model is rebuilt only when the graph id changes, so ordinary level-ups keep the
        // existing wrapper.
        bool reset = (heroGraphIdOld != heroGraphId);
        if (reset)
        {
            heroGraphIdOld = heroGraphId;
            GameObject obj = Instantiate(Resources.Load<GameObject>("sgry/hero0" + heroGraphId));
            SkeletonAnimation skeletonAnimation = obj.transform.GetComponentInChildren<SkeletonAnimation>();
           
            skeletonAnimation.transform.localScale = new Vector3(120, 120, 120);
            GoWrapper wrapper = new GoWrapper(skeletonAnimation.gameObject);
            if (gcom.GetChild("graph").displayObject != null)
            {
                gcom.GetChild("graph").displayObject.Dispose();
            }
            gcom.GetChild("graph").asGraph.SetNativeObject(wrapper);
            Destroy(obj);   //必须删除！否则会有影子
        }
    }

    void RefreshRedPoint()
    {
        // Same breakthrough test as Refresh, limited to steps below 3. Step 1 uses the ID10/Num10
        // material pair and step 2 the ID20/Num20 pair; the red point turns on when the owned
        // count, zero without a save entry, reaches the required number.
        if (specialherosave.lv % 10 == 0 && (specialherosave.lv / 10 + 1) > specialherosave.step && specialherosave.step < 3)
        {
            int materialId=0;
            int materialNum=0;
            if (specialherosave.step == 1)
            {
                materialId = GameManager.localdata.specialherolist[0].materialID10;
                materialNum = GameManager.localdata.specialherolist[0].materialNum10;
            }
            else
            {
                materialId = GameManager.localdata.specialherolist[0].materialID20;
                materialNum = GameManager.localdata.specialherolist[0].materialNum20;
            }

            MaterialInfo materialInfo = GameManager.localdata.GetMaterialById(materialId);
            int star = 0;
            if (GameManager.savedata.GetMaterialSave(materialId) != null)
                star = GameManager.savedata.GetMaterialSave(materialId).count;

            if (star >= materialNum)
                SetControllerState("redpoint", 1);
            else
                SetControllerState("redpoint", 0);

        }
        else
            SetControllerState("redpoint", 0);
    }

    /// <summary>
    /// Handles the single action button by state: max-level notice, breakthrough panel, paid
    /// level-up, or unlock for a locked hero.
    /// </summary>
    public void OnClick()
    {
        if (specialherosave != null)
        {
            if (specialherosave.lv == 30)
                NoticePanel.GetInstance().Refresh("已升至满级！", false);
            else if (specialherosave.lv % 10 == 0 && (specialherosave.lv / 10 + 1) > specialherosave.step)
            {
                // The breakthrough effect runs as the step panel's callback, after that panel has
                // upgraded the save.
                SpecialHeroStepPanel.GetInstance().Refresh(specialHeroId,specialherosave.lv, specialherosave.step, delegate { ShowFx(true); });
                SpecialHeroPanel.GetInstance().backIndex = specialHeroId;
            }
            else if (GameManager.GetInstance().IsMoneyEnough(1, specialheroInfo.lvUpPrice[specialherosave.lv-1], true))
            {
                GameManager.savedata.dailytaskprogress.specialherouplvtimes++;
                GameManager.savedata.SaveDailyTaskProgress();

                // ShowFx comes before the save is upgraded; the coroutine only reads the new
                // values after its first 30 fixed updates.
                ShowFx(false);
                GameManager.savedata.UpToLvSpecialHeroSave(specialHeroId);
                UIManager.GetInstance().RefreshAccount();
                SpecialHeroPanel.GetInstance().RefreshAll(false);
                MainMenu.GetInstance().RefreshRedPoint();
            }
        }
        else
        {
            // Hero id 2 unlocks without the confirmation dialog; other ids confirm first and pass
            // Unlock as the callback.
            if(specialHeroId==2)
            {
                Unlock();
            }
            else
                NoticePanel.GetInstance().Refresh("是否使用" + specialheroInfo.unlockPrice + "<img src = 'ui://Lib/UI_zjm_ybb' width='40' height='40'/>解锁?", true, Unlock);
        }
    }

    public void Unlock()
    {
        // Id 2 also skips the currency type 2 payment check.
        if (specialHeroId==2 || GameManager.GetInstance().IsMoneyEnough(2, specialheroInfo.unlockPrice, true))
        {
            GameManager.savedata.AddSpecialHero(specialHeroId);
            AudioManager.GetInstance().PlaySound("ui/UI_junzhu1");
            UnlockHeroPanel.GetInstance().Show(true);
            Refresh(true,false);
            UIManager.GetInstance().RefreshAccount();
        }
    }
}
