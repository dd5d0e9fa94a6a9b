/*
 * Runs a treasure shop screen with three paid draws that hand out equipment rewards. Show builds
 * the UI lazily through Init, which wires the coin, diamond and high-price diamond buttons to
 * coinBuyAction, diamondBuy and diamondBigBuy. Each purchase first checks that something of the
 * relevant quality is still left to obtain, then charges through GameManager. It then increases
 * and saves the daily treasure counter, rolls a list of Reward entries and hands it to
 * ShowPubPanel. After each purchase and on each show, refreshBtn switches the buttons of fully
 * collected qualities to their alternate state and moves focus off them.
 */
using System.Collections.Generic;
using TbBase;
using UnityEngine;
using FairyGUI;
using Tabtoy;

public class TreasurePanel : GPanelBase
{
    public GObject coinBtn;//金币按钮
    public GObject diamondBtn;//钻石按钮
    public GObject diamondBigBtn;//高倍钻石按钮

    List<TVBtnG> btns;

    private static TreasurePanel _instance;
    public ControlUITVG control;

    int coinPrice = 5000;
    int diamondPrice = 100;
    int diamondBigPrice = 200;

    /// <summary>
    /// Compared with Random.Range(1, 11), which yields 1 to 10, so a value of 3 gives a 3 in 10
    /// chance of taking the orange branch.
    /// </summary>
    int orangeRate = 3;//橙神兵概率

    public TreasurePanel()
    {
    }

    public static TreasurePanel GetInstance()
    {
        // The instance is created on first request and reused afterwards; its UI is only built
        // later, in Show.
        if (_instance == null)
        {
            _instance = new TreasurePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        var closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        // The close button both closes the panel on click and is registered as the key
        // controller's back button.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        coinBtn = c.GetChild("coinBtn");
        diamondBtn = c.GetChild("diamondBtn");
        diamondBigBtn = c.GetChild("diamondBigBtn");

        coinBtn.text = coinPrice.ToString();
        diamondBtn.text = diamondPrice.ToString();
        diamondBigBtn.text = diamondBigPrice.ToString();

        coinBtn.onClick.Add(coinBuyAction);
        diamondBtn.onClick.Add(diamondBuyBtn);
        diamondBigBtn.onClick.Add(diamondBigBuy);

        //账户栏
        AccountUI accountUit = new AccountUI();
        // This panel's account bar is added to UIManager's shared accountlist alongside any
        // others.
        accountUit.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(accountUit);


        btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(coinBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBigBtn));
        // The controller receives the buttons in the order coin, diamond, high-price diamond.
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
    }

    //如果集齐全部蓝神兵则不再显示，屏蔽点击功能
    public void refreshBtn()
    {
        // Each flag starts true and is cleared by the first equipment of that quality with no save
        // entry or fewer than 5 stars. A quality with no equipment at all stays true, so an empty
        // equipment list marks all three tiers complete.
        bool blue = true;
        bool purple = true;
        bool orange = true;
        //全部神兵（除了消息）是否集齐
        for (int i = 0; i < GameManager.localdata.equiplist.Count; i++)
        {
            //如果集齐全部蓝神兵则不再显示，屏蔽点击功能
            if (blue && GameManager.localdata.equiplist[i].quality == Quality.Blue)
            {
                EquipSave eq = GameManager.savedata.GetEquipSave(GameManager.localdata.equiplist[i].id);
                if (eq == null || eq.star < 5)
                {
                    blue = false;
                }
            }
            else if (purple && GameManager.localdata.equiplist[i].quality == Quality.Purple)
            {
                EquipSave eq = GameManager.savedata.GetEquipSave(GameManager.localdata.equiplist[i].id);
                if (eq == null || eq.star < 5)
                {
                    purple= false;
                }
            }
            else if (orange && GameManager.localdata.equiplist[i].quality == Quality.Orange)
            {
                EquipSave eq = GameManager.savedata.GetEquipSave(GameManager.localdata.equiplist[i].id);
                if (eq == null || eq.star < 5)
                {
                    orange = false;
                }
            }
        }
        // Controller c2 index 1 is the state every completed tier's button is set to; focus
        // resting on button 1 is moved to button 2.
        if (blue)//蓝神集齐
        {
            gcom.GetChild("coinBtn").asCom.GetController("c2").selectedIndex = 1;
            //如果当前界面焦点在此按钮上，自动换焦点
            if (control.nowBtn.btnIndex == 1)
            {
                control.ChangeChooseBtn(2);
            }
        }
        // Both diamond buttons switch only when purple and orange are both complete, and focus is
        // then sent to button 1 wherever it was.
        if (purple && orange)//紫神橙神都集齐
        {
            gcom.GetChild("diamondBtn").asCom.GetController("c2").selectedIndex = 1;
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            control.ChangeChooseBtn(1);
        }
        else if (orange)//只有橙神集齐
        {
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            if (control.nowBtn.btnIndex == 3)//如果当前界面焦点在此按钮上，自动换焦点
            {
                control.ChangeChooseBtn(2);
            }
        }
    }

    public void coinBuyAction()
    {
        // A null from PubEquipByQuality means nothing of that quality is left to obtain, so the
        // draw stops before any money is checked or spent.
        if (GameManager.savedata.PubEquipByQuality(Quality.Blue) == null)//蓝色神兵集齐了没用就不花钱
        {
            NoticePanel.GetInstance().Refresh("已集齐所有蓝色神兵");
            return;
        }
        if (GameManager.GetInstance().IsMoneyEnough(1, coinPrice, true))
        {
            // The daily counter is increased and saved before any reward is rolled.
            GameManager.savedata.dailytaskprogress.treasuretimes++;
            GameManager.savedata.SaveDailyTaskProgress();
            List<Reward> pubEquipsReward = new List<Reward>();
            List<EquipInfo> blues = new List<EquipInfo>(GameManager.GetInstance().GetEquipByQuality(Quality.Blue));
            List<EquipInfo> purples = new List<EquipInfo>(GameManager.GetInstance().GetEquipByQuality(Quality.Purple));

            bool purpleIsNull = purples.Count == 0;
            // Random.Range(0, 2) below returns 0 or 1, so when purple equipment exists the
            // all-blue set comes up half the time.
            bool blueIsNull = blues.Count == 0;
            //先随机有无紫神，再在有可能随机紫神
            if (purpleIsNull || Random.Range(0, 2) == 0)//如果没有紫神，全是蓝兵，或者发生全蓝兵概率
            {
                //纯蓝
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 4));
                // Each pick is independent, so one blue can appear more than once; this set totals
                // 4 + 4 + 2 + 2 = 12 blue pieces.
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 4));
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 2));
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 2));
            }
            else
            {
                //有紫
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 4));
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 2));
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, blues[Random.Range(0, blues.Count)].id, 2));
                // The mixed set totals 4 + 2 + 2 blue pieces plus 2 pieces of one purple.
                pubEquipsReward.Add(new Reward(RewardType.EquipPiece, purples[Random.Range(0, purples.Count)].id, 2));
            }
            //打乱顺序
            for (int i = 0; i < pubEquipsReward.Count; i++)
            {
                // Each position is swapped with a random position anywhere in the list, mixing the
                // display order of the four rewards.
                Reward temp = pubEquipsReward[i];
                int randomIndex = Random.Range(0, pubEquipsReward.Count);
                pubEquipsReward[i] = pubEquipsReward[randomIndex];
                pubEquipsReward[randomIndex] = temp;
            }
            ShowPubPanel.GetInstance().Refresh(pubEquipsReward, ShowRewardType.Treasure);
            refreshBtn();
        }

    }

    void diamondBuyBtn()
    {
        diamondBuy();
    }

    void diamondBigBuy()
    {
        if (GameManager.savedata.PubEquipByQuality(Quality.Orange) != null)
        {
            // mustS forces the orange branch of the contested pick, and 7 pieces plus the
            // contested reward make 8 entries.
            diamondBuyAction(true, 7, diamondBigPrice);
        }
        else {
            NoticePanel.GetInstance().Refresh("已集齐所有橙色神兵");
        }
    }

    public void diamondBuy(bool isFree = false)
    {
        //紫色神兵集齐了并且橙色神兵也集齐了就不用买了~
        if (GameManager.savedata.PubEquipByQuality(Quality.Purple) == null&&GameManager.savedata.PubEquipByQuality(Quality.Orange) == null)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙色、紫色神兵");
            return;
        }
        // isFree is passed through unchanged. 3 pieces plus one contested reward make 4 entries.
        diamondBuyAction(false, 3, diamondPrice,isFree);
    }

    void diamondBuyAction(bool mustS, int pieceNum, int price, bool isFree = false)
    {
        // A free draw skips the money check entirely.
        if (isFree || (GameManager.GetInstance().IsMoneyEnough(2, price, true)))
        {
            GameManager.savedata.dailytaskprogress.treasuretimes++;
            GameManager.savedata.SaveDailyTaskProgress();
            //所有神兵碎片的获得reward组成的list
            List<Reward> pubEquipsReward = new List<Reward>();
            List<EquipInfo> oranges = new List<EquipInfo>(GameManager.GetInstance().GetEquipByQuality(Quality.Orange));
            List<EquipInfo> purples = new List<EquipInfo>(GameManager.GetInstance().GetEquipByQuality(Quality.Purple));
            // The single whole-equipment reward. It is placed once among the pieces and then set
            // back to null.
            Reward pubEquipReward = null;//标志争夺的神兵
            bool purpleIsNull = purples.Count == 0;
            bool orangeIsNull = oranges.Count == 0;
            if (isFree)
            {
                // A free draw always contests this fixed Equip reward instead of rolling one.
                pubEquipReward = new Reward(RewardType.Equip, 8, 1);
            }
            else
            {
                Reward pubOrang = GameManager.savedata.PubEquipByQuality(Quality.Orange);
                Reward pubPurple = GameManager.savedata.PubEquipByQuality(Quality.Purple);
                // With orangeRate 3, rolls 1, 2 and 3 try an orange first and fall back to purple
                // when no orange is left to obtain.
                int rate = Random.Range(1, 11);
                if (mustS || rate <= orangeRate || purpleIsNull)
                {
                    if (pubOrang != null)
                    {
                        //出争夺橙神兵
                        pubEquipReward = GameManager.savedata.PubEquipByQuality(Quality.Orange);
                    }
                    else
                    {
                        if (pubPurple != null)
                        {
                            //出争夺紫神兵
                            pubEquipReward = GameManager.savedata.PubEquipByQuality(Quality.Purple);
                        }
                        else
                        {
                            //都集齐就不买了
                            return;
                        }
                    }
                }
                else
                {
                    // Without mustS or a winning roll, only a purple can be contested; if none is
                    // left, the method returns and nothing is shown.
                    if (pubPurple != null)
                    {
                        //出争夺紫神兵
                        pubEquipReward = GameManager.savedata.PubEquipByQuality(Quality.Purple);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // Kept as the fallback piece id for when both pools are empty after removal.
            int equipId = pubEquipReward.id;
            //去除，争夺神兵不允许重复
            for (int i = GameManager.localdata.equiplist.Count - 1; i >= 0; i--)
            {
                // Walking from the end means RemoveAt never shifts an entry still to be visited.
                // The i < Count guards skip indices past each pool, since the loop runs over the
                // full equipment list count.
                if (i < oranges.Count && oranges[i].id == pubEquipReward.id)
                {
                    oranges.RemoveAt(i);
                }
                if (i < purples.Count && purples[i].id == pubEquipReward.id)
                {
                    purples.RemoveAt(i);
                }
            }

            purpleIsNull = purples.Count == 0;
            orangeIsNull = oranges.Count == 0;
            // Chooses which of the pieceNum + 1 slots holds the contested reward; pieceNum 3 gives
            // slots 0 to 3, and the other three slots become pieces.
            int randomInt = Random.Range(0, (pieceNum + 1));
            for (int i = 0; i < pieceNum + 1; i++)
            {
                if (pubEquipReward != null && randomInt == i)
                {
                    pubEquipsReward.Add(pubEquipReward);
                    pubEquipReward = null;
                    continue;
                }
                // Each slot rolls again. A roll of 1 to 3, or any roll when no purple remains,
                // prefers an orange piece, with fallbacks to purple and then the contested
                // equipment itself.
                int rate = Random.Range(1, 11);
                Reward reward = null;
                if (rate <= orangeRate || purpleIsNull)
                {
                    if (!orangeIsNull)
                    {
                        // Range(1, Count + 1) minus 1 gives an index from 0 to Count - 1; with 4
                        // oranges that is 0 to 3.
                        int index = Random.Range(1, oranges.Count + 1);
                        reward = new Reward(RewardType.EquipPiece, oranges[index - 1].id, 5);
                    }
                    else if(!purpleIsNull)
                    {
                        int index = Random.Range(1, purples.Count + 1);
                        reward = new Reward(RewardType.EquipPiece, purples[index - 1].id, 5);
                    }
                    else
                    {
                        reward = new Reward(RewardType.EquipPiece, equipId, 5);
                    }

                }
                else
                {
                    // Reached only when purpleIsNull is false, so purples has at least one entry.
                    int index = Random.Range(1, purples.Count + 1);
                    reward = new Reward(RewardType.EquipPiece, purples[index - 1].id, 5);
                }
                if (reward != null)
                {
                    pubEquipsReward.Add(reward);
                }
            }
            ShowPubPanel.GetInstance().Refresh(pubEquipsReward, ShowRewardType.Treasure);
            refreshBtn();
        }

    }

    public override void Dispose()
    {
        // The account display is refreshed before the base disposal runs.
        UIManager.GetInstance().RefreshAccount();
        base.Dispose();
    }

    void CheckGuide()
    {
        // Set as openAct in Show. It sets back to true the key-control flag that Show clears, then
        // registers this panel with UIControlG.
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(this);

        // The game's guide check runs only while the treasure guide is unfinished.
        if (!GuideTreasure.GetInstance().guideOver)
        {
            GameManager.GetInstance().CheckGuide();
        }
    }

    public override void Show(bool b)
    {
        // The UI is built on demand whenever either the component or its transform is missing.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/treasure");
            GComponent gcom = UIPackage.CreateObject("treasure", "TreasurePanel").asCom;
            GRoot.inst.AddChild(gcom);
            Init(gcom);
            // this.gcom is the field Init works with; the local gcom declared above shadows it
            // inside this block.
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
            openAct = CheckGuide;
        }

        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            // Key control is switched off here and switched back on by CheckGuide.
            UIControlG.CanResponseKeyControlUITV = false;
            refreshBtn();
            UIManager.GetInstance().RefreshAccount();
            AudioManager.GetInstance().PlaySound("z_jz_tiejiangpu");
        }
        else
        {
            // Hiding closes the UI in UIControlG, unloads the treasure package and disposes the
            // panel.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/treasure");
            Dispose();
            // The hero panel, when its transform exists, is told to refresh its equipment view.
            if (HeroPanel.GetInstance().transform)
            {
                HeroPanel.GetInstance().EquipChangedRefresh();
            }
        }
    }
}
