/*
 * Runs the opening storybook as a singleton panel. Show loads the packages and builds the view,
 * and Init wires up a page-turning book, a continue button and a per-frame Update. Each finished
 * turn lands in OnTurnComplete, which advances the page counter and then does one of two things:
 * it types narration that ends in PrintOver, or it queues TurnPageAni for an automatic next turn.
 * Holding the skip key fills a bar in Update, and once the bar is full, CloseAct tears the panel
 * down and starts the battle.
 */
using DG.Tweening;
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryPanel : GPanelBase
{
    private static StoryPanel _instance;
    public GObject skipbtn;
    /// <summary>
    /// Seconds the skip hint stays visible after the key is released, with the last second used for
    /// fading out. It is reset to 2 on every held frame and again when the hint hides.
    /// </summary>
    private float vistime = 2f;
    private GImage fillimage;
    private GComponent _mainView;
    private FairyBook _book;
    /// <summary>
    /// Counts finished turns, with an extra step at spreads 2 and 4 because each of those shows two
    /// texts. Because of that extra step, the values 2 and 4 never reach TurnPageAni.
    /// </summary>
    public int page;
    private GObject continuebtn;
    private ControlUITVG control;
    /// <summary>
    /// StartPrint reads entries 0 to 4, so this list must hold at least five typers before the
    /// first turn completes.
    /// </summary>
    public List<Typer> typerList = new List<Typer>();
    private MonoComponent mono;

    public StoryPanel()
    {
    }

    public static StoryPanel GetInstance()
    {
        if (_instance == null)
        {
            // Dispose clears this field, so the next call after a close builds a fresh panel.
            _instance = new StoryPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        this._mainView = c;
        // The cast works only because Show registered FairyBook as the extension for the book item
        // before the view was created.
        this._book = (FairyBook)this._mainView.GetChild("book");
        this._book.SetSoftShadowResource("ui://TurnPage/shadow_soft");
        this._book.pageRenderer = this.RenderPage;
        this._book.pageCount = 50;
        this._book.currentPage = 0;
        this._book.ShowCover(FairyBook.CoverType.Front, false);
        this._book.onTurnComplete.Add(this.OnTurnComplete);
        GearBase.disableAllTweenEffect = true;
        GearBase.disableAllTweenEffect = false;
        this.control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        this.continuebtn = c.GetChild("ContinueBtn");
        this.continuebtn.onClick.Add(() =>
        {
            TurnPageAni();
        });
        List<TVBtnG> buttons = new List<TVBtnG>();
        TVBtnG item = UIManager.GetInstance().AddTvBtnG(this.continuebtn);
        buttons.Add(item);
        this.control.refreshButtonsTable(buttons, buttons.Count, buttons.Count, 1, 0, 0);
        mono = base.transform.gameObject.AddComponent<MonoComponent>();
        // The panel's Update runs once per frame through the OnUpdate hook of this added
        // component.
        mono.OnUpdate = Update;

        // Loads a glow effect prefab and shows it inside the "fx" graph through a GoWrapper.
        GameObject fx = Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow6")) as GameObject;
        GoWrapper fx_wra = new GoWrapper(fx);
        this.gcom.GetChild("fx").asGraph.SetNativeObject(fx_wra);

        skipbtn = c.GetChild("skip");
        skipbtn.alpha = 0f;
        fillimage = skipbtn.asCom.GetChild("load").asImage;
    }

    public override void Dispose()
    {
        base.Dispose();
        _instance = null;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.JoystickButton1))
        {
            // The bar fills at one unit per unscaled second, so about one second of holding
            // reaches 1, even when time is scaled or paused.
            float fillAmount = fillimage.fillAmount;
            float fillDeltaTime = Time.unscaledDeltaTime / 1f;
            if (fillAmount >= 1)//满了取消背景音乐
            {
                // A full bar ends the story early: CloseAct unloads the packages, disposes the
                // panel and starts the battle.
                CloseAct();
                fillimage.fillAmount = 0;
            }
            else
            {
                fillimage.fillAmount = fillAmount + fillDeltaTime;
            }
            // Every held frame shows the hint at full opacity and restarts its two-second timer.
            skipbtn.alpha = 1;
            vistime = 2;
            return;
        }
        else if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            // Releasing the key drops the progress, so a skip needs one continuous hold.
            fillimage.fillAmount = 0;
        }
        if (skipbtn.alpha > 0)
        {
            if (vistime > 0)
            {
                vistime = vistime - Time.unscaledDeltaTime;
                // The hint fades during the last second of the timer, losing as much alpha as time
                // passes. For example, alpha is 1 at vistime 1 and about 0.5 at vistime 0.5.
                if (vistime <= 1)
                {
                    float alpha = skipbtn.alpha - Time.unscaledDeltaTime / 1f;
                    if (alpha < 0)
                    {
                        alpha = 0;
                    }
                    skipbtn.alpha = alpha;
                }
            }
            else
            {
                skipbtn.alpha = 0;
                vistime = 2;
            }
        }
    }

    /// <summary>
    /// Starts the next turn at a pace chosen from page. Pages 0, 1 and 3 are manual turns, 5 is the
    /// hand-off, and 6 to 14 are faster automatic turns; from 15 on nothing turns, so the automatic
    /// chain stops.
    /// </summary>
    void TurnPageAni()
    { 
        switch (this.page)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                // Key input stays off while the turn and the typing run; PrintOver turns it back
                // on.
                UIControlG.CanResponseKeyControlUITV = false;
                this._book.TurnNext();
                this._mainView.GetController("bookPos").selectedIndex = 1;
                this.continuebtn.visible = false;
                return;
            case 5:
                // On the last narration spread, the panel is hidden through Continue before the
                // final run of automatic turns begins.
                this.Continue();
                this._book.TurnNext();
                this.continuebtn.visible = false;
                return;
            case 6:
            case 7:
                // Each turn gets slightly shorter: page 6 takes 0.68 seconds and page 7 takes
                // 0.66.
                FairyBook.EffectDuration = 0.8f - this.page * 0.02f;
                this._book.TurnNext();
                return;
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
                // Continues the speed-up from a shorter base: page 8 gives 0.26 seconds and page
                // 10 gives 0.22. From page 12 the result is 0.18 or less, so it is clamped to 0.2.
                FairyBook.EffectDuration = 0.28f - (this.page - 7) * 0.02f;
                if (FairyBook.EffectDuration < 0.2f)
                {
                    FairyBook.EffectDuration = 0.2f;
                }
                this._book.TurnNext();
                return;
            default:
                return;
        }
    }

    private void StartPrint(int index, System.Action action)
    {
        // Maps narration steps to typers out of list order: steps 1 to 5 use entries 0, 2, 1, 4
        // and 3. Any other index types nothing and never calls the action.
        switch (index)
        {
            case 1:
                this.typerList[0].StartType("        东汉末年，朝廷政治黑暗，十常侍横行朝野，人民饱受此现象恶果。", action);
                break;
            case 2:
                this.typerList[2].StartType("        随后，黄巾起义爆发，各地发生叛乱，朝廷无力招架只好放权给各地诸侯。", action);
                break;
            case 3:
                this.typerList[1].StartType("        虽成功镇压叛乱，但此时董卓趁势入京夺取政权，诛杀十常侍，废少帝立献帝。", action);
                break;
            case 4:
                this.typerList[4].StartType("        一时间天下大乱，各诸侯们纷纷起兵自立，造成了群雄割据的混乱局面。", action);
                break;
            case 5:
                this.typerList[3].StartType("        从此开启了近一百年的“三国乱世”，而我们的故事便从这里开始。", action);
                break;
        }
    }

    private void PrintOver()
    {
        this.continuebtn.visible = true;
        UIControlG.CanResponseKeyControlUITV = true;
    }

    private void OnTurnComplete()
    {
        // Trace: a turn from page 0 reaches 1 and types step 1. From 1 it reaches 2, jumps to 3
        // and types steps 2 then 3; from 3 it reaches 4, jumps to 5 and types steps 4 then 5.
        // Every later turn schedules the next one.
        page++;

        if (page == 1)
        {
            StartPrint(1, () => PrintOver());
        }
        else if (page == 2)
        {
            page++;
            StartPrint(2, () => StartPrint(3, () => PrintOver()));
        }
        else if (page == 4)
        {
            page++;
            StartPrint(4, () => StartPrint(5, () => PrintOver()));
        }
        else if (gcom != null && transform != null)
        {
            // The gcom and transform checks stop automatic turning once the panel has been torn
            // down.
            mono.StartCoroutine(WaitTurnPage());
        }
    }

    IEnumerator WaitTurnPage()
    {
        yield return new WaitForEndOfFrame();
        // Checked again because the panel can be disposed during the wait, for example by a skip.
        if (gcom != null && transform != null)
        {
            TurnPageAni();
        }
    }

    private void RenderPage(int index, GComponent page)
    {
        ((BookPage)page).render(index);
    }

    private void Continue()
    {
        // Hides the panel and turns key input off, but only while the continue button is showing.
        if (this.continuebtn.visible)
        {
            UIControlG.CanResponseKeyControlUITV = false;
            this.Show(false);
        }
    }

    private void CloseAct()
    {
        // Key input is turned back on here because a skip can happen while TurnPageAni has it
        // disabled.
        UIControlG.CanResponseKeyControlUITV = true;
        AudioManager.GetInstance().ChangeBGM("NULL");
        UIPackage.RemovePackage("ui/TurnPage");
        // The main package is removed only if it is currently loaded.
        if (UIPackage.GetByName("main") != null)
        {
            UIPackage.RemovePackage("ui/main");
        }
        // Dispose clears the singleton before the battle starts.
        this.Dispose();
        BattleManager.GetInstance().StartBattle();
    }

    public override void Show(bool b)
    {
        // Builds the view once per instance. The extensions must be registered before CreateObject
        // so that the book and its pages are created as FairyBook and BookPage.
        if (gcom == null)
        {
            UIPackage.AddPackage("ui/main");
            UIPackage.AddPackage("ui/TurnPage");
            UIObjectFactory.SetPackageItemExtension("ui://TurnPage/Book", typeof(FairyBook));
            UIObjectFactory.SetPackageItemExtension("ui://TurnPage/Page", typeof(BookPage));
            GComponent c = UIPackage.CreateObject("TurnPage", "Main").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Registers the turn and the teardown as the panel's open and close actions.
            openAct = TurnPageAni;
            closeAct = CloseAct;
        }

        if (b)
        {
            UIControlG.GetInstance().changeUIImmediatly(this);
            AudioManager.GetInstance().ChangeBGM("bg_battle");
            AudioManager.GetInstance().SetVolume(0.3f);
        }
        else
        {
        }
        base.Show(b);
    }
}
