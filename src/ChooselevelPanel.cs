/*
 * Drives the story-chapter selection screen, where three page components are reused as a rotating
 * carousel showing the previous, current and next chapters. ChooseLevelPanel keeps the current
 * chapter number (pagIndex) and a rotation offset (rotateIndex); the arrows shift both, fill the
 * three pages through RefreshMapUI, then play a page-turn transition whose end calls choosePage to
 * refocus input and refresh the star-reward boxes. ChooseLevelPage turns one chapter into nine
 * LevelItem buttons for remote navigation. LevelItem decides lock state, stars and the hero
 * skeleton of each stage. MapsceneRewadBox compares the chapter's star total with the needStar
 * thresholds to decide whether a chest can be claimed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using FairyGUI;

public class ChooseLevelPanel : GPanelBase {
    #region singleton pattern
    private static ChooseLevelPanel _instance;

    public static ChooseLevelPanel GetInstance ( ) {
        if ( _instance == null ) {
            _instance = new ChooseLevelPanel ( );
        }
        return _instance;
    }
    #endregion

    /// <summary>
    /// Star totals needed for reward boxes 1, 2 and 3; MapsceneRewadBox reads entry Index-1, and
    /// RefreshRedPoint uses the same table to light the up arrow's red point.
    /// </summary>
    public int [ ] needStar = new int [ ] { 3 , 6 , 9 };

    /// <summary>
    /// Rotation offset for the three-page carousel. The page at (rotateIndex+301)%3 is the current
    /// chapter, (rotateIndex+300)%3 the previous one and (rotateIndex+302)%3 the next one. The +300
    /// keeps the modulo non-negative after many left turns. Example: 0 gives current 1, previous 0,
    /// next 2; after one right turn, 1 gives current 2, previous 1, next 0.
    /// </summary>
    private int rotateIndex = 0;

    public List<ChooseLevelPage> mapPageList = new List<ChooseLevelPage> ( );

    /// <summary>
    /// Three chest widgets, Box1 to Box3, rebuilt for the current chapter in RefreshBoxHave.
    /// </summary>
    private List<MapsceneRewadBox> RewadBoxs = new List<MapsceneRewadBox> ( );

    public MonoComponent mono;

    /// <summary>
    /// Save of the chapter whose boxes are shown; it must be set before the parameterless
    /// RefreshBoxHave or CheckBox run.
    /// </summary>
    public MapSceneSave mapscenesave;

    /// <summary>
    /// 1-based chapter number passed to GetMapSceneInfo; it stays between 1 and
    /// savedata.NewMapSceneID.
    /// </summary>
    private int pagIndex;

    private ControlUITVG control;

    /// <summary>
    /// Day/night flag of the chapter last shown; it is compared on each page turn so the t10/t11
    /// transition only plays when the value changes.
    /// </summary>
    private int isNight;

    private GObject UpArrow;

    private GObject DownArrow;

    public override void Init ( GComponent c ) {
        base.Init ( c );

        // Host for coroutines, needed by the delayed close in Show(false).
        mono = transform.gameObject.AddComponent<MonoComponent> ( );

        control = c.displayObject.gameObject.AddComponent<ControlUITVG> ( );
        //关闭按钮
        GObject backBtn = c.GetChild ( "CloseBtn" );
        backBtn.onClick.Add ( Close );
        control.backBtn = UIManager.GetInstance ( ).AddTvBtnG ( backBtn );

        // Builds the three carousel pages from children cha1 to cha3. Each page forwards
        // left/right to the chapter arrows and back to Close.
        mapPageList.Clear ( );
        for ( int i = 0 ; i < 3 ; i++ ) {
            GObject mapPage = gcom.GetChild ( "cha" + ( i + 1 ) );

            ChooseLevelPage page = new ChooseLevelPage ( );
            page.Init ( mapPage.asCom );

            ControlUITVG PageControl = page.transform.GetComponent<ControlUITVG> ( );
            PageControl.leftAction = new System.Action ( ToLeftArrow );
            PageControl.rightAction = new System.Action ( ToRightArrow );
            PageControl.backAction = new System.Action ( Close );

            mapPageList.Add ( page );

            // Down moves to the next selectable button, skipping locked ones. btnIndex is used as
            // a 1-based position, so buttons[btnIndex] is the entry after the current one, and
            // ChangeChooseBtn receives m+1. The "cant" sound plays at the end of the list or when
            // nothing after it is selectable.
            PageControl.downAction = ( ) => {
                if ( PageControl.nowBtn.btnIndex == PageControl.buttons.Count ) {
                    AudioManager.GetInstance ( ).PlaySound ( "ui/cant" );
                } else {
                    bool hasCanChoose = false;
                    // Scans to entry 8, the last of the nine level buttons.
                    for ( int m = PageControl.nowBtn.btnIndex ; m < 9 ; m++ ) {
                        if ( PageControl.buttons [ m ].canchoose ) {
                            hasCanChoose = true;
                            PageControl.ChangeChooseBtn ( m + 1 );
                            break;
                        }
                    }
                    if ( !hasCanChoose ) {
                        AudioManager.GetInstance ( ).PlaySound ( "ui/cant" );
                    }
                }
            };
            // Up is the mirror of down: it scans backwards from buttons[btnIndex-2], the entry
            // before the current one, down to 0.
            PageControl.upAction = ( ) => {
                if ( PageControl.nowBtn.btnIndex == 1 ) {
                    AudioManager.GetInstance ( ).PlaySound ( "ui/cant" );
                } else {
                    bool hasCanChoose = false;
                    for ( int m = PageControl.nowBtn.btnIndex - 2 ; m >= 0 ; m-- ) {
                        if ( PageControl.buttons [ m ].canchoose ) {
                            hasCanChoose = true;
                            PageControl.ChangeChooseBtn ( m + 1 );
                            break;
                        }
                    }
                    if ( !hasCanChoose ) {
                        AudioManager.GetInstance ( ).PlaySound ( "ui/cant" );
                    }
                }
            };
        }

        UpArrow = gcom.GetChild ( "UpArrow" );
        UpArrow.onClick.Add ( ToLeftArrow );

        DownArrow = gcom.GetChild ( "DownArrow" );
        DownArrow.onClick.Add ( ToRightArrow );

        // Box Index must be set before Init, because Init names the GameObject from it and Refresh
        // uses it as the needStar tier.
        RewadBoxs.Clear ( );
        for ( int i = 0 ; i < 3 ; i++ ) {
            GObject mapPage = gcom.GetChild ( "Box" + ( i + 1 ) );
            MapsceneRewadBox box = new MapsceneRewadBox ( );
            box.Index = ( i + 1 );
            box.Init ( mapPage.asCom );
            RewadBoxs.Add ( box );
        }
    }

    /// <summary>
    /// Turns to the previous chapter. It hides the current page's selection, shifts pagIndex and
    /// rotateIndex together, fades day/night if needed, and refills the pages. Key input stays off
    /// until the turn transition finishes and calls choosePage.
    /// </summary>
    private void ToLeftArrow () {

        // Chapter 1 is the first page; turning below it only plays the refusal sound.
        if ( pagIndex - 1 < 1 ) {
            AudioManager.GetInstance ( ).PlaySound ( "cant" );
            return;
        }

        // Must run before rotateIndex changes, while this index still points at the page being
        // left.
        mapPageList [ ( rotateIndex + 301 ) % 3 ].control.showChooseBtn ( false );

        pagIndex -= 1;
        rotateIndex -= 1;

        // GetMapSceneInfo is looked up by the new pagIndex; t10 plays when switching to night
        // (isNight 1), t11 otherwise.
        if ( GameManager.localdata.GetMapSceneInfo ( pagIndex ).isNight != isNight ) {
            isNight = GameManager.localdata.GetMapSceneInfo ( pagIndex ).isNight;
            if ( isNight == 1 ) {
                gcom.GetTransition ( "t10" ).Play ( );
            } else {
                gcom.GetTransition ( "t11" ).Play ( );
            }

        }

        RefreshMapUI ( );
        // The transition name suffix is chosen by the new rotateIndex, so the animation matches
        // the page that is now in the centre.
        gcom.GetTransition ( "turnright" + ( 300 - ( rotateIndex + 1 ) ) % 3 ).Play ( choosePage );
        UIControlG.CanResponseKeyControlUITV = false;
        AudioManager.GetInstance ( ).PlaySound ( "ui/intro_paper" );
    }

    /// <summary>
    /// Turns to the next chapter; it only goes as far as the newest unlocked chapter
    /// (NewMapSceneID).
    /// </summary>
    private void ToRightArrow () {

        if ( pagIndex >= GameManager.savedata.NewMapSceneID ) {
            AudioManager.GetInstance ( ).PlaySound ( "cant" );
            return;
        }

        mapPageList [ ( rotateIndex + 301 ) % 3 ].control.showChooseBtn ( false );

        pagIndex += 1;
        rotateIndex += 1;

        if ( GameManager.localdata.GetMapSceneInfo ( pagIndex ).isNight != isNight ) {
            isNight = GameManager.localdata.GetMapSceneInfo ( pagIndex ).isNight;
            if ( isNight == 1 ) {
                gcom.GetTransition ( "t10" ).Play ( );
            } else {
                gcom.GetTransition ( "t11" ).Play ( );
            }
        }

        RefreshMapUI ( );
        gcom.GetTransition ( "turnleft" + ( ( 300 + ( rotateIndex - 1 ) ) % 3 ) ).Play ( choosePage );
        UIControlG.CanResponseKeyControlUITV = false;
        AudioManager.GetInstance ( ).PlaySound ( "ui/intro_paper" );
    }

    /// <summary>
    /// Only hides arrows; choosePage makes both visible first, then calls this to hide the ones
    /// that cannot move.
    /// </summary>
    public void refreshArrowStat () {
        if ( pagIndex <= 1 ) {
            UpArrow.visible = false;
        }
        if ( pagIndex >= GameManager.savedata.NewMapSceneID ) {
            DownArrow.visible = false;
        }
    }

    /// <summary>
    /// Fills the three carousel pages: the previous chapter (only when pagIndex ≥ 2), the current
    /// one, and the next one (only when it is unlocked). It also sets the chapter label, the title
    /// and the red point for unclaimed earlier boxes.
    /// </summary>
    private void RefreshMapUI () {

        if ( pagIndex >= 2 ) {
            MapSceneInfo left_sceneinfo = GameManager.localdata.GetMapSceneInfo ( pagIndex - 1 );
            MapSceneSave left_scenesave = GameManager.savedata.GetMapSceneSave ( left_sceneinfo.id );

            mapPageList [ ( 300 + rotateIndex ) % 3 ].SetData ( left_sceneinfo , left_scenesave );
            mapPageList [ ( 300 + rotateIndex ) % 3 ].Refresh ( );

            // Picks the page's c1 state from the chapter id: (id-1)/2 when that is ≤ 4, minus 4
            // when it is 5 to 8, and 2 from 9 up. Example: id 3 gives 1, id 13 gives 6-4=2, id 20
            // gives 9, so 2.
            if ( ( left_sceneinfo.id - 1 ) / 2 > 4 ) {
                if ( ( left_sceneinfo.id - 1 ) / 2 < 9 ) {
                    mapPageList [ ( 300 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( left_sceneinfo.id - 1 ) / 2 - 4;
                } else {
                    mapPageList [ ( 300 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = 2;
                }
            } else {
                mapPageList [ ( 300 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( left_sceneinfo.id - 1 ) / 2;
            }
        }

        MapSceneInfo sceneinfo = GameManager.localdata.GetMapSceneInfo ( pagIndex );
        MapSceneSave scenesave = GameManager.savedata.GetMapSceneSave ( sceneinfo.id );

        if ( ( sceneinfo.id - 1 ) / 2 > 4 ) {
            if ( ( sceneinfo.id - 1 ) / 2 < 9 ) {
                mapPageList [ ( 301 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( sceneinfo.id - 1 ) / 2 - 4;
            } else {
                mapPageList [ ( 301 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = 2;
            }
        } else {
            mapPageList [ ( 301 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( sceneinfo.id - 1 ) / 2;
        }

        mapPageList [ ( 301 + rotateIndex ) % 3 ].SetData ( sceneinfo , scenesave );
        mapPageList [ ( 301 + rotateIndex ) % 3 ].Refresh ( );

        // Builds the chapter label from pagIndex: below 10 the number is used directly, 11 to 19
        // use the 十 prefix plus the units, and exactly 10 has its own text.
        if ( pagIndex < 10 ) {
            gcom.GetChild ( "zhangjie" ).text = "第" + pagIndex + "章";
        } else if ( pagIndex > 10 && pagIndex < 20 ) {
            gcom.GetChild ( "zhangjie" ).text = "第十" + ( pagIndex - 10 ) + "章";
        } else if ( pagIndex == 10 ) {
            gcom.GetChild ( "zhangjie" ).text = "第十章";
        } else {
            gcom.GetChild ( "zhangjie" ).text = "第2十章";
        }

        gcom.GetChild ( "title" ).text = sceneinfo.name;

        if ( pagIndex < GameManager.savedata.NewMapSceneID ) {
            MapSceneInfo right_sceneinfo = GameManager.localdata.GetMapSceneInfo ( pagIndex + 1 );
            MapSceneSave right_scenesave = GameManager.savedata.GetMapSceneSave ( right_sceneinfo.id );

            mapPageList [ ( 302 + rotateIndex ) % 3 ].SetData ( right_sceneinfo , right_scenesave );
            mapPageList [ ( 302 + rotateIndex ) % 3 ].Refresh ( );

            if ( ( right_sceneinfo.id - 1 ) / 2 > 4 ) {
                if ( ( right_sceneinfo.id - 1 ) / 2 < 9 ) {
                    mapPageList [ ( 302 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( right_sceneinfo.id - 1 ) / 2 - 4;
                } else {
                    mapPageList [ ( 302 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = 2;
                }
            } else {
                mapPageList [ ( 302 + rotateIndex ) % 3 ].gcom.GetController ( "c1" ).selectedIndex = ( right_sceneinfo.id - 1 ) / 2;
            }
        }

        // Red point checks only chapters before this one.
        RefreshRedPoint ( sceneinfo.id );
    }

    /// <summary>
    /// Runs as the completion callback of every page turn and directly from RefreshWithLevelID. It
    /// re-enables key input, refills the pages, frees the hero skeletons on the two off-screen
    /// pages, resets the arrows, gives focus to the centre page and refreshes its boxes.
    /// </summary>
    public void choosePage () {

        // A pagIndex below 1 would make GetMapSceneInfo look up a non-existent chapter.
        if ( pagIndex < 1 ) {
            Debug.LogError ( "pagIndex < 1" );
            return;
        }
        UIControlG.CanResponseKeyControlUITV = true;

        RefreshMapUI ( );

        // Only the centre page keeps its Spine heroes; the side pages recreate theirs when they
        // next become the centre and are refreshed.
        mapPageList [ ( 300 + rotateIndex ) % 3 ].ClearHeroSKeleton ( );
        mapPageList [ ( 302 + rotateIndex ) % 3 ].ClearHeroSKeleton ( );
        UpArrow.visible = true;
        DownArrow.visible = true;
        refreshArrowStat ( );

        UIControlG.GetInstance ( ).changeTopUI ( mapPageList [ ( rotateIndex + 301 ) % 3 ].transform.gameObject );

        mapPageList [ ( rotateIndex + 301 ) % 3 ].ChooseFirstBigLevel ( );

        // Also sets mapscenesave, which CheckBox needs.
        RefreshBoxHave ( mapPageList [ ( 301 + rotateIndex ) % 3 ].mapscenesave );

        // Box claim prompts are only offered when CloudPanel has no live transform.
        if ( CloudPanel.GetInstance ( ).transform == null ) {
            CheckBox ( );
        }

    }

    /// <summary>
    /// Lights the up arrow's red point if any earlier chapter (ids 1 to mapID-1) has a box tier
    /// that is not yet claimed but is already reached by its big-level stars. Example:
    /// BoxRewardStat 1 and 7 stars means tier 2 (needs 6) is claimable, so the point turns on.
    /// </summary>
    private void RefreshRedPoint ( int mapID ) {

        UpArrow.asCom.GetController ( "redPoint" ).selectedIndex = 0;

        for ( int i = 1 ; i < mapID ; i++ ) {
            // Once the point is lit, the remaining chapters are skipped; the break below only
            // leaves the tier loop.
            if ( UpArrow.asCom.GetController ( "redPoint" ).selectedIndex == 1 ) {
                return;
            }
            MapSceneSave mapSave = GameManager.savedata.GetMapSceneSave ( i );

            for ( int j = 1 ; j <= 3 ; j++ ) {

                // BoxRewardStat counts claimed tiers, so tier j is open only while it is below j.
                if ( mapSave.crewardstat.BoxRewardStat < j ) {
                    int hasStar = 0;
                    for ( int k = 0 ; k < mapSave.levelsavelist.Count ; k++ ) {
                        if ( mapSave.levelsavelist [ k ].GetInfo ( ).isBig ) {
                            hasStar += mapSave.levelsavelist [ k ].star;
                        }
                    }

                    if ( hasStar >= needStar [ j - 1 ] ) {
                        UpArrow.asCom.GetController ( "redPoint" ).selectedIndex = 1;
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Opens the claim dialog for the first visible box that can be claimed. Its callback marks the
    /// box, refreshes, and calls CheckBox again, so several ready boxes are offered one after
    /// another.
    /// </summary>
    public void CheckBox () {
        for ( int i = 0 ; i < RewadBoxs.Count ; i++ ) {
            if ( RewadBoxs [ i ].gcom.visible && RewadBoxs [ i ].needGet ) {
                BoxPanel.GetInstance ( ).RefreshLevelBox ( i + 1 , mapscenesave , ( ) => {
                    RewadBoxs [ i ].hasGet = true;
                    RefreshBoxHave ( );
                    CheckBox ( );
                } );
                break;
            }
        }
    }

    /// <summary>
    /// Releases unused assets on close; a forced GC runs only when skiploading is off.
    /// </summary>
    public override void Close () {
        Resources.UnloadUnusedAssets ( );
        if ( !GameManager.GetInstance ( ).skiploading ) {
            System.GC.Collect ( );
        }
        base.Close ( );
    }

    /// <summary>
    /// Opens the screen on the chapter that contains levelid and selects that stage; with no match
    /// it opens chapter 1 with no stage forced.
    /// </summary>
    public void RefreshWithLevelID ( int levelid) {
        Show(true);
        // Defaults to the first chapter's day/night flag when the level is not found.
        isNight = GameManager.localdata.mapscenes [ 0 ].isNight;
        int realMapID = 0;
        for ( int i = 0 ; i < GameManager.localdata.mapscenes.Count ; i++ ) {
            for ( int j = 0 ; j < GameManager.localdata.mapscenes [ i ].LevelList.Count ; j++ ) {
                // The break only leaves the inner loop, so if an id occurs in several chapters the
                // last one wins.
                if ( GameManager.localdata.mapscenes [ i ].LevelList [ j ].id == levelid ) {
                    isNight = GameManager.localdata.mapscenes [ i ].isNight;
                    realMapID = GameManager.localdata.mapscenes [ i ].id;
                    break;
                }
            }
        }
        Debug.Log("RefreshWithLevelID ~~"+realMapID+" "+levelid);
        if ( realMapID > 0 ) {
            pagIndex = realMapID;
            choosePage ( );
            // Show(true) reset rotateIndex to 0, so (0+301)%3 = 1 makes index 1 the centre page
            // here.
            mapPageList [ 1 ].chooseLevelID ( levelid );
        } else {
            pagIndex = 1;
            choosePage ( );
        }
        SetControllerState ( "c1" , isNight );

        // c2 is switched on once a second chapter is unlocked.
        if ( GameManager.savedata.NewMapSceneID >= 2 ) {
            SetControllerState ( "c2" , 1 );
        } 
    }

    /// <summary>
    /// Shows a box only when its rewardlist tier has entries and refreshes it with the first
    /// reward. It then totals stars from big levels only for the counter and progress bar.
    /// </summary>
    private void RefreshBoxHave () {
        MapSceneInfo sceneinfo = mapscenesave.GetInfo ( );

        for ( int i = 0 ; i < RewadBoxs.Count ; i++ ) {
            if ( sceneinfo.rewardlist [ i ].Count > 0 ) {
                RewadBoxs [ i ].gcom.visible = true;
                RewadBoxs [ i ].Refresh ( sceneinfo.rewardlist [ i ] [ 0 ] , mapscenesave );
            } else {
                RewadBoxs [ i ].gcom.visible = false;
            }
        }

        int hasStar = 0;
        for ( int i = 0 ; i < mapscenesave.levelsavelist.Count ; i++ ) {
            if ( mapscenesave.levelsavelist [ i ].GetInfo ( ).isBig ) {
                hasStar += mapscenesave.levelsavelist [ i ].star;
            }
        }

        gcom.GetChild ( "hasStar" ).text = "" + hasStar;

        // Chapters with nine level ids count out of 9 stars, all others out of 6. Example: 4 stars
        // of 6 gives 4*100/6 ≈ 66.7 on the slider.
        if ( sceneinfo.LevelIds.Count == 9 ) {
            gcom.GetChild ( "allStar" ).text = "9";
            gcom.GetChild ( "starSlider" ).asProgress.value = hasStar * 100f / 9f;
            SetControllerState ( "c3" , 1 );
        } else {
            gcom.GetChild ( "allStar" ).text = "6";
            gcom.GetChild ( "starSlider" ).asProgress.value = hasStar * 100f / 6f;
            SetControllerState ( "c3" , 0 );
        }
    }

    public void RefreshBoxHave ( MapSceneSave save ) {
        mapscenesave = save;
        RefreshBoxHave ( );
    }

    /// <summary>
    /// Creates the package and component lazily whenever they were disposed, so the panel survives
    /// repeated open/close cycles.
    /// </summary>
    public override void Show ( bool b ) {

        if ( gcom == null || transform == null ) {
            UIPackage.AddPackage ( "ui/chooselevel" );
            GComponent window = UIPackage.CreateObject ( "chooselevel" , "ChooseLevelPanel" ).asCom;
            GRoot.inst.AddChild ( window );
            Init ( window );
            gcom.fairyBatching = true;
            gcom.MakeFullScreen ( );
        }
        if ( b ) {
            // Each opening starts the carousel at offset 0, which code such as RefreshWithLevelID
            // relies on.
            rotateIndex = 0;
            GameManager.GetInstance ( ).backtype = BackMainType.LEVELWIN;
            base.Show ( b );
            MainMenu.GetInstance ( ).gcom.visible = false;
            UIControlG.GetInstance ( ).addUI ( this );
            AudioManager.GetInstance ( ).ChangeBGM ( "pve" );
        } else {
            // Hiding is deferred by one frame through the coroutine; CloseImmediately performs the
            // same teardown at once.
            mono.StartCoroutine ( WaitClose ( ) );
        }

    }

    public void CloseImmediately(){
        DisposeAct();
    }

    private IEnumerator WaitClose(){
        yield return null;
        DisposeAct();
    }

    /// <summary>
    /// Focus is released from the centre page before the package is removed and the component
    /// disposed; the next Show rebuilds everything.
    /// </summary>
    private void DisposeAct(){
        base.Show(false);
        AudioManager.GetInstance().ChangeBGM("main");
        UIControlG.GetInstance().closeUI(mapPageList[(rotateIndex + 301) % 3].transform.gameObject);
        UIPackage.RemovePackage("ui/chooselevel");
        Dispose();
    }

}

/// <summary>
/// One chapter page of the carousel: nine level items, with a ControlUITVG for remote navigation
/// over them.
/// </summary>
public class ChooseLevelPage : GPanelBase {

    public MapSceneInfo mapsceneinfo;
    public MapSceneSave mapscenesave;

    public ControlUITVG control;

    public List<LevelItem> levelitemlist = new List<LevelItem> ( );

    /// <summary>
    /// Only big levels own a hero skeleton.
    /// </summary>
    public void ClearHeroSKeleton () {
        for ( int i = 0 ; i < levelitemlist.Count ; i++ ) {
            if ( levelitemlist [ i ].levelinfo != null && levelitemlist [ i ].levelinfo.isBig ) {
                levelitemlist [ i ].ClearHeroSKeleton ( );
            }
        }
    }

    public override void Init ( GComponent c ) {
        base.Init ( c );
        control = c.displayObject.gameObject.AddComponent<ControlUITVG> ( );

        List<TVBtnG> buttons = new List<TVBtnG> ( );

        levelitemlist.Clear ( );

        for ( int i = 0 ; i < 9 ; i++ ) {
            LevelItem item = new LevelItem ( );
            item.Init ( gcom.GetChild ( "level" + ( i + 1 ) ).asCom );
            levelitemlist.Add ( item );
        }

        // Buttons are added in reverse, so buttons[0] is level9 and buttons[8] is level1. Outside
        // Normal game type every button is made unselectable.
        for ( int i = levelitemlist.Count - 1 ; i >= 0 ; i-- ) {
            if ( GameManager.GetInstance ( ).gameType != BaseLevel.GameType.Normal ) {
                levelitemlist [ i ].tvbtnG.canchoose = false;
            }
            buttons.Add ( levelitemlist [ i ].tvbtnG );
        }

        control.refreshButtonsTable ( buttons , buttons.Count , 1 , 0 , 0 , 8 );
    }

    /// <summary>
    /// Focuses the first selectable button in list order, i.e. the highest-numbered open level
    /// item. Chapters 1 and 2 start the search at buttons[3] (level6), so level7 to level9 are
    /// never picked there.
    /// </summary>
    public void ChooseFirstBigLevel () {

        if ( mapsceneinfo.id <= 2 ) {
            for ( int i = 3 ; i < 9 ; i++ ) {
                if ( control.buttons [ i ].canchoose ) {
                    control.ChangeChooseBtn ( control.buttons [ i ] );
                    break;
                }
            }
        } else {

            for ( int i = 0 ; i < 9 ; i++ ) {
                if ( control.buttons [ i ].canchoose ) {
                    control.ChangeChooseBtn ( control.buttons [ i ] );
                    break;
                }
            }
        }
    }

    public void chooseLevelID ( int levelid ) {
        for ( int i = 0 ; i < levelitemlist.Count ; i++ ) {
            if ( levelitemlist [ i ].levelinfo != null && levelitemlist [ i ].levelinfo.id == levelid ) {
                control.ChangeChooseBtn ( levelitemlist [ i ].tvbtnG );
                break;
            }
        }
    }
    /// <summary>
    /// Same lookup as chooseLevelID, but it also opens the stage's detail as if clicked.
    /// </summary>
    public void openLevelID ( int levelid ) {
        for ( int i = 0 ; i < levelitemlist.Count ; i++ ) {
            if ( levelitemlist [ i ].levelinfo != null && levelitemlist [ i ].levelinfo.id == levelid ) {
                control.ChangeChooseBtn ( levelitemlist [ i ].tvbtnG );
                levelitemlist [ i ].OnClick();
                break;
            }
        }
    }

    /// <summary>
    /// Only stores the data; Refresh must be called to update the widgets.
    /// </summary>
    public void SetData ( MapSceneInfo _mapsceneinfo , MapSceneSave _mapscenesave ) {
        mapsceneinfo = _mapsceneinfo;
        mapscenesave = _mapscenesave;
    }

    public void Refresh ( MapSceneInfo _mapsceneinfo , MapSceneSave _mapscenesave ) {
        mapsceneinfo = _mapsceneinfo;
        mapscenesave = _mapscenesave;
        Refresh ( );
    }

    /// <summary>
    /// Fills items in order with LevelList and the save at the same index; items beyond
    /// LevelList.Count are left as they were. levelsavelist must be at least as long as LevelList.
    /// </summary>
    public void Refresh () {
        if ( mapsceneinfo == null || mapscenesave == null ) {
            return;
        }
        gcom.text = mapsceneinfo.name;
        int index = 0;
        for ( int i = 0 ; i < levelitemlist.Count ; i++ ) {
            if ( mapsceneinfo.LevelList.Count > index ) {
                levelitemlist [ i ].Show ( true );
                LevelSave levelsave = mapscenesave.levelsavelist [ index ];
                levelitemlist [ i ].Refresh ( mapsceneinfo.LevelList [ index ] , levelsave );
                index += 1;
            }
        }

    }

}

/// <summary>
/// One stage button: it shows stars, or a lock for small stages, a Spine hero for big stages, and
/// decides whether the remote can select it.
/// </summary>
public class LevelItem : GPanelBase {

    public int Index;

    public HeroIDLV BestHeroIdLv;

    private GGraph hero;

    public LevelInfo levelinfo;

    public LevelSave levelsave;

    public TVBtnG tvbtnG;

    public int monsterId;

    private MonoComponent mono;

    /// <summary>
    /// Disposes the current hero display object held by the graph.
    /// </summary>
    public void ClearHeroSKeleton(){
        if(hero.displayObject != null){
            hero.displayObject.Dispose();
        }
    }

    public override void Init ( GComponent c ) {
        base.Init ( c );
        tvbtnG = UIManager.GetInstance ( ).AddTvBtnG ( gcom );
        gcom.onClick.Add ( OnClick );

        hero = c.GetChild ( "graph" ).asGraph;
        mono = transform.gameObject.AddComponent<MonoComponent> ( );
    }

    public void Refresh ( LevelInfo _levelinfo , LevelSave _levelsave ) {
        levelinfo = _levelinfo;
        levelsave = _levelsave;
        Refresh ( );
    }

    /// <summary>
    /// Plays the star1…starN transitions one after another, each starting when the previous one
    /// completes; it stops once start passes end.
    /// </summary>
    private void StarAni(int start,int end){
        if(start <= end){
            gcom.GetTransition("star"+start).Play(()=>{
                StarAni(start+1,end);
            });
        }
    }

    /// <summary>
    /// Plays t4, then waits 8 frames before the star sequence starts.
    /// </summary>
    private IEnumerator WaitToStarAni(int hasstar){
        gcom.GetTransition("t4").Play();
        for (int i = 0; i < 8; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        StarAni(1,hasstar);
    }

    public void Refresh () {
        if ( levelinfo == null || levelsave == null ) {
            return;
        }
        // Big stages show their star count and a hero skeleton; small stages only show a lock
        // state from whether they have any star.
        if ( levelinfo.isBig ) {
            int hasstar = levelsave.star;
            // The star animation plays only for the stage recorded in starLevelID that lies in the
            // newest chapter. starLevelID is then reset to -1, so later refreshes do not replay
            // it.
            if(hasstar > 0 && levelinfo.id == BattleManager.GetInstance().starLevelID && levelinfo.mapID == GameManager.savedata.NewMapSceneID){
                mono.StartCoroutine(WaitToStarAni(hasstar));
                BattleManager.GetInstance().starLevelID = -1;
            }
            SetControllerState ( "star" , hasstar );
            if(GameManager.localdata.GetHeroInfo(levelinfo.GetShowHero().id) == null){
                Debug.Log(levelinfo.id);
            }
            HeroInfo heroinfo = GameManager.localdata.GetHeroInfo ( levelinfo.GetShowHero ( ).id );
            // The hero prefab is loaded by hero id, and its skeleton is mirrored at scale 65 when
            // lookLeft is set.
            GameObject go = (GameObject)Object.Instantiate (Resources.Load<GameObject> ("sgry/hero0" + heroinfo.id));
            SkeletonAnimation heroskeleton = go.GetComponentInChildren<SkeletonAnimation> ( );
            if ( levelinfo.lookLeft ) {
                heroskeleton.transform.localScale = new Vector3 ( -65f , 65f , 65f );
            } else {
                heroskeleton.transform.localScale = new Vector3 ( 65f , 65f , 65f );
            }
            if ( heroskeleton.skeleton.data.FindSkin ( "1" ) != null ) {
                heroskeleton.initialSkinName = "2";
                heroskeleton.Reset ( );
            }

            // The skeleton is wrapped for the FairyGUI graph, replacing the previous hero, and the
            // instantiated root is then destroyed.
            GoWrapper wrapper = new GoWrapper ( heroskeleton.gameObject );
            ClearHeroSKeleton();
            hero.SetNativeObject ( wrapper );
            Object.Destroy((Object)go);
        } else {
            if ( levelsave.star > 0 ) {
                SetControllerState ( "lock" , 1 );
            } else {
                SetControllerState ( "lock" , 0 );
            }
        }

        // Stages up to NewLevelID are ungreyed, but only the newest stage and big stages can be
        // selected. Example: with NewLevelID 12, stage 12 is selectable and small stage 11 is not.
        // The "new" tag shows only on the newest stage while it has no stars.
        if ( levelinfo.id < GameManager.savedata.NewLevelID + 1 ) {
            gcom.grayed = false;
            if ( levelinfo.id == GameManager.savedata.NewLevelID || levelinfo.isBig ) {
                tvbtnG.canchoose = true;
            } else {
                tvbtnG.canchoose = false;
            }
            if ( levelinfo.id == GameManager.savedata.NewLevelID && levelsave.star == 0 ) {
                gcom.GetChild ( "new" ).visible = true;
            } else {
                gcom.GetChild ( "new" ).visible = false;
            }
        } else {
            // Locked stages are greyed, cannot be selected, and have their star controller set to
            // 3.
            SetControllerState ( "star" , 3 );
            gcom.grayed = true;
            tvbtnG.canchoose = false;
        }
    }

    /// <summary>
    /// Stages after NewLevelID only show a "not unlocked" notice; others open LevelDetailPanel with
    /// the ChooseLevel origin.
    /// </summary>
    public void OnClick () {

        if(levelinfo.id > GameManager.savedata.NewLevelID){
            NoticePanel.GetInstance().Refresh(levelinfo.name+"未解锁", false);
            return;
        }

        Debug.Log("OnClick ~"+gcom.text);

        LevelDetailPanel.GetInstance().Refresh(levelinfo, levelsave, OpenType.ChooseLevel);
    }

}

/// <summary>
/// One chapter star-reward chest.
/// </summary>
public class MapsceneRewadBox : GPanelBase {
    public int Index;
    public Reward reward;
    public MapSceneSave mapscenesave;
    /// <summary>
    /// True when the tier is unclaimed and its star threshold is reached; CheckBox only prompts for
    /// boxes with this set.
    /// </summary>
    public bool needGet;
    public bool hasGet;

    public override void Init ( GComponent c ) {
        base.Init ( c );
        transform.gameObject.name = "Box" + Index;
    }

    public void Refresh ( Reward _reward , MapSceneSave _mapscenesave ) {
        reward = _reward;
        mapscenesave = _mapscenesave;
        MapSceneInfo sceneinfo = mapscenesave.GetInfo ( );

        int hasStar = 0;
        for ( int i = 0 ; i < mapscenesave.levelsavelist.Count ; i++ ) {
            if ( mapscenesave.levelsavelist [ i ].GetInfo ( ).isBig ) {
                hasStar += mapscenesave.levelsavelist [ i ].star;
            }
        }

        needGet = false;

        // A box counts as claimed when BoxRewardStat is at least its Index. Otherwise it is
        // claimable when big-level stars reach needStar[Index-1]. Example: Index 2, stat 1, 7
        // stars gives 7 ≥ 6, so needGet is true.
        if ( mapscenesave.crewardstat.BoxRewardStat >= Index ) {
            SetControllerState ( "c1" , 1 );
            hasGet = true;
        } else {
            if ( hasStar >= ChooseLevelPanel.GetInstance ( ).needStar [ Index - 1 ] ) {
                needGet = true;
            }
            SetControllerState ( "c1" , 0 );
        }
    }

}
