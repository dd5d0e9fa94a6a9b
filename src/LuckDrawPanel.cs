/*
 * Runs a six-card luck draw whose progress is stored in a LuckDrawSave. The save's stat list holds
 * one value per card: -1 unopened, 0 a losing card, and 1..3 a prize taken from the reward list.
 * Card swaps two faces of a FairyGUI component with a DOTween Y-rotation, and LuckDrawPanel drives
 * LuckBox cards built in Init. Opening a card rolls a prize or a loss with odds that fall as more
 * cards are opened, saves the result through savedata, flips the box and shows the rewards.
 * getnowstat derives the stage (0 ready, 1 drawing, 2 finished) from the stat list, and
 * RefreshStat applies it to controller c1 and moves remote focus between the card grid and the
 * button row.
 */
using DG.Tweening;
using DG.Tweening.Core;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

public class Card
{
    /// <summary>
    /// Child "face"; SetOpen shows it when isopen is true, while "pai" is shown when isopen is
    /// false.
    /// </summary>
    private GObject _back;
    private GObject _front;

    public bool isopen = false;
    private System.Action<bool> OverAct;
    public bool isOnTurn=false;
    public void Init(GComponent c)
    {
        _back = c.GetChild("face");
        _front = c.GetChild("pai");
        _front.visible = true;
        _back.visible = false;
        isopen = false;
        isOnTurn = false;
    }

    /// <summary>
    /// Reports whether _front is visible. Setting it kills this card's tween and swaps visibility
    /// instantly, without changing isopen, isOnTurn or rotations.
    /// </summary>
    public bool opened
    {
        get { return _front.visible; }
        set
        {
            if (DOTween.IsTweening(this))
                DOTween.Kill(this);
            _front.visible = value;
            _back.visible = !value;

        }
    }
    public void SetPerspective()
    {
        _front.displayObject.perspective = true;
        _back.displayObject.perspective = true;
    }


    /// <summary>
    /// Instant version of DoOpen: ignored when already in that state or mid-turn. It shows _back
    /// when open and _front when closed, and clears both rotations.
    /// </summary>
    public void SetOpen(bool _open)
    {
        if (isopen == _open || isOnTurn)
        {
            return;
        }
        isopen = _open;
        _front.visible = !isopen;
        _back.visible = isopen;
        _back.rotationY = 0;
        _front.rotationY = 0;
    }
    /// <summary>
    /// Blocks key control until the tween's OnComplete restores it. The callback is stored and
    /// later called once with the new isopen.
    /// </summary>
    public void DoOpen(bool _open, System.Action<bool> _act = null)
    {
        if (isopen == _open || isOnTurn)
        {
            return;
        }
        if (DOTween.IsTweening(this))
        {
            return;
        }
        UIControlG.CanResponseKeyControlUITV = false;
        isopen = _open;
        this.OverAct = _act;
        Turn();
    }

    /// <summary>
    /// Tweens x from 0 to 180 over 0.8s with OutQuad and reveals whichever face is hidden when it
    /// starts. Example, revealing _front: at x = 45, _back is at 45 and _front at -135. Once x
    /// passes 90, visibility swaps so the face now turned toward the viewer is shown.
    /// </summary>
    public void Turn()
    {
        if (DOTween.IsTweening(this))
        {
            return;
        }
        isOnTurn = true;
        bool toOpen = !_front.visible;
        // SetTarget(this) below is what lets IsTweening(this) and Kill(this) find this tween.
        DOTween.To(() => 0, x =>
        {
            if (toOpen)
            {
                _back.rotationY = x;
                _front.rotationY = -180 + x;
                if (x > 90)
                {
                    _front.visible = true;
                    _back.visible = false;
                }
            }
            else
            {
                _back.rotationY = -180 + x;
                _front.rotationY = x;
                if (x > 90)
                {
                    _front.visible = false;
                    _back.visible = true;
                }
            }
        }, 180, 0.8f).SetTarget(this).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            isOnTurn = false;
            UIControlG.CanResponseKeyControlUITV = true;
            if (OverAct != null)
            {
                OverAct(isopen);
                OverAct = null;
            }
        });
    }
}
public class LuckDrawPanel : GPanelBase
{



    /// <summary>
    /// Box id passed to Open; DrawOver maps ids 1 to 3 to daily-task fields.
    /// </summary>
    private int LuckDrawId;
    private LuckDrawSave thisluckdrawsave;
    /// <summary>
    /// Starts at -1 so that the first RefreshStat call always applies a page.
    /// </summary>
    private int DrawStat = -1;
    private List<LuckBox> boxlist = new List<LuckBox>();



    public GObject RuleBtn;
    public GObject BeginBtn;
    public GObject SureBtn;
    public GObject TipsText;
    public GObject btnui;
    public GObject bg;

    /// <summary>
    /// Unopened card count, recalculated by getnowstat; onClickBox uses a local of the same name
    /// and leaves this field alone.
    /// </summary>
    private int nogetcount = 0;

    public ControlUITVG control;
    public ControlUITVG btncontrol;
    private static LuckDrawPanel _instance;

    public LuckDrawPanel()
    {

    }
    public static LuckDrawPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new LuckDrawPanel();
        }

        return _instance;
    }
    /// <summary>
    /// Builds six LuckBox items from children box1..box6. tvIndex is 1-based, so box k matches
    /// stat[k-1]. Each click closure captures its own item because item is declared inside the
    /// loop.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        btnui = c.GetChild("btnui");
        control= c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var backBtn = c.GetChild("CloseBtn");
        backBtn.onClick.Add(onback);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backBtn);


        DrawStat = -1;

      



        RuleBtn = c.GetChild("RuleBtn");
        RuleBtn.onClick.Add(onRuleBtn);

        BeginBtn = c.GetChild("BeginBtn");
        BeginBtn.onClick.Add(onBeginBtn);

        SureBtn = c.GetChild("SureBtn");
        SureBtn.onClick.Add(onback);
        TipsText = c.GetChild("TipsText");
        bg = c.GetChild("bg");

        btncontrol = btnui.displayObject.gameObject.AddComponent<ControlUITVG>();
        btncontrol.backAction = Close;

        List<TVBtnG> t_btnList = new List<TVBtnG>();
        boxlist.Clear();
        for (int i = 0; i < 6; i++)
        {
            LuckBox item = new LuckBox();
            item.tvIndex = i + 1;
            item.Init(c.GetChild("box" + (i + 1)).asCom);
            t_btnList.Add(item.tvbtn);
            item.onclick = () =>
            {
                onClickBox(item);
            };
            boxlist.Add(item);
        }
        control.refreshButtonsTable(t_btnList,t_btnList.Count,3,0,0,0);
    }

    private void onRuleBtn()
    {
        LuckNotePanel.GetInstance().Show(true);
    }
    /// <summary>
    /// Begin only acts on the ready page; it moves to the drawing page with animation.
    /// </summary>
    private void onBeginBtn()
    {
        if (DrawStat == 0)
        {
            RefreshStat(1, true);
        }
    }
    /// <summary>
    /// Closes without asking when any card is a loss (0) or when three prizes have been taken.
    /// Otherwise it asks for confirmation. Example: stat {2,-1,-1,1,-1,-1} has no 0 and only two
    /// prizes, so the dialog appears.
    /// </summary>
    private void onback()
    {
        bool isend = false;
        int getcount = 0;
        for (int i = 0; i < thisluckdrawsave.stat.Count; i++)
        {
            if (thisluckdrawsave.stat[i] == 0)
            {
                isend = true;
                break;
            }
            if (thisluckdrawsave.stat[i] > 0)
            {
                getcount++;
            }
        }
        if (getcount >= 3)
        {
            isend = true;
        }
        if (isend)
        {
            Close();
        }
        else
        {
            NoticePanel.GetInstance().Refresh("正在游戏中，是否退出？", true, () =>
            {
                Close();
            });
        }
    }


    /// <summary>
    /// Loads or creates the save, rebuilds it when infoid is 0, and redraws the cards without
    /// animation before setting the stage. For box 1 with all six cards unopened, it also opens the
    /// rule panel.
    /// </summary>
    public void Open(int boxid = 0)
    {
        initData(boxid);
        Show(true);
        if (thisluckdrawsave.infoid == 0)
        {
            ResetSave();
        }
        RefreshUi(thisluckdrawsave, true, false);
        RefreshStat(getnowstat(),false);
        if (boxid == 1 && nogetcount == 6)
        {
            LuckNotePanel.GetInstance().Show(true);
        }
    }
    /// <summary>
    /// Clears every luck-draw save and closes the panel only if it is currently built.
    /// </summary>
    public void onNextDay()
    {
        GameManager.savedata.ClearAllLuckDrawSave();
        if (transform != null)
        {
            Close();
        }
    }

    /// <summary>
    /// Creates, and saves at once, a new save with a random info entry and six unopened cards when
    /// none exists for this id.
    /// </summary>
    private void initData(int boxid)
    {
        LuckDrawId = boxid;
        thisluckdrawsave = GameManager.savedata.GetLuckDrawSave(LuckDrawId);
        if (thisluckdrawsave == null)
        {
            thisluckdrawsave = new LuckDrawSave();
            thisluckdrawsave.id = LuckDrawId;
            LuckDrawInfo info = ranmodLuckDrawInfo(LuckDrawId);
            thisluckdrawsave.infoid = info.id;
            thisluckdrawsave.stat = new List<int> { -1,-1,-1,-1,-1,-1};
            GameManager.savedata.SaveLuckDraw(thisluckdrawsave);
        }
    }
    /// <summary>
    /// Candidates are the luckdrawlist entries whose lv equals level and whose id no existing save
    /// uses. Example: three level-2 entries with one already saved leaves two to choose from. With
    /// no candidate, it logs a warning and picks any entry of any level.
    /// </summary>
    private LuckDrawInfo ranmodLuckDrawInfo(int level)
    {
        LuckDrawInfo t_info = null;
        List<LuckDrawInfo> infolist = new List<LuckDrawInfo>();
        for (int j = 0; j < GameManager.localdata.luckdrawlist.Count; j++)
        {
            bool hassava = false;
            for (int i = 0; i < GameManager.savedata.luckdrawsaves.Count; i++)
            {
                if (GameManager.savedata.luckdrawsaves[i].infoid == GameManager.localdata.luckdrawlist[j].id)
                {
                    hassava = true;
                    break;
                }
            }
            if (!hassava)
            {
                if (GameManager.localdata.luckdrawlist[j].lv == level)
                {
                    infolist.Add(GameManager.localdata.luckdrawlist[j]);
                }
            }
        }
        if (infolist.Count > 0)
        {
            int ranmodindex = UnityEngine.Random.Range(0, infolist.Count);
            t_info = infolist[ranmodindex];
        }
        else
        {
            Debug.LogWarning("没有空的抽奖信息了");
            int ranmodindex = UnityEngine.Random.Range(0, GameManager.localdata.luckdrawlist.Count);
            t_info = GameManager.localdata.luckdrawlist[ranmodindex];
        }
        return t_info;
    }
    private void ResetSave()
    {
        LuckDrawInfo info = ranmodLuckDrawInfo(LuckDrawId);
        thisluckdrawsave.infoid = info.id;
        thisluckdrawsave.stat = new List<int> { -1, -1, -1, -1, -1, -1 };
        GameManager.savedata.SaveLuckDraw(thisluckdrawsave);
    }

    /// <summary>
    /// A card whose stat is above 0 gets rewardlist[stat-1], so stat 3 shows the third reward; 0
    /// and -1 get null. get and ani are passed on to each box's SetTurn.
    /// </summary>
    private void RefreshUi(LuckDrawSave drawsave,bool get,bool ani)
    {
        var info = drawsave.GetInfo();
        for (int i=0;i<boxlist.Count;i++)
        {
            Reward t_reward = null;
            if (drawsave.stat[i] > 0)
            {
                t_reward = info.rewardlist[drawsave.stat[i] - 1];
            }
            boxlist[i].Refresh(drawsave.stat[i], t_reward);
            boxlist[i].SetTurn(drawsave.stat[i],null, get, ani);
        }

    }
    /// <summary>
    /// Does nothing when the stage is unchanged. Page 0 puts focus on the Rule/Begin row and hides
    /// bg. Page 1 moves focus back to the card grid if the button row held it. Page 2 offers only
    /// the Sure button. When ani is false, the current button is selected immediately.
    /// </summary>
    private void RefreshStat(int drawstat,bool ani)
    {
        if (DrawStat != drawstat)
        {
            DrawStat = drawstat;
            SetControllerState("c1", DrawStat);
            if (DrawStat == 0)
            {
                List<TVBtnG> list = new List<TVBtnG>();
                list.Add(UIManager.GetInstance().AddTvBtnG(RuleBtn));
                list.Add(UIManager.GetInstance().AddTvBtnG(BeginBtn));

                btncontrol.refreshButtonsTable(list, list.Count, list.Count, 0, 1, 0);
                btncontrol.fromUI = control;
                UIControlG.GetInstance().changeUIInPanel(btncontrol.gameObject);
                if (!ani)
                {
                    btncontrol.nowBtn.ChooseNow();
                }
                bg.visible = false;
            }
            else if (DrawStat == 1)
            {
                if (UIControlG.NowShowControlUITV == btncontrol)
                {
                    UIControlG.GetInstance().changeUIInPanel(control.gameObject);
                    control.ChangeChooseBtn(5);
                }
                bg.visible = true;
                // Uses the count from the last getnowstat: 6 means no card opened yet, so the
                // prompt asks for a first card instead of another one.
                if (nogetcount == 6)
                {
                    TipsText.text = "请选择一张卡片";
                }
                else
                {
                    TipsText.text = "请继续选择卡片";
                }

            }
            else if (DrawStat == 2)
            {
                List<TVBtnG> list = new List<TVBtnG>();
                list.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
                btncontrol.refreshButtonsTable(list, list.Count, list.Count, 0, 0, 0);
                btncontrol.fromUI = control;
                UIControlG.GetInstance().changeUIInPanel(btncontrol.gameObject);
                if (!ani)
                {
                    btncontrol.nowBtn.ChooseNow();
                }
            }
        }
    }
    /// <summary>
    /// Any losing card gives stage 2, even if cards remain unopened. All unopened gives 0, and
    /// anything else gives 1. Example: {1,-1,-1,-1,-1,-1} gives nogetcount 5, no 0, so stage 1.
    /// </summary>
    private int getnowstat()
    {
        nogetcount = 0;
        int canget = 0;
        for (int i = 0; i < thisluckdrawsave.stat.Count; i++)
        {
            if (thisluckdrawsave.stat[i] == -1)
            {
                nogetcount++;
            }
            else if(thisluckdrawsave.stat[i] == 0)
            {
                canget++;
            }
        }
        if (nogetcount == 6)
        {
            return 0;
        }
        else if (canget > 0)
        {
            return 2;
        }
        else
        {
            return 1;
        }

    }

    /// <summary>
    /// Rejects clicks once all six cards are opened and ignores cards already opened. nogetindex
    /// starts as {1,2,3} minus the prizes already drawn, so each prize can be drawn only once.
    /// </summary>
    private void onClickBox(LuckBox box)
    {
        int opencount = 0;
        for (int i=0;i< thisluckdrawsave.stat.Count;i++)
        {
            if (thisluckdrawsave.stat[i] != -1)
            {
                opencount++;
            }
        }
        if (opencount == thisluckdrawsave.stat.Count)
        {
            NoticePanel.GetInstance().Refresh("本次抽奖已完成，请刷新抽奖");
            return;
        }
        int diceid = thisluckdrawsave.stat[box.tvIndex - 1];

        if (diceid == -1)
        {
            int nogetcount = 0;
            int canget = 0;
            List<int> getindex = new List<int>(0);
            List<int> nogetindex = new List<int>() { 1,2,3};
            for (int i = 0; i < thisluckdrawsave.stat.Count; i++)
            {
                if (thisluckdrawsave.stat[i] == -1)
                {
                    nogetcount++;
                }
                else if (thisluckdrawsave.stat[i] == 0)
                {
                    canget++;
                }
                else
                {
                    getindex.Add(thisluckdrawsave.stat[i]);
                    for (int j = 0; j < nogetindex.Count; j++) {
                        if (nogetindex[j] == thisluckdrawsave.stat[i])
                        {
                            nogetindex.RemoveAt(j);
                            break;
                        }
                    }
                }
            }

            // Win chance by unopened cards: 6 gives 80%, 5 gives 50%, 4 gives 20%, and fewer gives
            // 0. Example: one card already opened, so 5 remain, and a roll of 37 wins.
            int psercent = 0;
            if (nogetcount == 6)
            {
                psercent = 80;
            }
            else if (nogetcount == 5)
            {
                psercent = 50;
            }
            else if (nogetcount == 4)
            {
                psercent = 20;
            }


            int ranmodnum = UnityEngine.Random.Range(1, 101);
            // A stored drawLuck action of 0 makes every click win while a prize is still left.
            if ((ranmodnum <= psercent) || int.Parse(GameManager.savedata.GetAction("drawLuck")) == 0)
            {
                if (nogetindex.Count > 0)
                {
                    int ranmodboxid = UnityEngine.Random.Range(0, nogetindex.Count);
                    GameManager.savedata.LuckDrawBox(thisluckdrawsave.id, nogetindex[ranmodboxid], box.tvIndex);
                    // When this is the last prize left, the daily task is marked done and the draw
                    // sound plays.
                    if (nogetindex.Count == 1)
                    {
                        DrawOver();
                    }
                    List<Reward> rewardlist = new List<Reward>();
                    Reward reward = thisluckdrawsave.GetInfo().rewardlist[nogetindex[ranmodboxid] - 1];

                    // An equipment-piece chest whose quality is fully owned is swapped for chest
                    // id 1, 2 or 3 by quality (Blue, Purple, Orange), and 1 for any other quality.
                    if (reward.type == RewardType.Chest)
                    {
                        ChestInfo info = GameManager.localdata.GetChestById(reward.id);
                        if (info.chestType == ChestType.EquipPiece)
                        {
                            if (GameManager.savedata.HasAllEquipByQuality(info.quality))
                            {
                                Debug.Log("全满了 换成铜钱宝箱");
                                switch (info.quality)
                                {
                                    case Quality.Blue:
                                        reward.id = 1;
                                        break;
                                    case Quality.Purple:
                                        reward.id = 2;
                                        break;
                                    case Quality.Orange:
                                        reward.id = 3;
                                        break;
                                    default:
                                        reward.id = 1;
                                        break;
                                }   
                            }
                        }
                    }



                    box.Refresh(nogetindex[ranmodboxid], reward);
                    if (nogetindex.Count == 1)
                    {
                        AudioManager.GetInstance().PlaySound("ui/z_ui_chouka");
                    }
                    // After the flip, the reward is granted and the reward popup shown. When the
                    // popup closes, an empty nogetindex (the RemoveAt below shrinks this same
                    // captured list) means all three prizes were drawn, so the remaining cards are
                    // revealed.
                    box.SetTurn(nogetindex[ranmodboxid], delegate (bool b)
                    {
                        rewardlist.Add(reward);
                        var rplist = GameManager.GetInstance().ToGetReward(rewardlist);
                        ShowAllRewardManager.GetInstance().SetOverCallBack(() =>
                        {
                            TipsText.text = "请继续选择卡片";
                            if (nogetindex.Count == 0)
                            {
                                GameManager.savedata.DrawLuckUse();
                                bg.visible = true;
                                TipsText.text = "太棒了！获得了全部奖励！";
                                showall();
                            }
                        });
                        ShowAllRewardManager.GetInstance().BeginShow(rplist);
                    },true,true);
                    nogetindex.RemoveAt(ranmodboxid);
                    return;
                }
            }
            Debug.Log("抽到坏的 :index:" + box.tvIndex);
            // Losing path, also taken when no prize is left: stat 0 is saved, the draw ends and
            // the box plays its LeiAni animation after flipping.
            GameManager.savedata.LuckDrawBox(thisluckdrawsave.id, 0, box.tvIndex);
            DrawOver();
            box.Refresh(0, null);
            box.SetTurn(0, delegate (bool b)
            {
                box.LeiAni();
            },true,true); 
        }
    }
    /// <summary>
    /// Marks the daily-task draw state as 2 for ids 1 to 3 and saves it; other ids change nothing.
    /// </summary>
    private void DrawOver()
    {
        Debug.Log("DrawOver LuckDrawId:" + LuckDrawId);
        if (LuckDrawId == 1)
        {
            GameManager.savedata.dailytaskprogress.drawboxstat1 = 2;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        else if (LuckDrawId == 2)
        {
            GameManager.savedata.dailytaskprogress.drawboxstat2 = 2;
            GameManager.savedata.SaveDailyTaskProgress();
        }
        else if (LuckDrawId == 3)
        {
            GameManager.savedata.dailytaskprogress.drawboxstat3 = 2;
            GameManager.savedata.SaveDailyTaskProgress();
        }
    }
    /// <summary>
    /// Fills the unopened cards with the outcomes not yet used. The pool {1,2,3,0,0,0} loses one
    /// copy of each value already in stat, and the rest is dealt at random to the -1 slots.
    /// Example: {2,0,-1,-1,1,-1} leaves {3,0,0} for the three unopened cards.
    /// </summary>
    public void showall()
    {
        var rplist = new List<int> {
                 1, 2, 3,0,0,0
             };
        for (int i = 0; i < thisluckdrawsave.stat.Count; i++)
        {
            if (thisluckdrawsave.stat[i] >= 0)
            {
                // Removes one matching copy only, so two losing cards take out two of the three
                // zeros.
                for (int j = rplist.Count - 1; j >= 0; j--)
                {
                    if (rplist[j] == thisluckdrawsave.stat[i])
                    {
                        rplist.RemoveAt(j);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < thisluckdrawsave.stat.Count; i++)
        {
            if (thisluckdrawsave.stat[i] == -1)
            {
                int ranmodindex = Random.Range(0, rplist.Count);
                thisluckdrawsave.stat[i] = rplist[ranmodindex];
                rplist.RemoveAt(ranmodindex);
            }
        }
        GameManager.savedata.SaveLuckDraw(thisluckdrawsave);
        RefreshUi(thisluckdrawsave,false,true);
        RefreshStat(2,false);
    }
    /// <summary>
    /// Builds from package "ui/luckdraw" whenever gcom or transform is missing. Hiding closes it in
    /// UIControlG, removes the package and disposes it, so the next Open rebuilds the UI and runs
    /// Init again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/luckdraw");
            GComponent tgc = UIPackage.CreateObject("luckdraw", "LuckDrawPanel").asCom;
            GRoot.inst.AddChild(tgc);
            Init(tgc);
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
            UIPackage.RemovePackage("ui/luckdraw");
            Dispose();
        }
    }

}
