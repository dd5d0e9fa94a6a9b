/*
 * Runs the country-fight map screen as a single shared panel. It builds city and special-city
 * widgets from the map component, mirrors each as a point on a scaled-down small map, and scrolls
 * both views to whichever city is selected. The shared state is the save data in
 * GameManager.savedata: RefreshData and RefreshDataAll fill the AI-held cities,
 * RefreshSpecialCityData adds up to three special events, and RefreshUi, refreshTvbtn and
 * RefreshBox redraw from those saves. Open calls Show first, because Show creates the component
 * and runs Init, which fills the city lists and points the MonoComponent's OnUpdate at update.
 * update keeps the countdown, runs the daily refresh and accrues AI resources, and coroutines pan
 * across new special events before returning to the previous city.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using FairyGUI;
using DG.Tweening;

public class CountryFightPanel : GPanelBase
{
    /// <summary>
    /// Highest ordinary city number. Init looks for children city1 upward to this count, and
    /// randomPlayer draws city positions from 1 to this value.
    /// </summary>
    int MaxCityCount=15;
    /// <summary>
    /// Number of AI city saves kept. RefreshData draws this many offsets without replacement from
    /// the pool returned by GetEnemyStrengthList, and every mix there totals 15, so the pool must
    /// hold at least this many entries.
    /// </summary>
    int OnlineCity = 15;

    //地图上的点坐标倍率
    private float mapScaleX = 7.5f;
    /// <summary>
    /// Big-map coordinates are divided by these per-axis factors to get small-map coordinates.
    /// </summary>
    private float mapScaleY = 10.5f;

    /// <summary>
    /// Reward box widgets box1 to box3, indexed by RefreshBox with the number of boxes already
    /// claimed.
    /// </summary>
    List<GComponent> boxs = new List<GComponent>();
    /// <summary>
    /// Viewport and full-map sizes in big-map units, read once in Init; the vis rects clamp against
    /// them.
    /// </summary>
    private float sviewWidth;
    private float sviewHeight;
    private float mapWidth;
    private float mapHeight;
    /// <summary>
    /// Taken from city1 and used for the centre of every ordinary city.
    /// </summary>
    private float cityWidth;
    private float cityHeight;
    private float specialcityWidth;
    private float specialcityHeight;
    private float smallMapWidth;
    private float smallMapHeight;
    private float smallViewWidth;
    private float smallViewHeight;

    private GObject Map;
    private GObject SmallMap;
    private GObject Details;
    private GObject timeLeft;
    private GImage map;
    private ScrollPane scrollui;
    private GProgressBar process;

    /// <summary>
    /// The small-map image and the frame that is moved over it to the selected city's point.
    /// </summary>
    private GObject smallMapObj;
    private GObject smallMapViewObj;

    /// <summary>
    /// Hosts the per-frame update callback and the reveal coroutines; Show(false) stops its
    /// coroutines.
    /// </summary>
    public MonoComponent mono;

    /// <summary>
    /// tvIndex of the city last opened by a second click; Open(true) uses it to reselect that city.
    /// </summary>
    private int oldCityIndex = 0;
    /// <summary>
    /// City the view returns to after new special cities are revealed, and the one Open(true)
    /// scrolls to.
    /// </summary>
    private CityBase oldCity = null;
    private static CountryFightPanel _instance;
    /// <summary>
    /// Last scroll offset moved to (a vis rect's top-left, not a city centre). Vector2.zero right
    /// after Open means there is no previous target, so the first selection leaves TWEEN_TIME_GO
    /// unchanged.
    /// </summary>
    private Vector2 oldCityCenterPos = Vector2.zero;
    private bool isonopen = false;

    /// <summary>
    /// Ordinary cities followed by special cities, in creation order; Open falls back to entry 0.
    /// </summary>
    private List<CityBase> allcitybase = new List<CityBase>();

    private List<GObject> specialcityobjlist = new List<GObject>();
    private List<SpecialCity> specialcitylist = new List<SpecialCity>();
    private List<GObject> cityobjlist = new List<GObject>();
    private List<City> citylist = new List<City>();
    private List<GObject> pointlist = new List<GObject>();
    private ControlUITVG control;
    /// <summary>
    /// Minutes between AI resource ticks in update; 10 gives a tick every 600 seconds.
    /// </summary>
    public int cityRefreshMine = 10;

    /// <summary>
    /// Day guard for the midnight refresh. It is set to today once the refresh fires, and
    /// Show(true) resets it to MinValue.
    /// </summary>
    private DateTime lastLoginTime = DateTime.MinValue;
    /// <summary>
    /// Set when RandomSpecialCityData creates an event; CheckEvent reads and clears it.
    /// </summary>
    private bool hasEvent;

    /// <summary>
    /// True while WatchAni pans across new special cities; cleared at the end of the reveal and by
    /// Show(true).
    /// </summary>
    public bool isWatching = false;
    /// <summary>
    /// Type returned by the previous GetSpecialType call, dropped from the candidates on the next
    /// call.
    /// </summary>
    private int lastSpecialIndex = 0;

    public CountryFightPanel()
    {

    }
    /// <summary>
    /// Creates the shared panel lazily. The constructor does no UI work, so Show builds the
    /// component on demand.
    /// </summary>
    public static CountryFightPanel GetInstance()
    {

        if (_instance == null)
        {
            _instance = new CountryFightPanel();
        }
        return _instance;
    }
    /// <summary>
    /// Called from Show with a freshly created component. It reads sizes from the map and scroll
    /// pane, creates one small-map point per city, wraps each map child in a City or SpecialCity,
    /// and registers their TV buttons. Every list is cleared first, so a repeated Init does not
    /// keep widgets from an earlier component.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        // Adds the button-navigation controller; its back action closes the panel.
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        control.backAction = Close;

        boxs.Clear();
        for (int i = 1; i <= 3; i++)
        {
            boxs.Add(gcom.GetChild("box" + i).asCom);
        }

        process = gcom.GetChild("process").asProgress;

        Map = c.GetChild("Map");
        SmallMap = c.GetChild("SmallMap");
        timeLeft = c.GetChild("timeLeft");
        smallMapObj = SmallMap.asCom.GetChild("map");
        smallMapViewObj = SmallMap.asCom.GetChild("window");

        scrollui = Map.asCom.scrollPane;
        map = Map.asCom.GetChild("map").asImage;
        sviewWidth = scrollui.viewWidth;
        sviewHeight = scrollui.viewHeight;
        mapWidth = map.actualWidth;
        mapHeight = map.actualHeight;
        // Small-map sizes are the big-map sizes divided by the axis scales; a 3000 by 2100 map
        // becomes 400 by 200.
        smallViewWidth = sviewWidth / mapScaleX;
        smallViewHeight = sviewHeight / mapScaleY;
        smallMapWidth = mapWidth / mapScaleX;
        smallMapHeight = mapHeight / mapScaleY;

        // A high sorting order keeps the frame drawn above the points that are added to the small
        // map later in Init.
        smallMapViewObj.sortingOrder = 200;

        // Each size is divided by the object's own scale, so the displayed frame is the small map
        // divided by 2.5. A 400-wide small map at scaleX 2 sets the width to 80, which shows as
        // 160.
        smallMapViewObj.asImage.width = smallMapWidth / 2.5f / smallMapViewObj.scaleX;
        smallMapViewObj.asImage.height = smallMapHeight / 2.5f / smallMapViewObj.scaleY;

        // The same scale compensation makes the small-map image show at exactly smallMapWidth by
        // smallMapHeight.
        smallMapObj.asImage.width = smallMapWidth / smallMapObj.scaleX;
        smallMapObj.asImage.height = smallMapHeight / smallMapObj.scaleY;

        List<TVBtnG> _ltv = new List<TVBtnG>();

        allcitybase.Clear();
        specialcityobjlist.Clear();
        specialcitylist.Clear();
        cityobjlist.Clear();
        citylist.Clear();
        pointlist.Clear();

        // City children must be numbered without gaps, because the first missing cityN ends the
        // loop and later cities are never created.
        for (int i = 0; i < MaxCityCount; i++)
        {
            GObject thisobj = Map.asCom.GetChild("city" + (i + 1));
            if (thisobj != null)
            {
                if (i == 0)
                {
                    cityWidth = thisobj.actualWidth;
                    cityHeight = thisobj.actualHeight;
                }
                GComponent point = UIPackage.CreateObject("country", "point").asCom;

                SmallMap.asCom.AddChild(point);
                point.name = "point" + (i + 1);
                point.pivotAsAnchor = true;
                point.pivot = new Vector2(0.5f, 0.5f);
                // The point sits at the city's centre divided by the map scale. A city at (700,
                // 1000) of size 100 by 100 has centre (750, 1050), so its point is at (100, 100).
                point.SetPosition((thisobj.asCom.position.x + cityWidth / 2) / mapScaleX, (thisobj.asCom.position.y + cityHeight / 2) / mapScaleY, 0);

                pointlist.Add(point);

                cityobjlist.Add(thisobj);

                City city = new City();
                city.Init(thisobj.asCom);
                city.tvIndex = i + 1;
                city.point = point;
                // refreshTvbtn uses centerpos for its angle and distance tests; visrect is the
                // scroll offset that centres this city.
                city.centerpos = new Vector2(city.gcom.position.x + cityWidth / 2, city.gcom.position.y + cityHeight / 2);
                city.visrect = getCityVisRect(city);
                // Runs when the city becomes the selected button. The tween time is set from the
                // distance to the previous scroll target, both axes scroll with animation, and the
                // small-map frame moves to the city's point within the frame's clamped range.
                city.onchoose = () =>
                {
                    if (oldCityCenterPos != Vector2.zero)
                    {
                        SetRollSpeed(oldCityCenterPos, new Vector2(city.visrect.x, city.visrect.y));
                    }
                    oldCityCenterPos = new Vector2(city.visrect.x, city.visrect.y);

                    scrollui.SetPosX(city.visrect.x, true);
                    scrollui.SetPosY(city.visrect.y, true);                    

                    Vector3 v = GetPositionClamp(city.point.position.x, city.point.position.y);                    
                    smallMapViewObj.SetPosition(v.x, v.y, v.z);
                };
                // A first click only selects the city. A click on the city that is already
                // selected opens it and remembers its tvIndex for Open(true).
                city.onclick = () =>
                {
                    if (control.nowBtn != city.tvbtn)
                    {
                        control.ChangeChooseBtn(city.tvbtn);
                    }
                    else
                    {                        
                        OnClickCity(city);
                        oldCityIndex = city.tvIndex;
                    }
                };
                citylist.Add(city);

                allcitybase.Add(city);

                _ltv.Add(city.tvbtn);
            }
            else
            {
                break;
            }
        }

        // Up to five special cities. Unlike the loop above, a missing child is skipped here rather
        // than ending the loop.
        for (int i = 0; i < 5; i++)
        {
            GObject thisobj = Map.asCom.GetChild("specialcity" + (i + 1));
            if (thisobj != null)
            {
                if (i == 0)
                {
                    specialcityWidth = thisobj.actualWidth;
                    specialcityHeight = thisobj.actualHeight;
                }

                GComponent point = UIPackage.CreateObject("country", "point").asCom;
                SmallMap.asCom.AddChild(point);
                point.name = "specialpoint" + (i + 1);
                point.pivotAsAnchor = true;
                point.pivot = new Vector2(0.5f, 0.5f);
                point.SetPosition((thisobj.asCom.position.x + specialcityWidth / 2) / mapScaleX, (thisobj.asCom.position.y + specialcityHeight / 2) / mapScaleY, 0);

                pointlist.Add(point);

                specialcityobjlist.Add(thisobj);

                SpecialCity specialcity = new SpecialCity();
                specialcity.Init(thisobj.asCom);
                // Special cities take tvIndex values after the ordinary ones, 16 to 20 with
                // MaxCityCount at 15, so tvIndex stays unique across allcitybase.
                specialcity.tvIndex = MaxCityCount + i + 1;
                specialcity.point = point;
                specialcity.centerpos = new Vector2(specialcity.gcom.position.x + specialcityWidth / 2, specialcity.gcom.position.y + specialcityHeight / 2);
                specialcity.visrect = getSpecialCityVisRect(specialcity);
                // Same scroll and small-map behaviour as an ordinary city's onchoose.
                specialcity.onchoose = () =>
                {
                    if (oldCityCenterPos != Vector2.zero)
                    {
                        SetRollSpeed(oldCityCenterPos, new Vector2(specialcity.visrect.x, specialcity.visrect.y));
                    }
                    oldCityCenterPos = new Vector2(specialcity.visrect.x, specialcity.visrect.y);

                    scrollui.SetPosX(specialcity.visrect.x, true);
                    scrollui.SetPosY(specialcity.visrect.y, true);

                    Vector3 v = GetPositionClamp(specialcity.point.position.x, specialcity.point.position.y);
                    smallMapViewObj.SetPosition(v.x, v.y, v.z);
                };
                // Same select-then-open behaviour. OnClickSpecialCity opens a special city only
                // when its save exists and has bad 0.
                specialcity.onclick = () =>
                {
                    if (control.nowBtn != specialcity.tvbtn)
                    {
                        control.ChangeChooseBtn(specialcity.tvbtn);
                    }
                    else
                    {                       
                        OnClickSpecialCity(specialcity);
                        oldCityIndex = specialcity.tvIndex;
                    }
                };
                specialcitylist.Add(specialcity);

                allcitybase.Add(specialcity);

                _ltv.Add(specialcity.tvbtn);
            }
        }

        // Registers the buttons in creation order, ordinary cities first.
        control.refreshButtonsTable(_ltv, _ltv.Count, _ltv.Count, 0, 0, 0);
        control.refreshOnlyDoAppointMove(true);

        // Reuses a MonoComponent already on the panel's game object, so a repeated Init does not
        // stack components.
        mono = this.transform.gameObject.GetComponent<MonoComponent>();
        if (mono == null)
        {
            mono = this.transform.gameObject.AddComponent<MonoComponent>();
        }
        mono.OnUpdate = update;        
    }    

    /// <summary>
    /// Sets the scroll pane's TWEEN_TIME_GO from the distance between two scroll offsets and
    /// returns it. Both points are first clamped to the scrollable range. The distance is divided
    /// by 300 and clamped to 0.5–0.8 seconds: 150 apart gives 0.5, 210 gives 0.7 and 600 gives 0.8.
    /// </summary>
    float SetRollSpeed(Vector2 one, Vector2 two)
    {
        Vector2 pos_1 = new Vector2(Mathf.Clamp(one.x, 0, scrollui._overlapSize.x), Mathf.Clamp(one.y, 0, scrollui._overlapSize.y));
        Vector2 pos_2 = new Vector2(Mathf.Clamp(two.x, 0, scrollui._overlapSize.x), Mathf.Clamp(two.y, 0, scrollui._overlapSize.y));

        float distance = (pos_1 - pos_2).magnitude / 300;
        scrollui.TWEEN_TIME_GO = Mathf.Clamp(distance, 0.5f, 0.8f);
        return scrollui.TWEEN_TIME_GO;
    }
    /// <summary>
    /// Keeps the small-map frame within x 40 to 160 and y 19 to 83; a point at (10, 90) puts the
    /// frame at (40, 83).
    /// </summary>
    Vector3 GetPositionClamp(float x, float y)
    {
        float y_new = Mathf.Clamp(y, 19, 83);

        x = Mathf.Clamp(x, 40, 160);

        return new Vector3(x, y_new, 0);
    }

    /// <summary>
    /// Shows the panel and brings the saves up to date before drawing. Missing AI cities are
    /// generated when fewer than OnlineCity exist, and special events are rolled once guide[9] is
    /// set and fewer than three exist. update runs once directly, so the countdown and resource
    /// tick happen before the first frame. With old false, the first city becomes the return target
    /// and OpenComplete is not called on this path.
    /// </summary>
    public void Open(bool old=false)
    {
        // Cleared so the first selection after opening leaves the tween time unchanged.
        oldCityCenterPos = Vector2.zero;

        Show(true);

        isonopen = true;
        if (GameManager.savedata.countryfightsaves.Count < OnlineCity)
        {
            Debug.Log(" creat city");
            RefreshData();
        }
        if (GameManager.savedata.account.guide[9] > 0 && GameManager.savedata.countryspecialfightsaves.Count < 3)
        {
            RefreshSpecialCityData();
        }
        update();
        RefreshUi();
        refreshTvbtn();        
        RefreshBox();

        if (old)
        {
            // Looks for the city whose tvIndex matches the one last opened. A matching special
            // city whose save has bad above 0 falls back to the first city. If nothing matches,
            // oldCity keeps its earlier value.
            for (int i = 0; i < allcitybase.Count; i++)
            {
                if (allcitybase[i].tvIndex == oldCityIndex)
                {
                    if (allcitybase[i].citytype == 1 && ((SpecialCity)allcitybase[i]).specialfightsave.bad > 0)
                    {
                        oldCity = allcitybase[0];
                    }
                    else
                    {
                        oldCity = allcitybase[i];
                    }
                }
            }

            // Jumps straight to the city without animation before its button is selected.
            scrollui.SetPosX(oldCity.visrect.x, false);
            scrollui.SetPosY(oldCity.visrect.y, false);

            control.ChangeChooseBtn(oldCity.tvbtn);

            OpenComplete();
        }
        else
        {
            oldCity = allcitybase[0];
        }
    }
    /// <summary>
    /// Checks for an owed reward box; CheckBox then runs the daily check on either branch.
    /// </summary>
    public void OpenComplete()
    {        
        CheckBox();
    }

    /// <summary>
    /// Compares the selected button's object with the first special city, so at least one special
    /// city must exist.
    /// </summary>
    public bool IsSpecialView()
    {
        if (control.nowBtn.gobj == specialcityobjlist[0])
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing for a special city without an event; an event opens its own panel only while
    /// bad is 0.
    /// </summary>
    private void OnClickSpecialCity(SpecialCity city)
    {
        if (city.specialfightsave == null)
        {            
            return;
        }

        if (city.specialfightsave.bad == 0)
        {
            CountrySpecialFightPanel.GetInstance().Open(city);
        }
    }

    /// <summary>
    /// An unbroken city opens its detail panel. A broken one only shows a notice built from its AI
    /// info's name.
    /// </summary>
    private void OnClickCity(City city)
    {
        if (city.fightsave == null)
        {            
            return;
        }
        
        if (city.fightsave.bad == 0)
        {
            CountryFightDetailPanel.GetInstance().Open(city);
        }
        else
        {
            NoticePanel.GetInstance().Refresh(city.fightsave.GetAiInfo().name + "的主公府\n已被您掠夺", false);
        }
    }


    public void deleteSpecial()
    {
    }

    /// <summary>
    /// Switches the "time" controller to state 1 once guide[9] reaches 1.
    /// </summary>
    public void ShowUpdateTime()
    {
        if (GameManager.savedata.account.guide[9] >= 1)
        {
            SetControllerState("time", 1);
        }
    }

    /// <summary>
    /// When savedata.Login() returns true, rolls special events and regenerates broken cities, then
    /// shows a notice with CheckEvent as its callback. Otherwise CheckEvent runs at once. So either
    /// path ends by announcing new events or animating existing ones.
    /// </summary>
    private void CheckToNextDay()
    {
        ShowUpdateTime();
        if (GameManager.savedata.Login())
        {
            //城市
            RefreshSpecialCityData();
            RefreshCity();            
            NoticePanel.GetInstance().Refresh("争夺已刷新！", false, CheckEvent);
        }
        else
        {
            CheckEvent();
        }
    }

    /// <summary>
    /// Regenerates broken AI cities; redrawing and rebuilding navigation happen only while the
    /// panel is visible. The current button is reselected if it is still active; otherwise the
    /// first visible city with a save is selected.
    /// </summary>
    public void RefreshCity()
    {
        Debug.Log("~~~~~!!!!!!!!!!!!!!!!!!~~~~~~~~~~"+citylist.Count);
        RefreshData();
        if (this.transform != null && gcom.visible)
        {
            RefreshUi();
            refreshTvbtn();
            if (control.nowBtn != null && control.nowBtn.gameObject.activeSelf)
            {
                control.ChangeChooseBtn(control.nowBtn);
            }
            else
            {                
                for (int i = 0; i < citylist.Count; i++)
                {
                    if (citylist[i].fightsave != null && citylist[i].gcom.visible)
                    {
                        control.ChangeChooseBtn(citylist[i].tvbtn);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame work, skipped until guide[9] is set. It shows the time left until one second past
    /// midnight and fires CheckToNextDay once per day when that span reads zero. Every
    /// cityRefreshMine minutes it also accrues coin and power on each AI save.
    /// </summary>
    private void update()
    {
        if (GameManager.savedata.account.guide[9] == 0)
        {
            return;
        }
        if (isonopen)
        {
            isonopen = false;
        }
        // TimeSpan.Hours excludes whole days. Hours are shown unpadded and minutes and seconds
        // padded, so 5 h 3 min 9 s reads 5:03:09.
        TimeSpan ts= DateTime.Today.AddDays(1).AddSeconds(1) - TimeUtil.GetNowTime();
        timeLeft.text = ts.Hours + ":" + (ts.Minutes < 10 ? "0" : "") + ts.Minutes + ":" + (ts.Seconds < 10 ? "0" : "") + ts.Seconds;

        // The day guard lets the midnight refresh run once: lastLoginTime is set to today, so
        // later zero readings on the same day are ignored.
        if (lastLoginTime == DateTime.MinValue
            || lastLoginTime.DayOfYear != DateTime.Today.DayOfYear)
        {
            if (ts.Hours == 0 && ts.Minutes == 0 && ts.Seconds == 0)
            {
                lastLoginTime = DateTime.Today;
                CheckToNextDay();
                Debug.Log("update~~~~~~~~~CheckToNextDay");
            }

        }

        // The first tick only records the time; accrual starts from the next interval.
        if (GameManager.savedata.countrysave.cityRefreshMineTime == DateTime.MinValue)
        {
            GameManager.savedata.countrysave.cityRefreshMineTime = TimeUtil.GetNowTime();

            GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);
        }
        else if ((TimeUtil.GetNowTime() - GameManager.savedata.countrysave.cityRefreshMineTime).TotalSeconds >= cityRefreshMine*60)
        {
            // The timestamp is stored before the loop, so the next tick is measured from now.
            GameManager.savedata.countrysave.cityRefreshMineTime = TimeUtil.GetNowTime();

            GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);

            for (int i = 0; i < GameManager.savedata.countryfightsaves.Count; i++)
            {
                CountryFightSave thissave = GameManager.savedata.countryfightsaves[i];
                CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(thissave.lv);

                //资源

                if (thissave.coinGetTime == DateTime.MinValue)
                {
                    // A save without a coin timestamp starts counting from now.
                    thissave.coinGetTime = TimeUtil.GetNowTime();
                }
                TimeSpan coinoffline = TimeUtil.GetNowTime() - thissave.coinGetTime;
                int refreshTimeForCoin = 60;

                // Only whole 60-second units are paid. With 150 seconds elapsed, times is 2 and
                // timenotuse is 30, so coinGetTime moves to 30 seconds ago and 120/3600 of an
                // hour's coinSpeed, that is coinSpeed/30, is added. The leftover 30 seconds count
                // toward the next unit.
                if (coinoffline.TotalSeconds > refreshTimeForCoin)
                {
                    int times = (int)coinoffline.TotalSeconds / refreshTimeForCoin;
                    int timenotuse = (int)coinoffline.TotalSeconds % refreshTimeForCoin;
                    thissave.coinGetTime = TimeUtil.GetNowTime().AddSeconds(-timenotuse);
                    float thiscoin = times * refreshTimeForCoin / 3600f * info.coinSpeed;
                    thissave.coin = thissave.coin + thiscoin;

                    // Coin is capped at the level's coinMaxMemory after each addition.
                    if (thissave.coin > info.coinMaxMemory)
                    {
                        thissave.coin = info.coinMaxMemory;
                    }
                }

                if (thissave.powerGetTime == DateTime.MinValue)
                {
                    thissave.powerGetTime = TimeUtil.GetNowTime();
                }
                TimeSpan poweroffline = TimeUtil.GetNowTime() - thissave.powerGetTime;
                // Power follows the same whole-minute rule, using powerSpeed and powerMaxMemory.
                if (poweroffline.TotalSeconds > refreshTimeForCoin)
                {
                    int times = (int)poweroffline.TotalSeconds / refreshTimeForCoin;
                    int timenotuse = (int)poweroffline.TotalSeconds % refreshTimeForCoin;
                    thissave.powerGetTime = TimeUtil.GetNowTime().AddSeconds(-timenotuse);
                    float thispower = times * refreshTimeForCoin / 3600f * info.powerSpeed;
                    thissave.power = thissave.power + thispower;

                    if (thissave.power > info.powerMaxMemory)
                    {
                        thissave.power = info.powerMaxMemory;
                    }
                }

                // Each save is written back individually after both resources are updated.
                GameManager.savedata.SaveCountryFightSave(thissave);
            }

            Debug.Log("刷新资源 ~~"+TimeUtil.GetNowTime());
            // Redraws only while the panel still has a transform, then re-runs the selected
            // button's tvonchoose.
            if (this.transform != null)
            {
                RefreshUi();
                if (control.nowBtn != null && control.nowBtn.gameObject.activeSelf)
                {
                    control.nowBtn.tvonchoose();
                }
            }
        }
    }

    /// <summary>
    /// Matches widgets to saves by position: list index i gets the save for city number i + 1, and
    /// special index i gets the special save for position i + 1. A null save is passed through
    /// unchanged.
    /// </summary>
    void RefreshUi()
    {
        for (int i = 0; i < citylist.Count; i++)
        {
            CountryFightSave save = GameManager.savedata.GetCountryFightSaveByCity(i + 1);
            citylist[i].Refresh(save);
        }

        for (int i = 0; i < specialcitylist.Count; i++)
        {
            CountrySpecialFightSave save = GameManager.savedata.GetCountrySpecialFightByCity(i + 1);
            specialcitylist[i].Refresh(save);
        }
    }

    

    /// <summary>
    /// Shows the broken-city count, marks the first boxIndex boxes as claimed, and maps the count
    /// onto the progress bar in three bands, with 5 extra points at counts 5, 10 and 15. A count of
    /// 5 gives 33, 6 gives 44, 10 gives 69, 11 gives 79.2 and 15 gives 105.
    /// </summary>
    private void RefreshBox()
    {
        int badnum = GetBadNum();
        gcom.GetChild("badNum").text = "" + badnum;
        // Boxes are looked up by index, so boxIndex cannot exceed the three box widgets.
        for (int i = 0; i < GameManager.savedata.countrysave.boxIndex; i++)
        {
            boxs[i].GetController("c1").selectedIndex = 1;//各宝箱的已领取
        }

        if (badnum <= 5)
        {
            process.value = 5.6f * badnum + (badnum == 5 ? 5 : 0);
        }
        else if (badnum <= 10)
        {
            process.value = 39 + 5f * (badnum - 5) + (badnum == 10 ? 5 : 0);
        }
        else
        {
            process.value = 74 + 5.2f * (badnum - 10) + (badnum == 15 ? 5 : 0);
        }
    }

    /// <summary>
    /// Returns the scroll offset that puts the special city's centre in the middle of the view,
    /// clamped so the view stays on the map. The rect's size is the view size.
    /// </summary>
    private Rect getSpecialCityVisRect(SpecialCity city)
    {
        float left = city.gcom.position.x - sviewWidth / 2 + specialcityWidth / 2;
        float top = city.gcom.position.y - sviewHeight / 2 + specialcityHeight / 2;

        if (left < 0)
        {
            left = 0;
        }
        if (left > mapWidth - sviewWidth)
        {
            left = mapWidth - sviewWidth;
        }
        if (top < 0)
        {
            top = 0;
        }
        if (top > mapHeight - sviewHeight)
        {
            top = mapHeight - sviewHeight;
        }
        Rect rect = new Rect(left, top, sviewWidth, sviewHeight);
        return rect;
    }

    /// <summary>
    /// Same centring for ordinary cities, using city1's size. With view width 1280, city width 100
    /// and the city at x 300, left is 300 − 640 + 50 = −290, which clamps to 0; a 3000-wide map
    /// caps left at 1720.
    /// </summary>
    private Rect getCityVisRect(City city)
    {
        float left = city.gcom.position.x - sviewWidth / 2 + cityWidth / 2;
        float top = city.gcom.position.y - sviewHeight / 2 + cityHeight / 2;

        if (left < 0)
        {
            left = 0;
        }
        if (left > mapWidth - sviewWidth)
        {
            left = mapWidth - sviewWidth;
        }
        if (top < 0)
        {
            top = 0;
        }
        if (top > mapHeight - sviewHeight)
        {
            top = mapHeight - sviewHeight;
        }
        Rect rect = new Rect(left, top, sviewWidth, sviewHeight);
        return rect;
    }

    /// <summary>
    /// Walks outward from selfIndex in a list sorted along dir's axis: backward for Up and Left,
    /// forward for Down and Right. It returns the first entry lying within 55 degrees of that axis,
    /// or −1 if none does. The match's angle in radians and its distance are stored on it as
    /// tempAngle and tempDistance, which refreshTvbtn compares against later.
    /// </summary>
    private int GetMinOneIndex(Vector2 self, List<CityBase> poslist, int selfIndex, Dir dir)
    {
        float standardAngle = 55;
        switch (dir)
        {
            case Dir.Up:
                for (int i = selfIndex - 1; i >= 0; i--)
                {
                    // Measures the angle off the vertical axis as atan of the horizontal offset
                    // over the vertical offset. A zero vertical offset gives an infinite ratio and
                    // 90 degrees, and identical centres give NaN, so neither passes the test.
                    float angle = Mathf.Atan(Mathf.Abs(self.x - poslist[i].centerpos.x) / Mathf.Abs(self.y - poslist[i].centerpos.y));
                    if (angle * Mathf.Rad2Deg < standardAngle)
                    {
                        poslist[i].tempAngle = angle;
                        poslist[i].tempDistance = (self - poslist[i].centerpos).magnitude;
                        return i;
                    }
                }
                break;
            case Dir.Down:
                for (int i = selfIndex + 1; i < poslist.Count; i++)
                {
                    float angle = Mathf.Atan(Mathf.Abs(self.x - poslist[i].centerpos.x) / Mathf.Abs(self.y - poslist[i].centerpos.y));
                    if (angle * Mathf.Rad2Deg < standardAngle)
                    {
                        poslist[i].tempAngle = angle;
                        poslist[i].tempDistance = (self - poslist[i].centerpos).magnitude;
                        return i;
                    }
                }
                break;
            case Dir.Left:
                for (int i = selfIndex - 1; i >= 0; i--)
                {
                    // For left and right the ratio is flipped, measuring the angle off the
                    // horizontal axis.
                    float angle = Mathf.Atan(Mathf.Abs(self.y - poslist[i].centerpos.y) / Mathf.Abs(self.x - poslist[i].centerpos.x));
                    if (angle * Mathf.Rad2Deg < standardAngle)
                    {
                        poslist[i].tempAngle = angle;
                        poslist[i].tempDistance = (self - poslist[i].centerpos).magnitude;
                        return i;
                    }
                }
                break;
            case Dir.Right:
                for (int i = selfIndex + 1; i < poslist.Count; i++)
                {
                    float angle = Mathf.Atan(Mathf.Abs(self.y - poslist[i].centerpos.y) / Mathf.Abs(self.x - poslist[i].centerpos.x));
                    if (angle * Mathf.Rad2Deg < standardAngle)
                    {
                        poslist[i].tempAngle = angle;
                        poslist[i].tempDistance = (self - poslist[i].centerpos).magnitude;
                        return i;
                    }
                }
                break;
            default:
                break;
        }
        return -1;
    }

    /// <summary>
    /// Returns a coordinate along dir's axis that bounds refreshTvbtn's wider search. distance /
    /// cos(angle) equals distance squared over the on-axis offset. For Right with the neighbour 300
    /// across and 400 down, distance is 500, so the reach is 500 / 0.6 = 833.3, capped to 460.
    /// </summary>
    private float GetMaxPos_ByMinOne(Vector2 self, Vector2 minOne, Dir dir)
    {
        float vert = Mathf.Abs(self.y - minOne.y);
        float hori = Mathf.Abs(self.x - minOne.x);

        float distance = (self - minOne).magnitude;

        float maxdistance = 0;
        float angle = 0;

        if (dir == Dir.Left || dir == Dir.Right)
        {
            angle = Mathf.Atan(vert / hori);
        }
        else
        {
            angle = Mathf.Atan(hori / vert);
        }

        maxdistance = distance / Mathf.Cos(angle);

        switch (dir)
        {
            case Dir.Up:
                return self.y - maxdistance;
            case Dir.Down:
                return self.y + maxdistance;
            case Dir.Left:
                return self.x - maxdistance;
            case Dir.Right:
                maxdistance = Mathf.Clamp(maxdistance, 0, 230 * 2);
                return self.x + maxdistance;
            default:
                break;
        }

        return -1;
    }

    /// <summary>
    /// Rebuilds four-way navigation among cities that have a save and special cities whose event
    /// has bad 0. For each city, GetMinOneIndex finds the nearest entry within 55 degrees in each
    /// direction. The search then widens to better-aligned entries further out: always for up, and
    /// for the other directions only when that first angle exceeds 30 degrees. The chosen
    /// neighbour's btnIndex goes into the matching Appoint field, or 0 when there is none.
    /// </summary>
    private void refreshTvbtn()
    {
        xposlist.Clear();
        yposlist.Clear();

        List<CityBase> alllist = new List<CityBase>();
        for (int i = 0; i < citylist.Count; i++)
        {
            if (citylist[i].fightsave != null)
            {
                alllist.Add(citylist[i]);
                xposlist.Add(citylist[i]);
                yposlist.Add(citylist[i]);
            }
        }
        for (int i = 0; i < specialcitylist.Count; i++)
        {
            if (specialcitylist[i].specialfightsave != null && specialcitylist[i].specialfightsave.bad == 0)
            {
                alllist.Add(specialcitylist[i]);
                xposlist.Add(specialcitylist[i]);
                yposlist.Add(specialcitylist[i]);
            }
        }

        // Both lists sort by the widget's top-left position; List.Sort is not stable, so ties keep
        // no fixed order.
        xposlist.Sort(
            (CityBase a, CityBase b) =>
            {
                if (a.gcom.position.x > b.gcom.position.x)
                {
                    return 1;
                }
                else if (a.gcom.position.x < b.gcom.position.x)
                {
                    return -1;
                }
                return 0;
            }
            );
        yposlist.Sort(
            (CityBase a, CityBase b) =>
            {
                if (a.gcom.position.y > b.gcom.position.y)
                {
                    return 1;
                }
                else if (a.gcom.position.y < b.gcom.position.y)
                {
                    return -1;
                }
                return 0;
            }
            );

        // Tuning for the wider search. A later candidate may be at most 1.2 times (vertical) or
        // 1.4 times (horizontal) the first match's distance. A sideways candidate under 20 degrees
        // is taken at once. An angle above 30 degrees triggers the wider scan.
        float distanceMaxRate = 1.2f;
        float distanceMaxRateHor = 1.4f;

        int MaxAngle = 20;
        int StandardMax = 30;

        for (int i = 0; i < alllist.Count; i++)
        {
            CityBase city = alllist[i];
            TVBtnG tv = alllist[i].tvbtn;

            CityBase minOne = null;
            int indeDown = GetMinOneIndex(city.centerpos, yposlist, yposlist.IndexOf(city), Dir.Down);
            if (indeDown != -1)
            {
                float maxDistanceVert = GetMaxPos_ByMinOne(city.centerpos, yposlist[indeDown].centerpos, Dir.Down);

                minOne = yposlist[indeDown];

                // The wider scan starts two places past the city and stops at the first entry
                // beyond the reach from GetMaxPos_ByMinOne. A later entry replaces the choice when
                // it is better aligned and under 1.2 times the first match's distance. Each
                // replacement lowers the stored tempAngle, so each later entry must beat the best
                // so far.
                if (minOne.tempAngle * Mathf.Rad2Deg > StandardMax)
                {
                    for (int j = yposlist.IndexOf(city) + 2; j < yposlist.Count; j++)
                    {
                        if (yposlist[j].centerpos.y <= maxDistanceVert)
                        {
                            float a = Mathf.Atan(Mathf.Abs(city.centerpos.x - yposlist[j].centerpos.x) / Mathf.Abs(city.centerpos.y - yposlist[j].centerpos.y));
                            float dist = (city.centerpos - yposlist[j].centerpos).magnitude;
                            if (a < yposlist[indeDown].tempAngle && dist < distanceMaxRate * yposlist[indeDown].tempDistance)
                            {
                                yposlist[indeDown].tempAngle = a;
                                minOne = yposlist[j];
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            if (minOne != null)
            {
                tv.AppointDownBtn = minOne.tvbtn.btnIndex;
            }
            else
            {
                tv.AppointDownBtn = 0;
            }

            CityBase maxOne = null;
            // Upward always runs the wider scan, walking back from two places before the city
            // while entries stay within the reach, with the same angle and 1.2-times distance
            // tests.
            int indeUp = GetMinOneIndex(city.centerpos, yposlist, yposlist.IndexOf(city), Dir.Up);
            if (indeUp != -1)
            {
                float maxDistanceVert = GetMaxPos_ByMinOne(city.centerpos, yposlist[indeUp].centerpos, Dir.Up);

                maxOne = yposlist[indeUp];
                for (int j = yposlist.IndexOf(city) - 2; j >= 0; j--)
                {
                    if (yposlist[j].centerpos.y >= maxDistanceVert)
                    {
                        float a = Mathf.Atan(Mathf.Abs(city.centerpos.x - yposlist[j].centerpos.x) / Mathf.Abs(city.centerpos.y - yposlist[j].centerpos.y));
                        float dist = (city.centerpos - yposlist[j].centerpos).magnitude;
                        if (a < yposlist[indeUp].tempAngle && dist < distanceMaxRate * yposlist[indeUp].tempDistance)
                        {
                            yposlist[indeUp].tempAngle = a;
                            maxOne = yposlist[j];
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            if (maxOne != null)
            {
                tv.AppointUpBtn = maxOne.tvbtn.btnIndex;
            }
            else
            {
                tv.AppointUpBtn = 0;
            }

            CityBase minOne_Right = null;
            int indeRight = GetMinOneIndex(city.centerpos, xposlist, xposlist.IndexOf(city), Dir.Right);
            if (indeRight != -1)
            {                
                float maxDistanceHori = GetMaxPos_ByMinOne(city.centerpos, xposlist[indeRight].centerpos, Dir.Right);

                minOne_Right = xposlist[indeRight];


                // Rightward scan. An entry within 3 times the first match's distance is taken at
                // once, ending the scan, if it is under 20 degrees or under a quarter of the
                // stored best angle. Otherwise it can still replace the choice when better aligned
                // and under 1.4 times that distance.
                if (minOne_Right.tempAngle * Mathf.Rad2Deg > StandardMax)
                {
                    for (int j = xposlist.IndexOf(city) + 2; j < xposlist.Count; j++)
                    {
                        if (xposlist[j].centerpos.x <= maxDistanceHori)
                        {
                            float a = Mathf.Atan(Mathf.Abs(city.centerpos.y - xposlist[j].centerpos.y) / Mathf.Abs(city.centerpos.x - xposlist[j].centerpos.x));
                            float dist = (city.centerpos - xposlist[j].centerpos).magnitude;

                            if ((a * Mathf.Rad2Deg < MaxAngle || a * 4f < xposlist[indeRight].tempAngle) && dist < 3 * xposlist[indeRight].tempDistance)
                            {
                                minOne_Right = xposlist[j];
                                break;
                            }
                            if (xposlist[j].centerpos.x <= maxDistanceHori
                                && a < xposlist[indeRight].tempAngle
                                && dist < distanceMaxRateHor * xposlist[indeRight].tempDistance
                                )
                            {
                                xposlist[indeRight].tempAngle = a;
                                minOne_Right = xposlist[j];
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            if (minOne_Right != null)
            {
                tv.AppointRightBtn = minOne_Right.tvbtn.btnIndex;
            }
            else
            {
                tv.AppointRightBtn = 0;
            }

            CityBase maxOne_Left = null;
            int indeLeft = GetMinOneIndex(city.centerpos, xposlist, xposlist.IndexOf(city), Dir.Left);
            if (indeLeft != -1)
            {
                float maxDistanceHori = GetMaxPos_ByMinOne(city.centerpos, xposlist[indeLeft].centerpos, Dir.Left);

                maxOne_Left = xposlist[indeLeft];

                // Leftward scan, limited to entries up to 550 units left of the city. The
                // immediate-take rule matches the rightward one. Otherwise an entry within the
                // reach, or under 1.4 times the first match's distance, replaces the choice when
                // better aligned, and a replacement under 30 degrees ends the scan.
                if (maxOne_Left.tempAngle * Mathf.Rad2Deg > StandardMax)
                {
                    for (int j = xposlist.IndexOf(city) - 2; j >= 0; j--)
                    {
                        if (xposlist[j].centerpos.x >= (city.centerpos.x - 550))
                        {
                            float a = Mathf.Atan(Mathf.Abs(city.centerpos.y - xposlist[j].centerpos.y) / Mathf.Abs(city.centerpos.x - xposlist[j].centerpos.x));
                            float dist = (city.centerpos - xposlist[j].centerpos).magnitude;

                            if ((a * Mathf.Rad2Deg < MaxAngle || a * 4f < xposlist[indeLeft].tempAngle) && dist < 3 * xposlist[indeLeft].tempDistance)
                            {
                                maxOne_Left = xposlist[j];
                                break;
                            }

                            if ((xposlist[j].centerpos.x >= maxDistanceHori 
                                || dist < distanceMaxRateHor * xposlist[indeLeft].tempDistance)
                                )
                            {                                
                                if (a < xposlist[indeLeft].tempAngle)
                                {
                                    xposlist[indeLeft].tempAngle = a;
                                    maxOne_Left = xposlist[j];
                                    if(a* Mathf.Rad2Deg< StandardMax)
                                    { 
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (maxOne_Left != null)
            {
                tv.AppointLeftBtn = maxOne_Left.tvbtn.btnIndex;
            }
            else
            {
                tv.AppointLeftBtn = 0;
            }
        }
    }

    /// <summary>
    /// Scratch lists rebuilt by refreshTvbtn: the navigable cities sorted by x and by y.
    /// </summary>
    List<CityBase> xposlist = new List<CityBase>();
    List<CityBase> yposlist = new List<CityBase>();

    /// <summary>
    /// Rolls new special events from the time since account.logindate. The target count is 1,
    /// rising to 2 at 30 minutes and 3 at 60 minutes, and nothing happens when that many events
    /// already exist. The number of rolls is the target, cut so the total cannot pass three: with
    /// one event and 45 minutes gone, two rolls are allowed. Each roll succeeds on a draw of
    /// 51–100, and the first failure ends the rolling.
    /// </summary>
    private void RefreshSpecialCityData()
    {        
        hasEvent = false;

        // DateTime.Parse throws if logindate is not a parsable date.
        DateTime t = DateTime.Parse(GameManager.savedata.account.logindate);
        int newShowNumber = 1;        
        if ((TimeUtil.GetNowTime() - t).TotalMinutes >= 30)
        {
            newShowNumber = 2;            
        }        
        if ((TimeUtil.GetNowTime() - t).TotalMinutes >= 60)
        {
            newShowNumber = 3;            
        }        
        if (newShowNumber <= GameManager.savedata.countryspecialfightsaves.Count)
        {
            return;
        }
        if (GameManager.savedata.countryspecialfightsaves.Count + newShowNumber > 3)
        {
            newShowNumber = 3- GameManager.savedata.countryspecialfightsaves.Count;
        }
        for (int i = 0; i < newShowNumber; i++)
        {
            int percent = UnityEngine.Random.Range(1, 101);
            if (percent > 50)
            {                
                RandomSpecialCityData();
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Creates one special event of the type chosen by GetSpecialType. The event gets a random info
    /// whose diff fits the country level and a position from GetSpecialcityID, and is flagged isNew
    /// so the reveal picks it up. It also sets hasEvent so CheckEvent announces it.
    /// </summary>
    private void RandomSpecialCityData()
    {
        int thistype = GetSpecialType();

        if (thistype == 1)
        {
            int shopNumber = 1;
            TimeSpan tsSinceInit = TimeUtil.GetNowTime() - GameManager.savedata.countrysave.dataInitTime;
            Debug.Log("过去第几天了?" + (int)tsSinceInit.TotalDays);
            // Type 1 is capped at one event for the first five days since dataInitTime; after that
            // the pay and nopayday values decide. For example, pay 250 with nopayday 3 allows two,
            // pay 150 with nopayday 5 allows none, pay 50 with nopayday 2 allows one, and pay 800
            // or more allows three.
            if ((int)tsSinceInit.TotalDays > 5)
            {
                // int.Parse throws on a non-numeric action value, whereas the TryParse calls in
                // RefreshData fall back to 0.
                int payNumber = int.Parse(GameManager.savedata.GetAction("pay"));
                int noPayDay = int.Parse(GameManager.savedata.GetAction("nopayday"));
                Debug.Log("没充钱第几天了?" + noPayDay);
                if (payNumber >= 800)
                {
                    shopNumber = 3;
                }
                else if(payNumber >= 200)
                {
                    if(noPayDay>4)
                    {
                        return;
                    }
                    shopNumber = 2;                    
                }
                else if (payNumber >= 100)
                {
                    if (noPayDay > 4)
                    {
                        return;
                    }
                }
                else if (payNumber > 0)
                {
                    if (noPayDay > 2)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            if (GameManager.savedata.GetSpecialTypeCount(1) >= shopNumber)
            {
                return;
            }
        }

        Debug.Log("刷新出一个特殊事件，type：" + thistype);

        List<CountrySpecialFightInfo> qualified = GetQualifiedFightInfo(thistype);

        if (qualified.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, qualified.Count);

            CountrySpecialFightInfo info = qualified[randomIndex];

            Debug.Log(" thistype:" + thistype + " id:" + info.id+" c:"+ GameManager.savedata.countryspecialfightsaves.Count);

            CountrySpecialFightSave save = new CountrySpecialFightSave();
            // Ids run from 1 in creation order: the new id is the current count plus one.
            save.id = GameManager.savedata.countryspecialfightsaves.Count + 1;
            save.specialid = info.id;
            save.specialcityPositionID = GetSpecialcityID(thistype);
            save.bad = 0;
            save.isNew = true;
            GameManager.savedata.SaveCountrySpecialFightSave(save);
            hasEvent = true;
        }
        else
        {
            Debug.LogError("找不到合适战斗力(" + GameManager.savedata.account.MaxHistoryFightPower + ")的类型为" + thistype + "的任务。");
        }        
    }
    
    /// <summary>
    /// Keeps only infos whose diff equals the country level or one above it; at level 3, diffs 3
    /// and 4 stay. The loop walks backward so RemoveAt cannot shift entries that are still
    /// unchecked. The list returned by GetCountrySpecialFightInfoByType is edited in place.
    /// </summary>
    private List<CountrySpecialFightInfo> GetQualifiedFightInfo(int thistype)
    {
        List<CountrySpecialFightInfo> alltype = GameManager.localdata.GetCountrySpecialFightInfoByType(thistype);

        int lvr = GameManager.savedata.countrysave.lv ;

        for (int i = alltype.Count-1; i >=0; i--)
        {
            if (alltype[i].diff < lvr || alltype[i].diff > lvr + 1)
            {
                alltype.RemoveAt(i);
            }
        }
        return alltype;
    }
    /// <summary>
    /// If a roll created an event, the flag is cleared so the event is announced once, and the
    /// notice runs ShowNewSpecialCity as its callback. Otherwise, each special city that holds an
    /// event starts its animation.
    /// </summary>
    public void CheckEvent()
    {
        if (hasEvent)
        {
            hasEvent = false;
            NoticePanel.GetInstance().Refresh("出现特殊事件", false, ShowNewSpecialCity);
        }
        else
        {
            for (int i = 0; i < specialcitylist.Count; i++)
            {
                if (specialcitylist[i].specialfightsave !=null)
                {
                    specialcitylist[i].StartAni();
                }
            }
        }
    }

    /// <summary>
    /// Deselects the current button and blocks touch. It then collects new events in the fixed
    /// order 3, 0, 1, 2, 4 of specialcitylist, which therefore needs five entries, and hands them
    /// to WatchAni on the mono component.
    /// </summary>
    private void ShowNewSpecialCity()
    {
        control.nowBtn.ChooseNow(false);
        control.StopReceivingTouch = true;

        List<SpecialCity> watchList = new List<SpecialCity>();
        List<int> showOrder = new List<int>();
        showOrder.Add(3);
        showOrder.Add(0);
        showOrder.Add(1);
        showOrder.Add(2);
        showOrder.Add(4);
        for (int i = 0; i < showOrder.Count; i++)
        {
            if (specialcitylist[showOrder[i]].specialfightsave != null)
            {
                if (specialcitylist[showOrder[i]].specialfightsave.isNew)
                {
                    watchList.Add(specialcitylist[showOrder[i]]);
                }
            }
        }

        mono.StartCoroutine(WatchAni(watchList));

    }

    

    /// <summary>
    /// Pans to each new event in turn; every stop lasts 4.5 seconds. First it waits endTime, the
    /// tween time SetRollSpeed set for the next leg: to the following city, or back to
    /// oldCityCenterPos after the last. Then it waits out the rest while the city's animation and
    /// its watch transition play. watchList[0] is read first, so the list must not be empty.
    /// </summary>
    IEnumerator WatchAni(List<SpecialCity> watchList)
    {
        isWatching = true;

        // Sets the tween time for the first pan, measured from the last scroll target.
        SetRollSpeed(oldCityCenterPos, new Vector2(watchList[0].visrect.x, watchList[0].visrect.y));

        float endTime = 0;
        for (int i = 0; i < watchList.Count; i++)
        {            
            WatchNewSpecialCity(watchList[i]);

            // isNew is cleared on the in-memory save, so a later reveal does not visit this city
            // again.
            watchList[i].specialfightsave.isNew = false;
			 
            if (i == watchList.Count - 1)
            {
                endTime = SetRollSpeed(oldCityCenterPos, new Vector2(watchList[i].visrect.x, watchList[i].visrect.y));
            }
            else
            {
                endTime = SetRollSpeed(new Vector2(watchList[i].visrect.x, watchList[i].visrect.y), new Vector2(watchList[i + 1].visrect.x, watchList[i + 1].visrect.y));
            }
            yield return new WaitForSeconds(endTime);
            watchList[i].StartAni();
            watchList[i].gcom.GetTransition("watch").Play();
            // endTime is at most 0.8, so this second wait is never negative and the stop totals
            // 4.5 seconds.
            yield return new WaitForSeconds(4.5f - endTime);
        }
        isWatching = false;

        // Passes the last computed time on as the wait after the return pan.
        mono.StartCoroutine(EndWatchCity(endTime));
    }


    /// <summary>
    /// Animated scroll to the city plus the matching small-map frame move.
    /// </summary>
    private void WatchNewSpecialCity(SpecialCity city)
    {
        scrollui.SetPosX(city.visrect.x, true);
        scrollui.SetPosY(city.visrect.y, true);

        SmallMapMoveToWatch(city);
    }

    void SmallMapMoveToWatch(CityBase city)
    {
        Vector3 v = GetPositionClamp(city.point.position.x, city.point.position.y);
        smallMapViewObj.SetPosition(v.x, v.y, v.z);
    }

    /// <summary>
    /// Scrolls back to oldCity and waits the given time. It then reselects the current button, lets
    /// touch through again, and restarts the animation on each special city that has a save.
    /// </summary>
    IEnumerator EndWatchCity(float endTime)
    {
        scrollui.SetPosX(oldCity.visrect.x, true);
        scrollui.SetPosY(oldCity.visrect.y, true);

        SmallMapMoveToWatch(oldCity);

        yield return new WaitForSeconds(endTime);

        control.nowBtn.ChooseNow();
        control.StopReceivingTouch = false;

        for (int i = 0; i < specialcitylist.Count; i++)
        {
            if (specialcitylist[i].GetSave() != null)
            {
                specialcitylist[i].StartAni();
            }
        }
    }

    /// <summary>
    /// Type 2 uses position 4 or 5: if 4 is taken it returns 5, else if 5 is taken it returns 4,
    /// else it picks either (Random.Range excludes 6). Other types pick a random free position
    /// among 1 to 3. With none free, Random.Range(0, 0) returns 0 and indexing the empty list
    /// throws, so callers need a free slot.
    /// </summary>
    private int GetSpecialcityID(int thistype)
    {
        if (thistype == 2)
        {
            if (GameManager.savedata.GetCountrySpecialFightByCity(4) != null)
            {
                return 5;
            }
            if (GameManager.savedata.GetCountrySpecialFightByCity(5) != null)
            {
                return 4;
            }
            return UnityEngine.Random.Range(4, 6);
        }
        else
        {
            List<int> poslist = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                CountrySpecialFightSave save = GameManager.savedata.GetCountrySpecialFightByCity(i + 1);
                if (save == null)
                {
                    poslist.Add(i);
                }
            }
            return 1 + poslist[UnityEngine.Random.Range(0, poslist.Count)];
        }        
    }

    /// <summary>
    /// Candidates start as types 1 to 3. Type 2 is dropped once one exists, the last returned type
    /// is dropped, and the loop drops types it finds with two or more events. A random survivor is
    /// returned and remembered; if none survive, an error is logged and 1 is returned.
    /// </summary>
    private int GetSpecialType()
    {
        List<int> ints = new List<int>() { 1, 2, 3 };
            if (GameManager.savedata.GetSpecialTypeCount(2) >= 1)
            {
                ints.Remove(2);
            }
            if (ints.Contains(lastSpecialIndex))
            {
                ints.Remove(lastSpecialIndex);
            }
            for (int i = 0; i < ints.Count; i++)
            {
                if (GameManager.savedata.GetSpecialTypeCount(ints[i]) >= 2)
                {
                    if (ints.Contains(ints[i]))
                    {
                        ints.Remove(ints[i]);
                    }
                }
            }
            if (ints.Count > 0)
            {
                lastSpecialIndex= ints[UnityEngine.Random.Range(0, ints.Count)];
                return lastSpecialIndex;
            }
        Debug.LogError("特殊城市的类型少于3个");
        return 1;
    }

    /// <summary>
    /// Chooses the offset mix for new AI cities, checking nopayday first. Under 3 days gives 5, 5,
    /// 3, 2 and under 5 days gives 4, 5, 4, 2. After that, no pay gives 3, 4, 5, 3; under 500 gives
    /// 4, 5, 4, 2; under 1000 gives 4, 6, 3, 2; otherwise 5, 5, 3, 2.
    /// </summary>
    public List<int> GetEnemyStrengthList(int paynum, int nopayday)
    {
        List<int> output = null;
        if (nopayday < 3)
        {
            output = GetEnemyStrengthList(5, 5, 3, 2);
        }
        else if (nopayday < 5)
        {
            output = GetEnemyStrengthList(4, 5, 4, 2);
        }
        else if(paynum == 0)
        {
            output = GetEnemyStrengthList(3, 4, 5, 3);
        }
        else if (paynum < 500)
        {
            output = GetEnemyStrengthList(4, 5, 4, 2);
        }
        else if (paynum < 1000)
        {
            output = GetEnemyStrengthList(4, 6, 3, 2);
        }
        else
        {
            output = GetEnemyStrengthList(5, 5, 3, 2);
        }
        return output;
    }

    /// <summary>
    /// Expands the four counts into a flat pool of −1, 0, 1 and 2 offsets in that order, so (5, 5,
    /// 3, 2) yields five −1s, five 0s, three 1s and two 2s. RefreshData draws at random positions,
    /// so this order does not bias the pick.
    /// </summary>
    public List<int> GetEnemyStrengthList(int ruo, int zhong, int qiang,int chaoqiang)
    {
        List<int> output = new List<int>();
        for (int i = 0; i < ruo; i++)
        {
            output.Add(-1);
        }
        for (int i = 0; i < zhong; i++)
        {
            output.Add(0);
        }
        for (int i = 0; i < qiang; i++)
        {
            output.Add(1);
        }
        for (int i = 0; i < chaoqiang; i++)
        {
            output.Add(2);
        }
        return output;
    }

    /// <summary>
    /// Stamps cityRefreshTime, fills missing AI cities and regenerates broken ones, leaving
    /// unbroken ones alone. Each slot draws an offset without replacement from the pool and adds it
    /// to the country level. The result is clamped between 2 and the number of mine levels, so at
    /// level 1 an offset of 0 gives 1, raised to 2.
    /// </summary>
    public void RefreshData()
    {
        if (GameManager.savedata.countrysave == null)
        {
            return;
        }
        GameManager.savedata.countrysave.cityRefreshTime = TimeUtil.GetNowTime();
        GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);

        int maintainedCity = 100;
        Debug.Log("未充值天数：" + GameManager.savedata.GetAction("nopayday"));
        Debug.Log("累计充值金额：" + GameManager.savedata.GetAction("pay"));
        int nopayday =0;
        // TryParse leaves 0 when the action value is not a number, so a missing value counts as no
        // pay.
        int.TryParse(GameManager.savedata.GetAction("nopayday"), out nopayday);

        int pay = 0;
        int.TryParse(GameManager.savedata.GetAction("pay"), out pay);

        List<int> levelList = new List<int>();
        List<int> relListForNullAi = GetEnemyStrengthList(pay, nopayday);
        List<int> levelStrength = new List<int>();

        for (int i = 0; i < OnlineCity; i++)
        {
            levelList.Add(0);
            levelStrength.Add(0);

            int randomIndex = UnityEngine.Random.Range(0, relListForNullAi.Count);
            int level = relListForNullAi[randomIndex];
            levelStrength[i] = level;
            relListForNullAi.RemoveAt(randomIndex);

            levelList[i] = (GameManager.savedata.countrysave.lv + level);
            if (levelList[i] < 2)
            {
                levelList[i] = 2;
            }
            if (levelList[i] > GameManager.localdata.countryminelist.Count)
            {
                levelList[i] = GameManager.localdata.countryminelist.Count;
            }
        }

            // A slot past the end of the save list gets a new save with id i + 1 and the drawn
            // level. A slot whose save has bad 1 gets a replacement with the same id, with its
            // stored strengthlv reapplied to the current level. maintainedCity starts at 100 and
            // is decremented per regeneration, so 15 slots never exhaust it.
            for (int i = 0; i < OnlineCity; i++)
            {
                if (i >= GameManager.savedata.countryfightsaves.Count)
                {
                    // Equal bounds mean only AIs at exactly that country level qualify; if none
                    // do, randomPlayer returns null and nothing is saved for this slot.
                    CountryFightSave save = randomPlayer(i + 1, levelList[i], levelList[i]);
                    if (save != null)
                    {
                        save.strengthlv = levelStrength[i];
                        GameManager.savedata.SaveCountryFightSave(save);
                    }
                }
                else if (GameManager.savedata.countryfightsaves[i].bad == 1 && maintainedCity >0)
                {
                maintainedCity--;
                                                    
                    int level = GameManager.savedata.countrysave.lv + GameManager.savedata.countryfightsaves[i].strengthlv;
                    if (level < 2)
                    {
                        level = 2;
                    }
                    if (level > GameManager.localdata.countryminelist.Count)
                    {
                        level = GameManager.localdata.countryminelist.Count;
                    }

                    CountryFightSave save = randomPlayer(GameManager.savedata.countryfightsaves[i].id, level, level);
                    if (save != null)
                    {
                    save.strengthlv = GameManager.savedata.countryfightsaves[i].strengthlv;
                    GameManager.savedata.SaveCountryFightSave(save);
                    }
                }
            }
    }

    /// <summary>
    /// Replaces every AI city, not only broken ones, and announces the refresh. At level 2 or
    /// below, or with any pay, slots 0 to 5 use the level minus 1 and slots 6 to 10 the level
    /// itself, both raised to at least 2. Slots 11 to 14 take level + 1 to level + 2, which is also
    /// the range for every slot in all other cases. At level 4 with pay, the slots get 3, 4 and
    /// 5–6.
    /// </summary>
    public void RefreshDataAll()
    {
        if (GameManager.savedata.countrysave == null)
        {
            NoticePanel.GetInstance().Refresh("你没有进过主公府！");
            return;
        }
        NoticePanel.GetInstance().Refresh("主公府征战已刷新！");
        GameManager.savedata.countrysave.cityRefreshTime = TimeUtil.GetNowTime();
        GameManager.savedata.UpdateCountrySave(GameManager.savedata.countrysave);

        int maxLevel = 2;
        Debug.Log("未充值天数：" + GameManager.savedata.GetAction("nopayday"));
        Debug.Log("累计充值金额：" + GameManager.savedata.GetAction("pay"));
        int nopayday = 0;
        int.TryParse(GameManager.savedata.GetAction("nopayday"), out nopayday);

        int pay = 0;
        int.TryParse(GameManager.savedata.GetAction("pay"), out pay);

        List<int> levelList = new List<int>();
        List<int> levelList2 = new List<int>();
        for (int i = 0; i < OnlineCity; i++)
        {
            levelList.Add(0);
            levelList2.Add(0);
            if (GameManager.savedata.countrysave.lv <= maxLevel || pay > 0)
            {
                if (i <= 5)
                {                    
                    levelList[i] = (GameManager.savedata.countrysave.lv - 1);
                    if (levelList[i] <= maxLevel)
                    {
                        levelList[i] = maxLevel;
                    }
                    levelList2[i] = levelList[i];
                }
                else
                if (i > 5 && i <= 10)
                {
                    levelList[i] = GameManager.savedata.countrysave.lv;
                    if (levelList[i] <= maxLevel)
                    {
                        levelList[i] = maxLevel;
                    }
                    levelList2[i] = levelList[i];
                }
                else
                {
                    levelList[i] = GameManager.savedata.countrysave.lv + 1;
                    if (levelList[i] > GameManager.localdata.countryminelist.Count)
                    {
                        levelList[i] = GameManager.localdata.countryminelist.Count;
                    }
                    levelList2[i] = GameManager.savedata.countrysave.lv + 2;
                    if (levelList2[i] > GameManager.localdata.countryminelist.Count)
                    {
                        levelList2[i] = GameManager.localdata.countryminelist.Count;
                    }
                }

            }
            else
            {

                levelList[i] = GameManager.savedata.countrysave.lv + 1;
                if (levelList[i] > GameManager.localdata.countryminelist.Count)
                {
                    levelList[i] = GameManager.localdata.countryminelist.Count;
                }

                levelList2[i] = GameManager.savedata.countrysave.lv + 2;
                if (levelList2[i] > GameManager.localdata.countryminelist.Count)
                {
                    levelList2[i] = GameManager.localdata.countryminelist.Count;
                }
            }

        }

        // Existing saves keep their id. randomPlayer excludes the AI a save currently holds, so
        // its replacement comes from a different AI.
        for (int i = 0; i < OnlineCity; i++)
        {
            
            if (i >= GameManager.savedata.countryfightsaves.Count)
            {
                CountryFightSave save = randomPlayer(i + 1, levelList[i], levelList2[i]);
                if (save != null)
                {
                    GameManager.savedata.SaveCountryFightSave(save);
                }
            }
            else
            {
                CountryFightSave save = randomPlayer(GameManager.savedata.countryfightsaves[i].id, levelList[i], levelList2[i]);
                if (save != null)
                {
                    GameManager.savedata.SaveCountryFightSave(save);
                }
            }
        }
    }

    /// <summary>
    /// Builds a new CountryFightSave for slot saveid from a random AI not used by any save; when
    /// both bounds are positive, the AI's countryLv must also lie in minlv to maxlv. Coin and power
    /// start at 70–100 percent of the level's capacities. The city number excludes cities held by
    /// unbroken saves, so a broken city's position can be reused. Returns null when no AI
    /// qualifies, and the save is not stored here.
    /// </summary>
    private CountryFightSave randomPlayer(int saveid, int minlv = 0, int maxlv = 0)
    {
        int maxid = 0;
        List<AiInfo> infos = new List<AiInfo>(GameManager.localdata.ais);
        // Backward iteration keeps indexes valid through RemoveAt; continue skips the usage check
        // for an entry just removed.
        for (int i = infos.Count - 1; i >= 0; i--)
        {            
            if (minlv > 0 && maxlv > 0)
            {
                if (infos[i].countryLv < minlv || infos[i].countryLv > maxlv)
                {
                    infos.RemoveAt(i);
                    continue;
                }
            }
			for (int j = 0; j < GameManager.savedata.countryfightsaves.Count; j++)
			{
                if (GameManager.savedata.countryfightsaves[j].playerid == infos[i].id)
                {
                    infos.RemoveAt(i);
                    break;
                }
            }
        }
        if (infos.Count == 0)
        {
            Debug.LogError("AiInfo 太少了 minlv:"+ minlv + " maxlv:" + maxlv);
        }
        if (infos.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, infos.Count);
            AiInfo aiInfo = infos[index];
            maxid = aiInfo.id;

            CountryFightSave save = new CountryFightSave();
            save.id = saveid;
            save.playerid = aiInfo.id;
            save.lv = aiInfo.countryLv;
            save.coinGetTime = TimeUtil.GetNowTime();
            save.powerGetTime = TimeUtil.GetNowTime();

            CountryMineInfo info = GameManager.localdata.GetCountryMineInfo(save.lv);
            // Random.Range(70, 101) gives 70 to 100, so a capacity of 500 starts at 350 to 500.
            save.coin = info.coinMaxMemory * UnityEngine.Random.Range(70, 101) / 100;
            save.power = info.powerMaxMemory * UnityEngine.Random.Range(70, 101) / 100;

            save.bad = 0;
            List<int> poslist = new List<int>();
            for (int i = 0; i < MaxCityCount; i++)
            {
                bool b = false;
                for (int j = 0; j < GameManager.savedata.countryfightsaves.Count; j++)
                {
                    if (i + 1 == GameManager.savedata.countryfightsaves[j].city)
                    {
                        if (GameManager.savedata.countryfightsaves[j].bad == 0)
                        {
                            b = true;
                            break;
                        }
                    }
                }
                if (!b)
                {
                    poslist.Add(i + 1);
                }
            }
            // When unbroken saves hold every city, a warning is logged and city keeps its default
            // value.
            if (poslist.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, poslist.Count);
                save.city = poslist[randomIndex];
            }
            else
            {                
                Debug.LogWarning("没有找到破损的城市，为什么要调用刷新？");
            }

            return save;
        }
        return null;
    }

    /// <summary>
    /// Compares boxes claimed with boxes earned from broken cities. If a box is owed, BoxPanel
    /// offers the next one, and its callback runs the daily check and redraws the boxes; otherwise
    /// the daily check runs at once. Returns whether a box was offered.
    /// </summary>
    public bool CheckBox()
    {
        if (GameManager.savedata.countrysave.boxIndex < GetBoxLevel())
        {            
            BoxPanel.GetInstance().RefreshCountryBox(GameManager.savedata.countrysave.boxIndex + 1, ()=>
            {
                CheckToNextDay();
                RefreshBox();
            });            
            return true;
        }
        else
        {            
            CheckToNextDay();
            return false;
        }
    }    

    /// <summary>
    /// Counts cities whose save has bad 1, but returns 0 as soon as any city lacks a save.
    /// </summary>
    private int GetBadNum()
    {
        int badnum = 0;
        for (int i = 0; i < citylist.Count; i++)
        {
            if (citylist[i].GetSave() == null)
            {
                return 0;
            }
            if (((CountryFightSave)citylist[i].GetSave()).bad == 1)
            {                
                badnum++;
            }
        }
        return badnum;
    }
    /// <summary>
    /// 5, 10 and 15 broken cities earn 1, 2 and 3 boxes; 12 broken cities earn 2.
    /// </summary>
    int GetBoxLevel()
    {
        int badnum = GetBadNum();
        if (badnum >= 15)
        {
            return 3;
        }
        else if (badnum >= 10)
        {
            return 2;
        }
        else if (badnum >= 5)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Creates and initialises the component from the country package whenever gcom or transform is
    /// missing, then shows or hides it. Showing resets the watch flag and the day guard, hides
    /// CountryPanel and registers with UIControlG. Hiding restores touch on CountryPanel's control,
    /// unregisters the panel and disposes it.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || this.transform == null)
        {
            GComponent g = UIPackage.CreateObject("country", "CountryFightPanel").asCom;
            GRoot.inst.AddChild(g);
            Init(g);
            gcom.fairyBatching = true;

            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            isWatching = false;
            lastLoginTime = DateTime.MinValue;
            CountryPanel.GetInstance().gcom.visible = false;
            UIControlG.GetInstance().addUI(this);
        }
        else
        {
            // Cancels any running WatchAni or EndWatchCity before the panel is disposed.
            mono.StopAllCoroutines();

            CountryPanel.GetInstance().control.StopReceivingTouch = false;
            UIControlG.GetInstance().closeUI(this.transform.gameObject);
            Dispose();
        }
    }
}
