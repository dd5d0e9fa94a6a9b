/*
 * Runs the home-base screen as a single FairyGUI panel that is built lazily. It credits coin and
 * stamina to the save data, draws their fill levels on two building widgets and keeps the
 * notification dots on the building and mission buttons current. Open shows the view, building it
 * on first use, then credits offline time once per run, creates a save if none exists, redraws and
 * may start the tutorial. After that a MonoComponent calls Update every frame, which settles
 * online production in 60-second steps counted from lastGetTime and rechecks missions every 3
 * seconds. Resource state lives in GameManager.savedata.countrysave; the building widgets and
 * BuildingPanel only display it and are redrawn after each change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using System;
using Spine.Unity;

/// <summary>
/// One instance is reached through GetInstance, and its view is created inside Show, so the fields
/// holding UI objects stay null until the first Show(true).
/// </summary>
public class CountryPanel : GPanelBase
{
    private static CountryPanel _instance;
    /// <summary>
    /// Set to the saved coin collection time when offline production is credited.
    /// </summary>
    public System.DateTime LastOnlieTime = System.DateTime.MinValue;
    /// <summary>
    /// Frame hook that Init finds or adds; its OnUpdate drives Update.
    /// </summary>
    MonoComponent mono;
    /// <summary>
    /// Length in seconds of one online production step; all elapsed-time math divides by it and
    /// drops the remainder.
    /// </summary>
    int onlineRefreshTime = 60;

    public GObject desBtn;
    public GObject historyBtn;
    public GObject mineBtn;
    public GObject fightBtn;
    public GObject sendBtn;
    /// <summary>
    /// Start of the current unsettled online period. MinValue means no settlement has happened yet,
    /// so the first Update sets it to now. Each settlement then moves it forward by whole steps
    /// only.
    /// </summary>
    public System.DateTime lastGetTime = System.DateTime.MinValue;//最后一次结算时间 用来展示红点
    /// <summary>
    /// Countdown in seconds until the next mission dot check; reset to 3 after each check.
    /// </summary>
    float checkMissionTime = 3;//刷新红点间隔
    public GObject coinMineBuild;
    public GObject powerMineBuild;
    public GObject titleObj;
    public GObject expBarObj;
    /// <summary>
    /// Holds only the hero roles placed by InitScene; soldier roles are created but not kept here.
    /// </summary>
    List<CountryRole> rolelist = new List<CountryRole>();

    public ControlUITVG control;
    public static CountryPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryPanel();
        }
        return _instance;
    }

	public override void Init(GComponent c)
	{
        base.Init(c);

        // The TV control component sits on the panel's own GameObject, so it lives and dies with
        // the view.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var _backBtn =  c.GetChild("CloseBtn");
        _backBtn.onClick.Add(Close);
        // The back button closes the panel on click and is also registered with the TV control for
        // remote focus.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(_backBtn);

        desBtn = c.GetChild("DesBtn");
        historyBtn = c.GetChild("HistoryBtn");
        mineBtn = c.GetChild("MineBtn");
        fightBtn = c.GetChild("FightBtn");
        sendBtn = c.GetChild("SendBtn");
        coinMineBuild = c.GetChild("CoinMineBuild");
        powerMineBuild = c.GetChild("PowerMineBuild");
        Debug.Log("coinMineBuild: " + coinMineBuild + "!!" + desBtn);
        Debug.Log("coinMineBuild !: " + coinMineBuild.asCom.GetChild("action"));
        // The floating '+N' popups start hidden; playAddCoin and playAddPower show them for one
        // transition.
        coinMineBuild.asCom.GetChild("action").visible = false;
        powerMineBuild.asCom.GetChild("action").visible = false;
        titleObj = c.GetChild("title");
        expBarObj = c.GetChild("expBar");

        desBtn.onClick.Add(DesBtn);
        historyBtn.onClick.Add(HistoryBtn);
        mineBtn.onClick.Add(MineBtn);
        fightBtn.onClick.Add(FightBtn);
        sendBtn.onClick.Add(SendBtn);

        // The same buttons wrapped for remote-control focus; list order decides their order in the
        // focus table built below.
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(desBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(historyBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(mineBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(sendBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(fightBtn));

        control.refreshButtonsTable(btns, btns.Count, btns.Count, 0, 3, 0);

        // Runs when a child panel hands control back. The view is shown again, redrawn from save
        // data that may have changed meanwhile, and the notice panel is reopened.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            RefreshUi();
            CountryNoticePanel.GetInstance().Open();
        };

        // Reuses an existing MonoComponent so a rebuilt view does not stack a second one;
        // assigning OnUpdate replaces any earlier handler.
        mono = transform.gameObject.GetComponent<MonoComponent>();
        if (mono == null)
        {
            mono = transform.gameObject.AddComponent<MonoComponent>();
        }
        mono.OnUpdate = Update;

        // Scene actors are added to gcom and placed relative to its children, so this has to come
        // after the lookups above.
        InitScene();
    }


    /// <summary>
    /// Fills the scene with the fx effects on both buildings, fixed rows of guard soldiers,
    /// randomly chosen walking soldiers and up to three heroes drawn from the usable hero list.
    /// Each picked hero is removed from the list, so none appears twice. Each hero slot is skipped
    /// once the list is empty.
    /// </summary>
    private void InitScene()
    {
        powerMineBuild.asCom.GetChild("fx").asGraph.SetNativeObject(new GoWrapper(UnityEngine.GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("sgry/fx/ui/smoke01"))));
        coinMineBuild.asCom.GetChild("fx").asGraph.SetNativeObject(new GoWrapper(UnityEngine.GameObject.Instantiate(Resources.Load<UnityEngine.GameObject>("sgry/fx/ui/smoke02"))));

        // The queue holds positions while InitSkeleton consumes them, and facing is read from how
        // many remain after each dequeue. Here the counts are 3, 2, 1, 0, so the first two guards
        // get x scale 100 and the last two get -100, which mirrors them.
        Queue<Vector3> queue = new Queue<Vector3>();
        queue.Enqueue(new Vector3(489, 345));
        queue.Enqueue(new Vector3(447, 345));
        queue.Enqueue(new Vector3(639, 345));
        queue.Enqueue(new Vector3(676, 345));
        while (queue.Count > 0)
        {
            InitSkeleton("soldier01", queue.Dequeue(), new Vector3(100 * (queue.Count >= 2 ? 1 : -1), 100, 100));
        }
        InitSkeleton("soldier04", new Vector3(400, 345), new Vector3(100, 100, 100));
        InitSkeleton("soldier04", new Vector3(723, 345), new Vector3(-100, 100, 100));
        // The queue is empty again, so it is reused here: remaining counts of 1 then 0 give one
        // guard facing each way.
        queue.Enqueue(new Vector3(520,285));
        queue.Enqueue(new Vector3(609,285));
        while (queue.Count > 0)
        {
            InitSkeleton("soldier02", queue.Dequeue(), new Vector3(100 * (queue.Count >= 1 ? 1 : -1), 100, 100));
        }
        // Random.Range with ints excludes the upper bound, so 1 to 5 picks the prefabs soldier01
        // to soldier05.
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1,6), new Vector3(850,550), new Vector3(100,100,100), 0, CountryRoleType.SOLDIERMOVE);
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(500, 520), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);

        //#随机出现的武将走动#
        List<int> herolist = GameManager.savedata.GetHeroCanuseInCountry();
        if(herolist.Count > 0)
        {
            int r = UnityEngine.Random.Range(0, herolist.Count);
            var role = InitCountryRole("hero0" + herolist[r], new Vector3(750+38, 480+38), new Vector3(65, 65, 65), herolist[r], CountryRoleType.HEROMOVE);
            rolelist.Add(role);
            herolist.RemoveAt(r);
        }


        //战斗#随机出现武将攻击、或者刷野
        if (UnityEngine.Random.Range(0, 100) < 50 && herolist.Count>0)
        {
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                int r = UnityEngine.Random.Range(0, herolist.Count);
                var role = InitCountryRole("hero0" + herolist[r], new Vector3(150, 495), new Vector3(65, 65, 65), herolist[r], CountryRoleType.HEROSTAND);
                rolelist.Add(role);
                herolist.RemoveAt(r);
            }
            else
            {
                InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(210, 510), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERATTACK);
                // Range(6, 11) yields 6 to 10, appended directly after the 'soldier0' prefix.
                InitCountryRole("soldier0" + UnityEngine.Random.Range(6, 11), new Vector3(120, 500), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERBAD);
                int r = UnityEngine.Random.Range(0, herolist.Count);
                var role = InitCountryRole("hero0" + herolist[r], new Vector3(210, 477+8), new Vector3(65, 65, 65), herolist[r], CountryRoleType.HEROATTACK);
                // Mirrored horizontally; the SOLDIERBAD soldier stands further left, at x 120.
                role.skeleton.skeleton.flipX = true;
                rolelist.Add(role);
                herolist.RemoveAt(r);
            }
            
        }
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(700,490), new Vector3(100,100,100), 0, CountryRoleType.SOLDIERMOVE);
        InitCountryRole("soldier0" + UnityEngine.Random.Range(1, 6), new Vector3(1000 , 490), new Vector3(100, 100, 100), 0, CountryRoleType.SOLDIERMOVE);
        //#随机出现的武将走动#
        if (herolist.Count > 0)
        {
            int r = UnityEngine.Random.Range(0, herolist.Count);
            var role = InitCountryRole("hero0" + herolist[r], new Vector3(488, 478), new Vector3(65, 65, 65), herolist[r], CountryRoleType.HEROMOVE);
            rolelist.Add(role);
            herolist.RemoveAt(r);
        }
    }
    /// <summary>
    /// Places a decorative Spine actor with no behaviour. A 10x10 holder with a bottom-centre pivot
    /// is added to the panel and offset from pos by half its width and its full height, so (489,
    /// 345) is set as (494, 355).
    /// </summary>
    SkeletonAnimation InitSkeleton(string n,Vector3 pos,Vector3 scale)
    {
        GGraph g = new GGraph();
        g.SetSize(10, 10);
        g.SetPivot(0.5f, 1);
        gcom.AddChild(g);
        // Actors with y above 400 are moved to just above child n36 in draw order; the rest stay
        // last, where AddChild put them.
        if(pos.y>400)
            gcom.SetChildIndex(g, gcom.GetChildIndex(gcom.GetChild("n36"))+1);
        g.SetPosition(pos.x + g.size.x * 0.5f, pos.y + g.size.y * 1, 0);
        var role = GameObject.Instantiate(Resources.Load<GameObject>("sgry/" + n));
        var skeleton = role.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        // hp is moved under the skeleton so that it stays with it when the prefab root is
        // destroyed below.
        role.transform.Find("hp").parent = skeleton.transform;
        skeleton.transform.localScale = scale;
        g.SetNativeObject(new GoWrapper(skeleton.gameObject));
        // Only the skeleton, now held by the wrapper, is kept; the rest of the instantiated prefab
        // is destroyed.
        UnityEngine.Object.Destroy(role);

        return skeleton;
    }
    /// <summary>
    /// Uses the same placement as InitSkeleton, except that the holder is always inserted right
    /// above n36. The result is wrapped in a CountryRole that receives the holder, id and behaviour
    /// type; id is the hero number, or 0 for soldiers.
    /// </summary>
    CountryRole InitCountryRole(string n, Vector3 pos, Vector3 scale,int id,CountryRoleType type)
    {
        GGraph g = new GGraph();
        g.SetSize(10, 10);
        g.SetPivot(0.5f, 1);
        gcom.AddChild(g);
        gcom.SetChildIndex(g, gcom.GetChildIndex(gcom.GetChild("n36")) + 1);
        g.SetPosition(pos.x + g.size.x * 0.5f, pos.y + g.size.y * 1, 0);
        var role = GameObject.Instantiate(Resources.Load<GameObject>("sgry/" + n));
        var skeleton = role.transform.Find("skeleton").GetComponent<SkeletonAnimation>();
        role.transform.Find("hp").parent = skeleton.transform;
        skeleton.transform.localScale = scale;
        g.SetNativeObject(new GoWrapper(skeleton.gameObject));
        UnityEngine.Object.Destroy(role);
        CountryRole r = new CountryRole();
        r.Init(g,id,type,skeleton);
        return r;
    }
    /// <summary>
    /// Order matters here. Show builds the view on first use, and offline time is credited before
    /// the widgets are drawn. isbyopen makes the next Update settle without playing gain popups. On
    /// the very first open no save exists yet, so GetOfflineReward does nothing and CreateData then
    /// starts both clocks at now. isFirstOpen stays true until a later open.
    /// </summary>
    public void Open(bool refreshAI = false,bool showNotice = false)
    {
        isbyopen = true;
        Show(true);
        GetOfflineReward();
        CreateData();
        RefreshUi();

        CheckGuide();

        // The AI battle history refresh is skipped while the tutorial holds control.
        if (refreshAI && !UIControlG.IsOnGuideControl)
        {
            CountryHistoryPanel.GetInstance().RefreshAiFight();
        }
        if(showNotice)
        {
            CountryNoticePanel.GetInstance().Open();
        }
    }
    /// <summary>
    /// Runs while guide[8] is below 3. At 0 the coin store is filled to its maximum; later values
    /// only make sure it holds at least 1. At 0 or 1 stamina is filled fully; above that it is only
    /// raised to at least 1. The panel then redraws and shows GuideCountry.
    /// </summary>
    private void CheckGuide()
    {
        if (GameManager.savedata.account.guide[8] < 3)
        {
            var info = GameManager.savedata.countrysave.GetMineInfo();
            if (GameManager.savedata.account.guide[8] == 0)
            {
                GameManager.savedata.AddCountryCoinMineMemory(info.coinMaxMemory);
            }else
            {
                if (GameManager.savedata.countrysave.coinMemory < 1)
                    GameManager.savedata.AddCountryCoinMineMemory(1);
            }
            if (GameManager.savedata.account.guide[8] <= 1)
            {
                GameManager.savedata.AddCountryPowerMineMemory(info.powerMaxMemory);
            }
            else
            {
                if (GameManager.savedata.countrysave.powerMemory < 1)
                    GameManager.savedata.AddCountryPowerMineMemory(1);
            }
            RefreshUi();
            GuideCountry.GetInstance ().Show(true);
        }
    }
    void DesBtn()
	{
        CountryNotePanel.GetInstance().Show(true);
    }
    void HistoryBtn()
    {
        CountryHistoryPanel.GetInstance().Open(false);
    }
    /// <summary>
    /// 资源建筑按钮点击
    /// </summary>
    void MineBtn()
    {
        BuildingPanel.GetInstance().Open();
    }
    /// <summary>
    /// While guide[9] is still 0, the tutorial takes control. Touch is stopped here, and the battle
    /// panel opens only after the cloud transition finishes, inside its callback.
    /// </summary>
    void FightBtn()
	{
        if (GameManager.savedata.account.guide[9] == 0)
        {
            UIControlG.IsOnGuideControl = true;
        }
        control.StopReceivingTouch = true;
        CloudPanel.GetInstance().Refresh(() => {
            CountryFightPanel.GetInstance().Open(false);
        });
    }
    void SendBtn()
	{
        MissionPanel.GetInstance().Open();
    }

    /// <summary>
    /// Returns early when there is no save, because everything below reads countrysave. Levels
    /// below the id of the last countryminelist entry show exp progress; for example exp 30 of
    /// upExp 120 shows '30/120' and a bar of 25. From that id on, the isFull controller is set
    /// instead. Controller c1 takes countryIcon minus 1, so icons are counted from 1.
    /// </summary>
    public void RefreshUi()
    {
        if (GameManager.savedata.countrysave == null)
            return;
        var countrysave = GameManager.savedata.countrysave;
        var countryinfo = countrysave.GetMineInfo();
        titleObj.text = "主公府等级："+countrysave.lv;
        
        SetControllerState("c1", countryinfo.countryIcon-1);
        if (countrysave.lv < GameManager.localdata.countryminelist[GameManager.localdata.countryminelist.Count - 1].id)
        {
            expBarObj.asCom.GetChild("text").text = countrysave.exp + "/" + countryinfo.upExp;
            expBarObj.asProgress.value = (countrysave.exp / (double)countryinfo.upExp) * 100;
        }
        else
        {
            SetControllerState("isFull",1);
        }
        refreshCoinMineBuild();
        refreshPowerMineBuild();
        RefreshredpointByOpen();
    }
    /// <summary>
    /// Draws the coin building from save data: the count truncated to an int over the maximum, a
    /// percentage bar and the icon for the current level. The fx effect is hidden only while the
    /// store equals the maximum exactly. If the building panel is open, it is redrawn too so both
    /// views agree.
    /// </summary>
    void refreshCoinMineBuild()
    {
        var countrysave = GameManager.savedata.countrysave;
        var countryinfo = countrysave.GetMineInfo();
        coinMineBuild.text = "[color=#FFFFFF,#FFD500]"+(int)(countrysave.coinMemory) + "/" + countryinfo.coinMaxMemory+"[/color]";
        coinMineBuild.asCom.GetChild("des").asProgress.value = (double)countrysave.coinMemory / (double)countryinfo.coinMaxMemory * 100;
        coinMineBuild.icon = "ui://countryres/" + countryinfo.coinIcon;
        if (countrysave.coinMemory == countryinfo.coinMaxMemory)
        {
            coinMineBuild.asCom.GetChild("fx").visible = false;
        }else
        {
            coinMineBuild.asCom.GetChild("fx").visible = true;
        }
        if (BuildingPanel.GetInstance().isOnVisible())
        {
            BuildingPanel.GetInstance().refreshCoinMineBuild();
        }
    }
    /// <summary>
    /// Stamina counterpart of refreshCoinMineBuild, with the same rules.
    /// </summary>
    void refreshPowerMineBuild()
    {
        var countrysave = GameManager.savedata.countrysave;
        var countryinfo = countrysave.GetMineInfo();
        powerMineBuild.text = "[color=#FFFFFF,#FFD500]"+(int)(countrysave.powerMemory) + "/" + countryinfo.powerMaxMemory+"[/color]";
        powerMineBuild.asCom.GetChild("des").asProgress.value = (double)countrysave.powerMemory / (double)countryinfo.powerMaxMemory * 100;
        powerMineBuild.icon = "ui://countryres/" + countryinfo.powerIcon;
        if (countrysave.powerMemory == countryinfo.powerMaxMemory)
        {
            powerMineBuild.asCom.GetChild("fx").visible = false;
        }
        else
        {
            powerMineBuild.asCom.GetChild("fx").visible = true;
        }
        if (BuildingPanel.GetInstance().isOnVisible())
        {
            BuildingPanel.GetInstance().refreshPowerMineBuild();
        }
    }
    /// <summary>
    /// Shows '+N' over the coin building for one run of transition t0 and hides it when the
    /// transition ends. Zero or negative amounts do nothing. The building panel repeats the popup
    /// if it is visible.
    /// </summary>
    void playAddCoin(int getcount)
    {
        if (coinMineBuild != null && getcount>0)
        {
            coinMineBuild.asCom.GetChild("action").visible = true;
            coinMineBuild.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tqb' width='30' height='30'/>+" + getcount;
            coinMineBuild.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>
            {
                coinMineBuild.asCom.GetChild("action").visible = false;
            });
            if (BuildingPanel.GetInstance().isOnVisible())
            {
                BuildingPanel.GetInstance().playAddCoin(getcount);
            }
        }
    }
    /// <summary>
    /// Stamina counterpart of playAddCoin.
    /// </summary>
    void playAddPower(int getcount)
    {
        if (powerMineBuild != null && getcount > 0)
        {
            powerMineBuild.asCom.GetChild("action").visible = true;
            powerMineBuild.asCom.GetChild("action").asCom.GetChild("text").text = "<img src='ui://Lib/UI_zjm_tlb' width='30' height='30'/>+" + getcount;
            powerMineBuild.asCom.GetChild("action").asCom.GetTransition("t0").Play(() =>
            {
                powerMineBuild.asCom.GetChild("action").visible = false;
            });
            if (BuildingPanel.GetInstance().isOnVisible())
            {
                BuildingPanel.GetInstance().playAddPower(getcount);
            }
        }
    }

    /// <summary>
    /// Takes the stored coins out through savedata, redraws the building and returns the amount
    /// savedata reports. Returns 0 without a save or with an empty store, so callers can treat 0 as
    /// nothing collected.
    /// </summary>
    public int TakeCoinMine()
    {
        if (GameManager.savedata.countrysave != null)
        {
            if (GameManager.savedata.countrysave.coinMemory > 0)
            {
                var getcount = GameManager.savedata.TakeCountryCoinMineMemory();
                refreshCoinMineBuild();
                return getcount;
            }
        }
        return 0;
    }

    /// <summary>
    /// Stamina counterpart of TakeCoinMine.
    /// </summary>
    public int TakePowerMine()
    {
        if (GameManager.savedata.countrysave != null)
        {
            if (GameManager.savedata.countrysave.powerMemory > 0)
            {
                var getcount = GameManager.savedata.TakeCountryPowerMineMemory();
                refreshPowerMineBuild();
                return getcount;
            }
        }
        return 0;
    }

    /// <summary>
    /// Called every frame through MonoComponent. isbyopen is consumed on the first frame after
    /// Open, so settlement still happens on that frame but shows no popup.
    /// </summary>
    void Update()
    {
        if (GameManager.savedata.countrysave != null)
        {
            bool isJustOpen = false;
            if (isbyopen)
            {
                isJustOpen = true;
                isbyopen = false;
            }

            // On the first frame with a save, the online period starts now.
            if (lastGetTime == System.DateTime.MinValue)
            {
                lastGetTime = TimeUtil.GetNowTime();
                Debug.Log("初始化lastGetTime");
            }

            // Throttles the mission dot refresh to once every 3 seconds of frame time.
            checkMissionTime -= Time.deltaTime;
            if(checkMissionTime<0)
            {
                RefreshMissionredpoint();
                checkMissionTime = 3;
            }

            if (lastGetTime != System.DateTime.MinValue)
            {
                TimeSpan ts = TimeUtil.GetNowTime() - lastGetTime;
                // Settles only whole 60-second steps. For example, 150 s elapsed gives ratio 2 and
                // a remainder of 30, so lastGetTime becomes now minus 30 s and those 30 s count
                // toward the next step.
                if (ts.TotalSeconds >= 1  && (int)ts.TotalSeconds >= onlineRefreshTime)
                {
                    int ratio = (int)ts.TotalSeconds / onlineRefreshTime;
                    int secretime = (int)ts.TotalSeconds % onlineRefreshTime;
                    lastGetTime = TimeUtil.GetNowTime().AddSeconds(-secretime);

                    var info = GameManager.savedata.countrysave.GetMineInfo();
                    // Speeds are per hour: ratio 2 with coinSpeed 360 adds 60*2/3600*360 = 12
                    // coins.
                    float getcount = (float)onlineRefreshTime * ratio / 3600f * info.coinSpeed;
                    float target = GameManager.savedata.countrysave.coinMemory;
                    GameManager.savedata.AddCountryCoinMineMemory(getcount);
                    // The gain is measured on truncated values, so fractions build up silently:
                    // 4.7 plus 0.6 makes 5.3, and add = 5 - 4 = 1. This is the change savedata
                    // actually applied, whatever it did with the amount.
                    int add = (int)(GameManager.savedata.countrysave.coinMemory) - (int)(target);
                    Debug.Log("结算在线coin getcount：" + getcount + " | add:" + add);
                    if (add >= 1)
                    {
                        if (!isJustOpen)
                        {
                            playAddCoin(add);
                        }
                        refreshCoinMineBuild();
                    }

                    float powergetcount = (float)onlineRefreshTime * ratio / 3600f * info.powerSpeed;
                    float powertarget = GameManager.savedata.countrysave.powerMemory;
                    GameManager.savedata.AddCountryPowerMineMemory(powergetcount);
                    int poweradd = (int)(GameManager.savedata.countrysave.powerMemory) - (int)(powertarget);
                    Debug.Log("结算在线power getcount：" + powergetcount + " | poweradd:" + poweradd);
                    if (poweradd >= 1)
                    {
                        if (!isJustOpen)
                        {
                            playAddPower(poweradd);
                        }
                        refreshPowerMineBuild();
                    }

                    // Once guide[8] reaches 3, the building dot is set from the stores as they
                    // are after this step, and is lit when either store is at or above its
                    // maximum.
                    if (GameManager.savedata.account.guide[8] >= 3)
                    {
                        if (GameManager.savedata.countrysave.coinMemory >= info.coinMaxMemory || GameManager.savedata.countrysave.powerMemory >= info.powerMaxMemory)
                        {
                            mineBtn.asCom.GetController("redpoint").selectedIndex = 1;
                        }
                        else
                        {
                            mineBtn.asCom.GetController("redpoint").selectedIndex = 0;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Set by Open and cleared by the next Update.
    /// </summary>
    bool isbyopen = false;
    /// <summary>
    /// 打开面板时刷新红点信息
    /// </summary>
    void RefreshredpointByOpen()
    {
        RefreshMineRedPoint();
        RefreshMissionredpoint();
    }
    /// <summary>
    /// 在主界面刷新红点信息，不显示动画，保证计算正确
    /// </summary>
    public bool RefreshMineRedPointOut()
    {
        bool red = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            if (GameManager.savedata.countrysave != null)
            {
                var info = GameManager.savedata.countrysave.GetMineInfo();
                TimeSpan ts = TimeUtil.GetNowTime() - DateTime.Parse(GameManager.savedata.countrysave.coinMineGetTime);
                int ratio = (int)ts.TotalSeconds / onlineRefreshTime;
                float getcount = (float)onlineRefreshTime * ratio / 3600f * info.coinSpeed;
                float target = GameManager.savedata.countrysave.coinMemory + getcount;

                ts = TimeUtil.GetNowTime() - DateTime.Parse(GameManager.savedata.countrysave.powerMineGetTime);
                ratio = (int)ts.TotalSeconds / onlineRefreshTime;
                float powergetcount = (float)onlineRefreshTime * ratio / 3600f * info.powerSpeed;
                float powertarget = GameManager.savedata.countrysave.powerMemory + powergetcount;

                if (target >= info.coinMaxMemory || powertarget >= info.powerMaxMemory)
                {
                    red = true;
                }else
                {
                    red = false;
                }
            }
        }

        return red;
    }
    /// <summary>
    /// 刷新资源建筑图标红点
    /// </summary>
    public bool RefreshMineRedPoint()
    {
        bool red = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            if (GameManager.savedata.countrysave != null)
            {
                var info = GameManager.savedata.countrysave.GetMineInfo();
                TimeSpan ts = TimeUtil.GetNowTime() - lastGetTime;
                int ratio = (int)ts.TotalSeconds / onlineRefreshTime;
                float getcount = (float)onlineRefreshTime * ratio / 3600f * info.coinSpeed;
                float target = GameManager.savedata.countrysave.coinMemory + (getcount > 0 ? getcount : 0);

                ratio = (int)ts.TotalSeconds / onlineRefreshTime;
                float powergetcount = (float)onlineRefreshTime * ratio / 3600f * info.powerSpeed;
                float powertarget = GameManager.savedata.countrysave.powerMemory + (powergetcount > 0 ? powergetcount : 0);

                if (target >= info.coinMaxMemory || powertarget >= info.powerMaxMemory)
                {
                    red = true;
                }
                else
                {
                    red = false;
                }
            }
        }
        if(red)
        {
            if (this.transform != null && mineBtn != null)
            {
                mineBtn.asCom.GetController("redpoint").selectedIndex = 1;
            }
        }
        else
        {
            if (this.transform != null && mineBtn != null)
            {
                mineBtn.asCom.GetController("redpoint").selectedIndex = 0;
            }
        }

        return red;
    }
    /// <summary>
    /// The dot is lit when any mission is in state 2, or is in state 1 and has run for its needTime
    /// in minutes; needTime 30 means 1800 seconds since beginTime. Null entries are skipped. The
    /// dot is cleared unless guide[8] is at least 3 and some mission qualifies.
    /// </summary>
    public bool RefreshMissionredpoint()
    {
        bool red = false;
        if (GameManager.savedata.account.guide[8] >= 3)
        {
            if (GameManager.savedata.countrysave != null)
            {
                for (int i = 0; i < GameManager.savedata.countrymissionsaves.Count; i++)
                {
                    var s = GameManager.savedata.countrymissionsaves[i];
                    if (s != null)
                    {
                        if (s.state == 2)
                        {
                            red = true;
                            break;
                        }
                        else if (s.state == 1)
                        {
                            int needtime = s.GetInfo().needTime;
                            var ts = TimeUtil.GetNowTime() - s.beginTime;
                            if(ts.TotalSeconds >= needtime*60)
                            {
                                red = true;
                                break;
                            }
                        }
                    }
                    // Reaching this line on the last index means no entry matched, since a match
                    // breaks out of the loop first.
                    if (i == GameManager.savedata.countrymissionsaves.Count - 1)
                        red = false;
                }
            }
        }
        if (red)
        {
            if (this.transform != null && sendBtn != null)
            {
                sendBtn.asCom.GetController("redpoint").selectedIndex = 1;
            }
        }
        else
        {
            if (this.transform != null && sendBtn != null)
            {
                sendBtn.asCom.GetController("redpoint").selectedIndex = 0;
            }
        }

        return red;
    }
    /// <summary>
    /// Static, so offline credit is given at most once per run of the program, on the first Open
    /// that finds a save.
    /// </summary>
    public static bool isFirstOpen = true;
    public void GetOfflineReward()
    {
        Debug.Log("isFirstOpen:" + isFirstOpen);
        if (isFirstOpen)
        {
            if (GameManager.savedata.countrysave != null)
            {
                isFirstOpen = false;
                var lastoffline_coin = GameManager.savedata.countrysave.coinMineGetTime;
                // An empty string or '0' means no recorded time, so no offline coin is credited.
                if (lastoffline_coin != string.Empty && lastoffline_coin != "0")
                {
                    System.DateTime dt;
                    System.DateTime.TryParse(lastoffline_coin, out dt);
                    LastOnlieTime = dt;
                    var minute_coin = (int)(TimeUtil.GetNowTime() - dt).TotalMinutes;
                    // At least one minute is always credited, so a time under a minute ago or in
                    // the future still counts as 1.
                    if (minute_coin <= 0)
                        minute_coin = 1;
                    Debug.Log("离线分钟coin ：" + minute_coin);
                    if (minute_coin > 0)
                    {
                        var info = GameManager.savedata.countrysave.GetMineInfo();
                        // Speed is per hour: 90 minutes at coinSpeed 120 credits 180.
                        float getcount = minute_coin / 60f * info.coinSpeed;
                        Debug.Log("离线奖励coin getcount:" + getcount);
                        float target = GameManager.savedata.countrysave.coinMemory;
                        GameManager.savedata.AddCountryCoinMineMemory(getcount);
                        int add = (int)(GameManager.savedata.countrysave.coinMemory) - (int)(target);    
                        // Widgets are redrawn only if the view exists and is active; otherwise
                        // RefreshUi in Open draws them.
                        if(this.transform!=null)
                        {
                            if (this.transform.gameObject.activeSelf)
                            {
                                refreshCoinMineBuild();
                            }
                        }
                    }
                }
                // Stamina follows the same rules, measured from its own saved time.
                var lastoffline_power = GameManager.savedata.countrysave.powerMineGetTime;
                if (lastoffline_power != string.Empty && lastoffline_power != "0")
                {
                    System.DateTime dt;
                    System.DateTime.TryParse(lastoffline_power, out dt);
                    var minute_power = (int)(TimeUtil.GetNowTime() - dt).TotalMinutes;
                    if (minute_power <= 0)
                        minute_power = 1;
                    Debug.Log("离线分钟power ：" + minute_power);
                    if (minute_power > 0)
                    {
                        var info = GameManager.savedata.countrysave.GetMineInfo();
                        float getcount = minute_power / 60f * info.powerSpeed;
                        Debug.Log("离线奖励power getcount:" + getcount);
                        float target = GameManager.savedata.countrysave.powerMemory;
                        GameManager.savedata.AddCountryPowerMineMemory(getcount);
                        int add = (int)(GameManager.savedata.countrysave.powerMemory) - (int)(target);
                        if (this.transform != null)
                        {
                            if (this.transform.gameObject.activeSelf)
                            {
                                refreshPowerMineBuild();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Creates a save only when none exists: level 1 with both stores empty. Both collection times
    /// and the init time are set to now, so no offline credit is owed for earlier time.
    /// </summary>
    void CreateData()
    {
        if (GameManager.savedata.countrysave == null)
        {
            Debug.Log("第一次打开时创建数据 :" + TimeUtil.GetNowTime().ToString());
            CountrySave s = new CountrySave();
            s.lv = 1;
            s.exp = 0;
            s.coinMineGetTime = TimeUtil.GetNowTime().ToString();
            s.coinMemory = 0;
            s.powerMineGetTime = TimeUtil.GetNowTime().ToString();
            s.powerMemory = 0;
            s.dataInitTime = TimeUtil.GetNowTime();
            s.hasDiamondMission = 0;
            GameManager.savedata.UpdateCountrySave(s);
        }
    }
    public override void Show(bool b)
    {
        // Builds the view on demand by loading both UI packages, creating the component, running
        // Init and stretching it to full screen.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/country");
            UIPackage.AddPackage("ui/countryres");
            var t = UIPackage.CreateObject("country", "CountryPanel").asCom;
            GRoot.inst.AddChild(t);
            this.Init(t);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);
        // Showing hides the main menu, switches the music and registers the panel with UIControlG.
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            AudioManager.GetInstance().ChangeBGM("country");
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // Hiding restores the main music, unregisters the panel, unloads both packages and
            // disposes the panel.
            AudioManager.GetInstance().ChangeBGM("main");

            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/country");
            UIPackage.RemovePackage("ui/countryres");
            this.Dispose();
        }
    }
}
