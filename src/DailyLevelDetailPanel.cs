/*
 * Drives the daily-challenge screen: a list of difficulty tiers sharing one map save, each tier
 * unlocked by earning a star on the tier before it. DailyLevelDetailPanel builds remote-navigable
 * buttons from the list children, preselects the tier after the last cleared one, and shows the
 * attempts left from challengeTimes and MaxLevelChallengeTimes. DailyLevelItem labels each tier,
 * applies its lock, and when clicked opens LevelDetailPanel unless today's attempts are used up.
 * The isLock flag and nowBtnIndex, set by the click, let OpenByBackType move focus on to the next
 * tier after a return.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class DailyLevelDetailPanel : GPanelBase {
    #region singleton pattern

    private static DailyLevelDetailPanel _instance;

    public static DailyLevelDetailPanel GetInstance () {
        if (_instance == null) {
            _instance = new DailyLevelDetailPanel();
        }
        return _instance;
    }

    #endregion

    private ControlUITVG control;

    private GList levelList;

    private MapSceneSave mapSave;

    public List<DailyLevelItem> itemList = new List<DailyLevelItem>();

    /// <summary>
    /// 1-based button position of the last clicked item, set to item index + 1 by the click
    /// handler.
    /// </summary>
    private int nowBtnIndex = 0;

    public bool isLock = false;

    public override void Init(GComponent c) {
        base.Init(c);
        levelList = c.GetChild("levelList").asList;

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        //关闭按钮
        GObject backBtn = c.GetChild("CloseBtn");
        backBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backBtn);

        List<TVBtnG> buttons = new List<TVBtnG>();
        itemList.Clear();
        for (int i = 0; i < levelList.GetChildren().Length; i++) {
            DailyLevelItem dailyItem = new DailyLevelItem();
            GComponent item = levelList.GetChildAt(i).asCom;
            dailyItem.Init(item);
            // Each click first runs the item's own handler and then records its position.
            buttons.Add(UIManager.GetInstance().AddTvBtnG(item));
            item.onClick.Add(dailyItem.OnClick);
            item.onClick.Add(() => {
                nowBtnIndex = dailyItem.index + 1;
            });
            itemList.Add(dailyItem);
        }

        control.refreshButtonsTable(buttons, buttons.Count, buttons.Count, 1);

        AccountUI userdata = new AccountUI();
        userdata.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(userdata);
    }

    /// <summary>
    /// Refocuses after returning. If the last clicked tier was flagged unlocked-for-advance and now
    /// has stars, focus moves to the next button; otherwise it stays on the clicked one. It needs a
    /// prior click, because nowBtnIndex 0 would index item -1.
    /// </summary>
    public void OpenByBackType(){
        if(!isLock && itemList[nowBtnIndex-1].levelSave.star > 0){
            control.ChangeChooseBtn(nowBtnIndex+1);
        }else{
            control.ChangeChooseBtn(nowBtnIndex);
        }
    }

    public void Refresh () {
        // challengeTimes counts attempts already used. At the limit a red 0 is shown; otherwise
        // the remainder, e.g. limit 3 with 1 used gives "2/3".
        if ( mapSave.challengeTimes == GameManager.GetInstance ( ).MaxLevelChallengeTimes ) {
            gcom.GetChild ( "challengeTimes" ).text = "今日挑战次数：[color=#FF0000]" + 0 + "[/color]/" + GameManager.GetInstance ( ).MaxLevelChallengeTimes;
        } else {
            gcom.GetChild ( "challengeTimes" ).text = "今日剩余次数：" + ( GameManager.GetInstance ( ).MaxLevelChallengeTimes - mapSave.challengeTimes ) + "/" + GameManager.GetInstance ( ).MaxLevelChallengeTimes;
        }
    }

    public void Refresh ( MapSceneSave mapSave ) {
        this.mapSave = mapSave;
        Show(true);
        // Scans from the second-to-last tier downwards; the first starred tier i selects button
        // i+2, the tier after it. Example: stars on index 1 select button 3. With no stars, button
        // 1 is selected.
        for (int i = mapSave.levelsavelist.Count-2; i >= 0; i--)
        {
            if(mapSave.levelsavelist[i].star > 0){
                control.ChangeChooseBtn(i+2);
                break;
            }
            if(i == 0){
                control.ChangeChooseBtn(1);
            }
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            // Each item takes the save at its own index, so levelsavelist must have an entry per
            // list child.
            itemList[i].Refresh(mapSave.levelsavelist[i],mapSave,i);
        }
        gcom.GetChild("PowerUse").text = "" + mapSave.GetInfo().usePower;
        Refresh();
    }

    /// <summary>
    /// Unlike the chapter screen, closing here disposes at once, and the next Show recreates the
    /// component.
    /// </summary>
    public override void Show ( bool b ) {
        if ( gcom == null || transform == null ) {
            GComponent window = UIPackage.CreateObject ( "dailylevel" , "DailyLevelDetailPanel" ).asCom;
            GRoot.inst.AddChild ( window );
            Init ( window );
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ( );
        }

        base.Show ( b );
        if ( b ) {
            if ( UIManager.GetInstance ( ) ) {
                UIManager.GetInstance ( ).RefreshAccount ( );
            }
            GameManager.GetInstance ( ).backtype = BackMainType.DailyWin;
            UIControlG.GetInstance ( ).addUI ( this );
        } else {
            UIControlG.GetInstance ( ).closeUI ( transform.gameObject );
            Dispose ( );
        }
    }
}

public class DailyLevelItem : GPanelBase {

    public LevelSave levelSave;

    private MapSceneSave mapSave;

    private GComponent button;

    private GObject openDes;

    public int index;

    public override void Init(GComponent c) {
        base.Init(c);
        button = c.GetChild("button").asCom;
        openDes = c.GetChild("openDes");
    }

    public void Refresh ( LevelSave levelSave , MapSceneSave mapSave , int index ) {
        this.levelSave = levelSave;
        this.mapSave = mapSave;
        this.index = index;
        switch(levelSave.GetInfo().hardLevel){
            case HardLevel.Easy:
                button.text = "简 单";
                SetControllerState("c1",0);
                gcom.displayObject.gameObject.GetComponent<TVBtnG>().canchoose = true;
                break;
            case HardLevel.Normal:
                RefreshLock(); 
                button.text = "普 通";
                openDes.text = "通过简单难度开启";
                break;
            case HardLevel.Hard:
                RefreshLock();
                button.text = "困 难";
                openDes.text = "通过普通难度开启";
                break;
            case HardLevel.Marster:
                RefreshLock();
                button.text = "大 师";
                openDes.text = "通过困难难度开启";
                break;
            case HardLevel.NightMare:
                RefreshLock();
                button.text = "噩 梦";
                openDes.text = "通过大师难度开启";
                break;
        }
        gcom.GetChild("star").asCom.GetController("star").selectedIndex = levelSave.star;
    }

    /// <summary>
    /// A tier stays locked until the level with the previous id has at least one star; Easy never
    /// calls this and is always open.
    /// </summary>
    private void RefreshLock(){
        if(GameManager.savedata.GetLevelSave(levelSave.id-1).star == 0){
            SetControllerState("c1",1);
            gcom.displayObject.gameObject.GetComponent<TVBtnG>().canchoose = false;
        }else{
            SetControllerState("c1",0);
            gcom.displayObject.gameObject.GetComponent<TVBtnG>().canchoose = true;
        }
    }

    public void OnClick() {
        if ( mapSave.challengeTimes == GameManager.GetInstance ( ).MaxLevelChallengeTimes ) {
            NoticePanel.GetInstance ( ).Refresh ( "今日次数已用完" , false );
        } else {
            // isLock is cleared only when a tier with a following tier is chosen while still
            // starless, which lets OpenByBackType advance after a first clear.
            DailyLevelDetailPanel.GetInstance().isLock = true;
            if(index+1 < DailyLevelDetailPanel.GetInstance().itemList.Count && levelSave.star == 0){
                DailyLevelDetailPanel.GetInstance().isLock = false;
            }
            LevelDetailPanel.GetInstance ( ).Refresh ( levelSave.GetInfo ( ) , levelSave ,OpenType.DailyLevel);
        }
    }
}
