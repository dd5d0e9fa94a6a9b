// Draws and rewards: pub, forge, lucky draw, the reward pipeline and chests, played from the main
// menu on a save past the guides; then the rules they rest on. The ToGetReward rules run the game in this process
// (InProcess, Game.cs) to read the processes it hands to the pipeline.
using System;
using System.Collections.Generic;
using Xunit;

public class DrawTests
{
    const string Pub = Game.Menu + "click PubBtn\nwait 1\n";
    const string Forge = Game.Menu + "click TreasureBtn\nwait 1\n";
    const string LuckBox1 = Game.Menu + "click TaskBtn\nwait 1\nclick DailyTaskPanel/box1\nwait 1\nclick LuckNotePanel/button\nclick BeginBtn\nwait 1\n";

    // The pieces a coin draw gave (12 blue, or 10 with a stack of 2 purple), still pieces or gone (10 a star) into a blue
    // hero's or weapon's star; the result is 12.
    static int PiecesAndStars(Game game, string piece, string owned, int stars, string purple)
    {
        int purples = int.Parse(game.Save("SELECT COUNT(*) FROM " + piece + " WHERE ID IN (" + purple + ")"));
        int pieces = int.Parse(game.Save("SELECT TOTAL(Count) FROM " + piece).Split('.')[0]);
        return 2 * purples + pieces + 10 * (int.Parse(game.Save("SELECT TOTAL(Star) FROM " + owned).Split('.')[0]) - stars);
    }

    // A coin draw takes 5 000 coins for four stacks of hero pieces; a diamond draw takes 100 diamonds for a whole hero.
    [Fact]
    public void PubCoinDrawGivesHeroPiecesAndDiamondDrawAHero()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Coin=10000, Diamond=100"))
        {
            string screen = game.Run(Pub + "click coinBtn\nwait 8\ntree");
            Assert.Contains("GComponent ShowPubPanel c1=0/3", screen);
            Assert.Equal("5000", game.Save("SELECT Coin FROM Account"));
            Assert.Equal(12, PiecesAndStars(game, "HeroPiece", "Hero", 2, "108,301"));
            Assert.Equal("1", game.Save("SELECT PubTimes FROM DailyTaskProgress"));

            screen = game.Run(Pub + "click diamondBtn\nwait 8\ntree");
            Assert.Contains("GComponent NewHeroPanel", screen);
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("1", game.Save("SELECT COUNT(*) FROM Hero WHERE ID IN (101,108,201,301,409)"));
        }
    }

    // The forge the same way for divine weapons.
    [Fact]
    public void ForgeCoinDrawGivesEquipmentPiecesAndDiamondDrawAWeapon()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Coin=5000, Diamond=100"))
        {
            string screen = game.Run(Forge + "click coinBtn\nwait 8\ntree");
            Assert.Contains("GComponent ShowPubPanel c1=0/3 c2=1/2 c5=1/2", screen);
            Assert.Equal("0", game.Save("SELECT Coin FROM Account"));
            Assert.Equal(12, PiecesAndStars(game, "EquipPiece", "Equip", 0, "3"));

            screen = game.Run(Forge + "click diamondBtn\nwait 8\ntree");
            Assert.Contains("GComponent GetEquipPanel", screen);
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("1", game.Save("SELECT COUNT(*) FROM Equip WHERE ID IN (1,2,3,8)"));
            Assert.Equal("2", game.Save("SELECT TreasureTimes FROM DailyTaskProgress"));
        }
    }

    // The first round ever finds a prize under each of three cards; the round is over, kept in the LuckDraw table,
    // and the day's box does not open again.
    [Fact]
    public void FirstLuckyDrawFindsThreePrizesAndTheTableKeepsTheRound()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE DailyTaskProgress SET ActiveCount=30"))
        {
            string close = "wait 2\nclick OneItemPanel/CloseBtn\nwait 1\n";
            string screen = game.Run(LuckBox1 + "click LuckDrawPanel/box1\n" + close + "click LuckDrawPanel/box4\n" + close + "click LuckDrawPanel/box6\n" + close + "tree");
            Assert.Contains("TipsText \"太棒了！获得了全部奖励！\"", screen);
            string stat = game.Save("SELECT Stat FROM LuckDraw WHERE ID=1");
            Assert.Matches("^[1-3],0,0,[1-3],0,[1-3]$", stat);
            Assert.Contains("\"drawLuck\":1", game.Save("SELECT Action FROM Account"));
            Assert.Equal("2", game.Save("SELECT DrawBoxStat1 FROM DailyTaskProgress"));
            Assert.NotEqual("0", game.Save("SELECT Coin FROM Account"));

            screen = game.Run(Game.Menu + "click TaskBtn\nwait 1\nclick DailyTaskPanel/box1\nwait 0.5\ntree");
            Assert.Contains("今日已开启", screen);
            Assert.DoesNotContain("LuckDrawPanel", screen);
            Assert.Equal(stat, game.Save("SELECT Stat FROM LuckDraw WHERE ID=1"));
        }
    }

    // A hero the pub gives again goes to pieces (20 for purple, 30 for orange), which at once raise him a star.
    [Fact]
    public void AnOwnedHeroFromThePubTurnsToPiecesAndRaisesHisStar()
    {
        string[] owned = { "101", "108", "201", "301", "409" };
        List<string> sqls = new List<string> { Game.Today, "UPDATE Account SET Diamond=100" };
        foreach (string id in owned)
        {
            sqls.Add("INSERT INTO Hero VALUES(" + id + ",1,1,0,'1,1,1,1,1,1','1,1,1,1,1,1')");
        }
        using (Game game = new Game().Played(sqls.ToArray()))
        {
            string screen = game.Run(Pub + "click diamondBtn\nwait 8\ntree\nclick NewHeroPanel/SureBtn\nwait 3\ntree");
            Assert.Contains("Have=1/2", screen);
            Assert.Contains("本次招募转化为", screen);
            Assert.Contains("GComponent HeroUpPanel", screen);
            Assert.Contains("newNum \"2星\"", screen);
            Assert.Equal("1", game.Save("SELECT COUNT(*) FROM Hero WHERE Star=2"));
            Assert.Equal("0", game.Save("SELECT COUNT(*) FROM HeroPiece WHERE Count>0 AND ID IN (SELECT ID FROM Hero WHERE Star=2)"));
        }
    }

    // Six stars in the first chapter offer its first box; opened, it lands and is marked, the remote's OK closes
    // it and the second follows, which the OK opens in turn.
    [Fact]
    public void ChapterStarsOfferTheirBoxesTierByTier()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3),(2,3),(3,3),(4,3),(5,3),(6,3)"))
        {
            string screen = game.Run(Game.Menu + "click LevelBtn\nwait 3\ntree\nclick BoxBtn\nwait 3\ntree\nkey Return\nwait 1\ntree\nkey Return\nwait 3\ntree");
            Assert.Contains("GComponent BoxPanel c1=1/7 c2=0/2", screen);
            Assert.Contains("GComponent BoxPanel c1=1/7 c2=1/2", screen);
            Assert.Contains("GComponent BoxPanel c1=2/7 c2=0/2", screen);
            Assert.Contains("GComponent BoxPanel c1=2/7 c2=1/2", screen);
            Assert.Equal("2000", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("20", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("2", game.Save("SELECT BoxRewardStat FROM Mapscene WHERE ID=1"));
        }
    }

    // Costs: short of the price, the pub and the forge refuse with the shop prompt and take nothing.
    [Fact]
    public void DrawsWithoutTheMoneyAreRefusedWithTheShopPrompt()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Coin=4999, Diamond=99"))
        {
            string screen = game.Run(Pub + "click coinBtn\nwait 1\ntree");
            Assert.Contains("铜钱不足", screen);
            Assert.Contains("YesBtn", screen);
            Assert.DoesNotContain("ShowPubPanel", screen);
            screen = game.Run(Forge + "click diamondBtn\nwait 1\ntree");
            Assert.Contains("元宝不足", screen);
            Assert.Equal("4999", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("99", game.Save("SELECT Diamond FROM Account"));
            Assert.Null(game.Save("SELECT ID FROM HeroPiece"));
            Assert.Null(game.Save("SELECT ID FROM EquipPiece"));
            Assert.Equal("0", game.Save("SELECT PubTimes FROM DailyTaskProgress"));
        }
    }

    // The big diamond draw costs 200 and always brings an orange hero with seven piece stacks.
    [Fact]
    public void BigDiamondDrawBringsAnOrangeHero()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Diamond=200"))
        {
            string screen = game.Run(Pub + "click diamondBigBtn\nwait 10\ntree");
            Assert.Contains("GComponent ShowPubPanel c1=1/3", screen);
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.Contains("item8 \"[color=#FFFFFF,#FFD500]x", screen);
            // Seven stacks of 5: still pieces, or gone into a purple hero (20) or a second orange one (30).
            int oranges = int.Parse(game.Save("SELECT COUNT(*) FROM Hero WHERE ID IN (101,201,409)"));
            int purples = int.Parse(game.Save("SELECT COUNT(*) FROM Hero WHERE ID IN (108,301)"));
            int pieces = int.Parse(game.Save("SELECT TOTAL(Count) FROM HeroPiece").Split('.')[0]);
            Assert.InRange(oranges, 1, 2);
            Assert.Equal(35, pieces + 20 * purples + 30 * (oranges - 1));
        }
    }

    // A quality whose every hero or weapon has five stars greys its draw, which is refused without cost.
    [Fact]
    public void ACompleteQualityGreysItsDraw()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Coin=10000, Diamond=200", "UPDATE Hero SET Star=5",
            "INSERT INTO Hero VALUES(603,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1'),(604,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1')",
            "INSERT INTO Equip(ID,Lv,Star) VALUES(1,1,5),(2,1,5),(8,1,5)"))
        {
            string screen = game.Run(Pub + "tree\nclick coinBtn\nwait 1\ntree");
            Assert.Contains("coinBtn \"5000\" c2=1/2", screen);
            Assert.Contains("diamondBigBtn \"200\" c2=0/2", screen);
            Assert.Contains("已集齐所有蓝将", screen);
            screen = game.Run(Forge + "tree\nclick diamondBigBtn\nwait 1\ntree");
            Assert.Contains("coinBtn \"5000\" c2=0/2", screen);
            Assert.Contains("diamondBigBtn \"200\" c2=1/2", screen);
            Assert.Contains("已集齐所有橙色神兵", screen);
            Assert.Equal("10000", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("200", game.Save("SELECT Diamond FROM Account"));
        }
    }

    // With every orange hero at five stars, the diamond draw's orange roll (2 in 10) gives a purple hero: ten draws,
    // three times over, each give their hero.
    [Fact]
    public void DiamondDrawWithTheOrangeHeroesCompleteGivesPurpleOnes()
    {
        for (int round = 0; round < 3; round++)
        {
            using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Diamond=1000",
                "INSERT INTO Hero VALUES(101,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1'),(201,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1'),(409,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1')"))
            {
                game.Run(Pub + string.Concat(System.Linq.Enumerable.Repeat("click PubPanel/diamondBtn\n", 10)) + "wait 1");
                Assert.DoesNotContain("Exception", game.Log);
                Assert.Equal("10", game.Save("SELECT PubTimes FROM DailyTaskProgress"));
                Assert.Equal("2", game.Save("SELECT COUNT(*) FROM Hero WHERE ID IN (108,301)"));
            }
        }
    }

    // The forge guide: the first diamond forge is free and gives weapon 8, then the guide leads to the heroes.
    [Fact]
    public void ForgeGuideForgesWeaponEightForFree()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Guide='4,2,0,1,1,1,1,1,3,1'"))
        {
            string screen = game.Run(Game.Menu + "tree\nclick NextBtn\nwait 1\nclick NextBtn\nwait 8\nclick GetEquipPanel/CloseBtn\nwait 1\nclick ShowPubPanel/CloseBtn\nwait 1\ntree");
            Assert.Contains("去铁匠铺打造神兵吧", screen);
            Assert.Contains("把神兵交给武将吧", screen);
            Assert.Equal("1", game.Save("SELECT Star FROM Equip WHERE ID=8"));
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.StartsWith("4,", game.Save("SELECT Guide FROM Account"));
        }
    }

    // Once the first round is used, a round ends on the first bomb or the third prize: every card is then shown (three
    // prizes, three bombs) and no card opens any more. A new day clears the table.
    [Fact]
    public void LuckyDrawRoundEndsOnABombOrThreePrizesAndANewDayClearsIt()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE DailyTaskProgress SET ActiveCount=30",
            "UPDATE Account SET Action='{\"pay\":0,\"nopayday\":0,\"sendherocount\":0,\"sendherodate\":0,\"sendherotoday\":0,\"heroID\":0,\"canshow\":1,\"playdays\":0,\"drawLuck\":1}'"))
        {
            string script = LuckBox1;
            for (int i = 1; i <= 4; i++)
            {
                script += "click LuckDrawPanel/box" + i + "\nwait 3\nclick OneItemPanel/CloseBtn\nwait 1\n";
            }
            string screen = game.Run(script + "tree");
            string stat = game.Save("SELECT Stat FROM LuckDraw WHERE ID=1");
            List<string> cards = new List<string>(stat.Split(','));
            cards.Sort();
            Assert.Equal("0,0,0,1,2,3", string.Join(",", cards));
            Assert.Contains("本次抽奖已完成", screen);
            bool bomb = stat.Substring(0, 5).Contains("0");
            Assert.Contains(bomb ? "下次再来挑战吧！" : "太棒了！获得了全部奖励！", screen);

            game.Exec("UPDATE Account SET LoginDate='" + DateTime.Now.AddDays(-1) + "'");
            game.Run(Game.Menu);
            Assert.Null(game.Save("SELECT Stat FROM LuckDraw"));
        }
    }

    // The best-hero screen after the first start's story battle (skipped to with back held) plays that hero's voice:
    // the music source is asked to play a clip that was found, the one the hero table names for 关羽.
    [Fact]
    public void BestHeroScreenPlaysTheHerosVoice()
    {
        using (InProcess game = new InProcess())
        {
            string screen = game.Run(InProcess.StoryBattle + "wait 20\ntree");
            Assert.Contains("GComponent BestHeroPanel \"关羽\"", screen);
            UnityEngine.AudioClip voice = AudioManager.GetInstance().GetComponent<UnityEngine.AudioSource>().oneShot;
            Assert.NotNull(voice);
            Assert.Equal(GameManager.localdata.GetHeroInfo(101).sound, voice.name);
        }
    }

    // ToGetReward: coin, diamond, stamina, material and chest land in the save and show one by one.
    [Fact]
    public void PlainRewardsLandAndShowOneItemEach()
    {
        using (InProcess game = Start())
        {
            ShowAllRewardManager.GetInstance().BeginShow(new List<Reward> { new Reward(RewardType.Coin, 0, 100), new Reward(RewardType.Diamond, 0, 10),
                new Reward(RewardType.Power, 0, 5), new Reward(RewardType.Material, 1, 3), new Reward(RewardType.Chest, 4, 2) });
            string screen = game.Run("wait 0.5\ntree");
            Assert.Contains("铜钱X100", screen);
            for (int i = 0; i < 4; i++)
            {
                screen = game.Run("click OneItemPanel/CloseBtn\nwait 0.5\ntree");
            }
            Assert.Contains("蓝色神兵宝箱X2", screen);
            Assert.DoesNotContain("ShowAllRewardManager", game.Run("click OneItemPanel/CloseBtn\nwait 0.5\ntree"));
            Assert.Equal("100", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("10", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("105", game.Save("SELECT Power FROM Account"));
            Assert.Equal("3", game.Save("SELECT Count FROM Metiarial WHERE ID=1"));
            Assert.Equal("2", game.Save("SELECT Count FROM Chest WHERE ID=4"));
        }
    }

    // The game in this process, without a reward pipeline left open by an earlier in-process test.
    static InProcess Start()
    {
        InProcess game = new InProcess();
        ShowAllRewardManager.GetInstance().Dispose();
        return game;
    }

    static string Actions(List<RewardProcess> list)
    {
        return string.Join(",", list.ConvertAll(p => p.actiontype + (p.unlockid > 0 ? ":" + p.unlockid : "")));
    }

    // An owned hero turns to pieces (10 for blue) that raise his star at once; pieces of a five-star hero are paid in
    // diamonds at the mystery shop's piece price instead.
    [Fact]
    public void AnOwnedHeroGoesToPiecesAndAFullOneToDiamonds()
    {
        using (InProcess game = Start())
        {
            List<RewardProcess> list = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Hero, 601, 1) });
            Assert.Equal("HeroToPiece,HeroPieceComposeHave,HeroUpStar", Actions(list));
            Assert.Equal(1, list[2].herosave.star);
            Assert.Equal("2", game.Save("SELECT Star FROM Hero WHERE ID=601"));
            Assert.Equal("0", game.Save("SELECT Count FROM HeroPiece WHERE ID=601"));

            // Twice the second star's 20 pieces at once raise him two stars.
            GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.HeroPiece, 601, 40) });
            Assert.Equal("4", game.Save("SELECT Star FROM Hero WHERE ID=601"));

            GameManager.savedata.GetHeroSave(602).star = 5;
            list = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.HeroPiece, 602, 10) });
            Assert.Equal("ShowExtraHero", Actions(list));
            Assert.Equal("20", game.Save("SELECT Diamond FROM Account"));
            Assert.Null(game.Save("SELECT Count FROM HeroPiece WHERE ID=602"));
        }
    }

    // Enough pieces make a new hero, who completes the fate of an owned hero; a new hero alone is GetNew.
    [Fact]
    public void PiecesComposeANewHeroWhoCompletesAFate()
    {
        using (InProcess game = Start())
        {
            Assert.Equal("GetNew", Actions(GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Hero, 108, 1) })));
            List<RewardProcess> list = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.HeroPiece, 101, 29) });
            Assert.Equal("Get", Actions(list));
            list = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.HeroPiece, 101, 1) });
            Assert.Equal("Get,HeroPieceCompose,Fate:1", Actions(list));
            Assert.Equal("1", game.Save("SELECT Star FROM Hero WHERE ID=101"));

            ShowAllRewardManager.GetInstance().BeginShow(list);
            string screen = game.Run("wait 0.5\nclick OneItemPanel/CloseBtn\nwait 2\ntree\nclick UnlockFatePanel/SureBtn\nwait 0.5");
            Assert.Contains("已激活关羽缘分", screen);
        }
    }

    // Weapons: new is GetNew; owned turns to pieces that raise a star (shown from the old star); pieces compose a new one.
    [Fact]
    public void EquipmentGoesToPiecesThatRaiseItsStar()
    {
        using (InProcess game = Start())
        {
            Assert.Equal("GetNew", Actions(GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Equip, 4, 1) })));
            List<RewardProcess> list = GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.Equip, 4, 1) });
            Assert.Equal("EquipToPiece,EquipPieceComposeHave,EquipUpStar", Actions(list));
            Assert.Equal(1, list[2].equipsave.star);
            Assert.Equal("2", game.Save("SELECT Star FROM Equip WHERE ID=4"));
            Assert.Equal("Get,EquipPieceCompose", Actions(GameManager.GetInstance().ToGetReward(new List<Reward> { new Reward(RewardType.EquipPiece, 5, 10) })));
            Assert.Equal("1", game.Save("SELECT Star FROM Equip WHERE ID=5"));

            ShowAllRewardManager.GetInstance().BeginShow(list);
            string screen = game.Run("wait 1\ntree\nclick GetEquipPanel/CloseBtn\nwait 2\ntree\nclick StageEquipPanel/CloseBtn\nwait 0.5");
            Assert.Contains("已拥有该神兵", screen);
            Assert.Contains("newNum \"2星\"", screen);
        }
    }
}
