/*
 * Singleton tavern panel where the player spends coins or diamonds for hero pieces or heroes. The
 * coin draw gives four blue-based pieces. The two diamond draws share diamondBuyAction: one hero
 * from the save's pub pool is placed at a random slot, and the other slots are filled with purple
 * or orange pieces. Pieces of that hero are left out while other purple or orange heroes remain.
 * After each draw, refreshBtn greys out buttons whose quality tier has every usable hero at 5
 * stars and moves the key focus if needed. Show(true) hides the main menu and blocks key input
 * until the open callback CheckGuide turns it back on.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

using FairyGUI;
using UnityEngine;
public class PubPanel : GPanelBase
{
    private static PubPanel _instance;
    public ControlUITVG control;
    public GObject coinBtn;
    public GObject diamondBtn;

    public GObject diamondBigBtn;

    List<TVBtnG> btns;

    int coinPrice = 5000;
    int diamondPrice = 100; 
    int diamondBigPrice = 200;
    /// <summary>
    /// orangeRate is out of 10: a roll of Random.Range(1, 11) gives 1 to 10, and values ≤ 2 count
    /// as an orange result, a 20% chance.
    /// </summary>
    int orangeRate = 2;
	
    public static PubPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PubPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);


        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject back = c.GetChild("CloseBtn");
        back.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(back);
        coinBtn = c.GetChild("coinBtn");
        diamondBtn = c.GetChild("diamondBtn");
        diamondBigBtn = c.GetChild("diamondBigBtn");
        coinBtn.text = coinPrice.ToString();
        diamondBtn.text = diamondPrice.ToString();
        diamondBigBtn.text = diamondBigPrice.ToString();

        coinBtn.onClick.Add(coinBuyAction);
        diamondBtn.onClick.Add(DiamondBuyBtn);
        diamondBigBtn.onClick.Add(diamondBigBuy);
        // The account widget is added to UIManager's accountlist, and RefreshAccount updates it
        // when the panel opens and when it is disposed.
        AccountUI account = new AccountUI();
        account.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(account);
        
        btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(coinBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(diamondBigBtn));
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 0, 0);
		
    }

    /// <summary>
    /// A tier counts as maxed when every usable hero of that quality has a save with at least 5
    /// stars. A tier with no usable heroes also counts as maxed. Once a tier's flag is false, its
    /// branch is skipped. Heroes of that quality then fall through to the other branches, which do
    /// not match their quality, so nothing changes.
    /// </summary>
    public void refreshBtn(){
        bool blueAllMaxed = true;
        bool purpleAllMaxed = true;
        bool orangeAllMaxed = true;
        for(int i =0;i<GameManager.localdata.herolist.Count;i++){
            if(blueAllMaxed && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Blue){
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if(hs == null || hs.star < 5){
                    blueAllMaxed = false;
                }
            }else if(purpleAllMaxed && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Purple){
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if(hs == null || hs.star < 5){
                    purpleAllMaxed = false;
                }
            }else if(orangeAllMaxed && GameManager.localdata.herolist[i].canuse && GameManager.localdata.herolist[i].quality == Quality.Orange){
                HeroSave hs = GameManager.savedata.GetHeroSave(GameManager.localdata.herolist[i].id);
                if(hs == null || hs.star < 5){
                    orangeAllMaxed = false;
                }
            }
        }
        // A maxed blue tier greys the coin button; if focus is on button index 1, it moves to
        // index 2.
        if(blueAllMaxed){
            gcom.GetChild("coinBtn").asCom.GetController("c2").selectedIndex = 1;
            if(control.nowBtn.btnIndex == 1){
                control.ChangeChooseBtn(2);
            }
        }
        // Both diamond buttons are greyed only when purple and orange are both maxed, and focus
        // then moves to index 1. With only orange maxed, only the big button is greyed, and focus
        // leaves index 3 for index 2.
        if(purpleAllMaxed && orangeAllMaxed){
            gcom.GetChild("diamondBtn").asCom.GetController("c2").selectedIndex = 1;
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            control.ChangeChooseBtn(1);
        }else if(orangeAllMaxed){
            gcom.GetChild("diamondBigBtn").asCom.GetController("c2").selectedIndex = 1;
            if(control.nowBtn.btnIndex == 3){
                control.ChangeChooseBtn(2);
            }
        }


    }

    public void coinBuyAction()
    {

        if(GameManager.savedata.PubHeroByQuality(Quality.Blue) == null){
            NoticePanel.GetInstance().Refresh("已集齐所有蓝将",false,null);
            return;
        }
        // The pub counter is increased and saved only after the money check passes, so a refused
        // purchase does not count toward daily tasks.
        if (GameManager.GetInstance().IsMoneyEnough(1, coinPrice, true))
        {
            GameManager.savedata.dailytaskprogress.pubtimes += 1;
            GameManager.savedata.SaveDailyTaskProgress();
            List<Reward> rewards = new List<Reward>();
            List<HeroInfo> bluelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Blue));
            List<HeroInfo> purplelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Purple));
            bool purplenone = purplelist.Count == 0;
            bool bluenone = bluelist.Count == 0;
            // There is a 50% chance, or a certain one when no purple heroes exist, of four blue
            // pieces in amounts 4, 4, 2 and 2. Otherwise three blue pieces (4, 2, 2) and one
            // purple piece of 2 are given. The blue picks are independent, so the same hero can
            // come up more than once.
            if(purplenone || Random.Range(0,2)==0){
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,4));
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,4));
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,2));
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,2));
            }else{
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,4));
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,2));
                rewards.Add(new Reward(RewardType.HeroPiece,bluelist[Random.Range(0,bluelist.Count)].id,2));
                rewards.Add(new Reward(RewardType.HeroPiece,purplelist[Random.Range(0,purplelist.Count)].id,2));
            }
            // Swaps each slot with a random slot, so the purple piece does not always come last on
            // screen.
            for (int i = 0; i < rewards.Count; i++)
            {
                Reward temp = rewards[i];
                int randomIndex = Random.Range(0, rewards.Count);
                rewards[i] = rewards[randomIndex];
                rewards[randomIndex] = temp;
            }
            ShowPubPanel.GetInstance().Refresh(rewards, ShowRewardType.Pub);
            RefreshRedPoint();
            refreshBtn();
        }
    }

    void DiamondBuyBtn(){
        diamondBuy();
    }

    void diamondBigBuy(){
        if(GameManager.savedata.PubHeroByQuality(Quality.Orange) == null){
            NoticePanel.GetInstance().Refresh("已集齐所有橙将",false,null);
            return;
        }
        // The big draw forces the orange-first hero pick (mustS) and adds 7 pieces, giving 8
        // rewards.
        diamondBuyAction(true, 7, diamondBigPrice);
    }



    /// <summary>
    /// freeGuide is passed through to skip the money check and the random hero pick. The normal
    /// diamond draw gives 3 pieces plus the hero, 4 rewards in all.
    /// </summary>
    public void diamondBuy(bool freeGuide = false)
    {
        if (GameManager.savedata.PubHeroByQuality(Quality.Purple)==null && GameManager.savedata.PubHeroByQuality(Quality.Orange)==null)
        {
            NoticePanel.GetInstance().Refresh("已集齐所有橙将和紫将", false, null);
            return;
        }
        diamondBuyAction(false, 3, diamondPrice, freeGuide);
        diamondBtn.text = diamondPrice.ToString();
    }

    void diamondBuyAction(bool mustS, int pieceNum,int price,bool freeGuide = false)
    {
        if (freeGuide || GameManager.GetInstance().IsMoneyEnough(2, price, true))
        {
            GameManager.savedata.dailytaskprogress.pubtimes += 1;
            GameManager.savedata.SaveDailyTaskProgress();
            List<Reward> rewards = new List<Reward>();
            List<HeroInfo> orangelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Orange));
            List<HeroInfo> purplelist = new List<HeroInfo>(GameManager.GetInstance().GetHeroByQuality(Quality.Purple));
            bool purplenone = purplelist.Count == 0;
            bool orangenone = orangelist.Count == 0;
            //主将
            Reward herosaveReward = null;
            if (freeGuide)
            {
                // The guide draw always awards hero 108 as the main reward.
                herosaveReward = new Reward(RewardType.Hero, 108, 1);
            }
            else
            {
                int r = Random.Range(1, 11);
                // Takes an orange hero from the pub pool when mustS is set, when the roll is ≤
                // orangeRate, or when there are no purple heroes; if no orange is available, the
                // ?? falls back to purple. Otherwise a purple hero is taken.
                if (mustS || r <= orangeRate || purplenone)
                {
                    herosaveReward = GameManager.savedata.PubHeroByQuality(Quality.Orange) ?? GameManager.savedata.PubHeroByQuality(Quality.Purple);
                }
                else
                {
                    herosaveReward = GameManager.savedata.PubHeroByQuality(Quality.Purple);
                }
            }

            int heroid = herosaveReward.id;
            // Removes the awarded hero from both lists so the piece slots below do not pick it.
            // Walking indices from high to low keeps lower indices valid after a RemoveAt; the i <
            // Count checks skip indices a list does not have.
            for (int i = GameManager.localdata.herolist.Count - 1; i >= 0; i--)
            {
                if (i < orangelist.Count && orangelist[i].id == herosaveReward.id)
                {
                    orangelist.RemoveAt(i);
                }
                if (i < purplelist.Count && purplelist[i].id == herosaveReward.id)
                {
                    purplelist.RemoveAt(i);
                }
            }
            purplenone = purplelist.Count == 0;
            orangenone = orangelist.Count == 0;
            // The hero is placed at a random slot from 0 to pieceNum. For example, with pieceNum 3
            // it lands in one of 4 slots, and the other slots get pieces.
            int herosaveindex = Random.Range(0, pieceNum + 1);
            for (int i = 0; i < pieceNum + 1; i++)
            {
                if (herosaveReward != null && i == herosaveindex)
                {
                    rewards.Add(herosaveReward);
                    herosaveReward = null;
                    continue;
                }
                int r = Random.Range(1, 11);
                Reward soldierreward = null;
                // Each piece slot rolls again. On ≤ orangeRate, or when no purple heroes remain,
                // it gives 5 pieces of a random orange hero, falling back to purple, and then to
                // the awarded hero itself.
                if (r <= orangeRate || purplenone)
                {
                    if (!orangenone)
                    {
                        int id = Random.Range(1, orangelist.Count + 1);
                        soldierreward = new Reward(RewardType.HeroPiece, orangelist[id - 1].id, 5);
                    }
                    else if (!purplenone)
                    {
                        int id = Random.Range(1, purplelist.Count + 1);
                        soldierreward = new Reward(RewardType.HeroPiece, purplelist[id - 1].id, 5);
                    }
                    else
                    {
                        soldierreward = new Reward(RewardType.HeroPiece, heroid, 5);
                    }

                }
                else
                {
                    // This branch is reached only when purplelist has entries, because an empty
                    // purple list takes the branch above. id runs from 1 to Count and is shifted
                    // to a 0-based index.
                    int id = Random.Range(1, purplelist.Count + 1);
                    soldierreward = new Reward(RewardType.HeroPiece, purplelist[id - 1].id, 5);
                }
                if (soldierreward != null)
                    rewards.Add(soldierreward);
            }
            ShowPubPanel.GetInstance().Refresh(rewards, ShowRewardType.Pub);
            MainMenu.GetInstance().SaveGame();
            refreshBtn();
        }
    }

    public override void Dispose()
    {
        UIManager.GetInstance().RefreshAccount();
        base.Dispose();
    }

    /// <summary>
    /// Open callback: turns keyboard/remote input back on, registers the panel with UIControlG
    /// (Show does not do this for this panel), and resumes the second guide if it has not finished.
    /// </summary>
    void CheckGuide(){
        UIControlG.CanResponseKeyControlUITV = true;
        UIControlG.GetInstance().addUI(this);
        if(!Guide02.GetInstance().guideOver){
            GameManager.GetInstance().CheckGuide();
        }
    }

    /// <summary>
    /// ui界面的显示与隐藏
    /// </summary>
    /// <param name="b">是否显示</param>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/pub");
            GComponent gc = UIPackage.CreateObject("pub", "PubPanel").asCom;
            GRoot.inst.AddChild(gc);
            Init(gc);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            RefreshRedPoint();
            openAct = CheckGuide;
        }
        base.Show(b);
        if (b)
        {
            MainMenu.GetInstance().gcom.visible = false;
            // Key input stays off between Show and the open callback CheckGuide.
            UIControlG.CanResponseKeyControlUITV = false;
            refreshBtn();
            // Assigned on every show. The callback runs RefreshRedPoint when the control reports a
            // panel back.
            control.onPanelBack = () =>
            {
                RefreshRedPoint();
            };
            UIManager.GetInstance().RefreshAccount();
			AudioManager.GetInstance().PlaySound("z_jz_jiuguan");
        }
        else
        {
            // Hiding unregisters the panel, removes the "ui/pub" package and disposes the panel.
            // Dispose refreshes the account display before the base dispose, and the next Show
            // builds the panel again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            UIPackage.RemovePackage("ui/pub");
            Dispose();
        }
    }

    /// <summary>
    /// Returns false and changes nothing on screen. Its callers in this class ignore the return
    /// value.
    /// </summary>
    public bool RefreshRedPoint()
    {
        return false;
    }


}
