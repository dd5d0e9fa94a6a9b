// Arena hub, match against the AI, rank shop and mystery shop, then the rules they rest on: rank
// stars, the match guards, shop refresh prices and the mystery shop's replacement of maxed pieces.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

public class ArenaTests
{
    const string Arena = Game.Menu + "click ArenaBtn\nwait 1\n";
    const string Match = Arena + "click BattleBtn\nwait 75\n";

    // A rank above the highest reached opens its reward box; the leaderboard puts the player after every AI of
    // his rank or above; the rules show each tier's discount.
    [Fact]
    public void ArenaGivesTheRankBoxAndPlacesThePlayerOnTheLeaderboard()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='4,0', HighestRank=3"))
        {
            string screen = game.Run(Arena + "tree\nclick RankBtn\nwait 0.5\ntree\nclick TopPanel/CloseBtn\nwait 0.5\nclick DescriptionBtn\nwait 0.5\ntree");
            Assert.Contains("BoxPanel \"[color=#FFFFFF,#FFD500]什长III奖励", screen);
            Assert.Equal("4|40|8000", game.Save("SELECT HighestRank||'|'||Diamond||'|'||Coin FROM Account"));
            string ais = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "data", "ai.json"));
            int place = JsonDocument.Parse(ais).RootElement.EnumerateArray().Count(a => a.GetProperty("rank").GetInt32() >= 4) + 1;
            Assert.Contains("c1=4/5\n        GTextField rank \"" + place + "\"\n        GTextField playerName \"曹操\"\n        GTextField level \"什长III\"", screen);
            Assert.Contains("disCount \"[color=#5F9DE8]9.5折[/color]\"", screen);
        }
    }

    // A match is found, the ready screen sets the player's team against the AI's, and the stronger team wins:
    // one star more, the fight flag cleared.
    [Fact]
    public void MatchIsFoundAndAWinAddsARankStar()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Hero SET Lv=30"))
        {
            string screen = game.Run(Arena + "click BattleBtn\nwait 6.5\ntree\nwait 70\ntree");
            Assert.Contains("GComponent play04 \"LV.30\" c1=0/2", screen);
            Assert.Matches("GComponent enemy0[1-6] \"LV\\.\\d+\" c1=0/2", screen);
            Assert.Contains("GComponent AIWinPanel", screen);
            Assert.Equal("1,1|0", game.Save("SELECT Rank||'|'||IsAIBattling FROM Account"));
        }
    }

    // An item costs its price at the rank's discount (2 chests at 500 coins, 95%: 950) and is then sold out;
    // the next one is refused without the coins.
    [Fact]
    public void RankShopSellsAtTheRankDiscountAndRefusesWithoutTheMoney()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='4,0', HighestRank=4, Coin=1000",
            "UPDATE RankShop SET InfoID=1, ItemID=1, Count=2, Buy=0 WHERE ID=1", "UPDATE RankShop SET InfoID=6, ItemID=7, Count=1, Buy=0 WHERE ID=2"))
        {
            string screen = game.Run(Arena + "click RankShopBtn\nwait 1\nclick ItemList/#0\nwait 1\ntree\nclick buyBtn\nwait 2\n"
                + "click ItemList/#1\nwait 1\nclick buyBtn\nwait 1\ntree");
            Assert.Contains("GTextField price \"950\"", screen);
            Assert.Equal("50", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("2", game.Save("SELECT Count FROM Chest WHERE ID=1"));
            Assert.Equal("1", game.Save("SELECT Buy FROM RankShop WHERE ID=1"));
            Assert.Contains("content \"铜钱不足\"", screen);
            Assert.Equal("0", game.Save("SELECT Buy FROM RankShop WHERE ID=2"));
        }
    }

    // An item of the mystery shop (5 armour pieces at 2 diamonds) costs its price in diamonds; without them
    // (10 hero pieces at 10) the shop offers a top-up and nothing is sold.
    [Fact]
    public void MysteryShopSellsForDiamondsAndRefusesWithoutThem()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Diamond=40",
            "UPDATE Mystery SET InfoID=4, ItemID=4, Count=5, Buy=0 WHERE ID=1", "UPDATE Mystery SET InfoID=3, ItemID=101, Count=10, Buy=0 WHERE ID=2"))
        {
            string screen = game.Run(Game.Menu + "click MysteryBtn\nwait 1\nclick ItemList/#0\nwait 1\nclick buyBtn\nwait 2\ntree\n"
                + "click ItemList/#1\nwait 1\nclick buyBtn\nwait 1\ntree");
            Assert.Contains("GTextField itemName \"铁甲碎片\"", screen);
            Assert.Equal("30", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("5", game.Save("SELECT Count FROM EquipPiece WHERE ID=4"));
            Assert.Equal("1", game.Save("SELECT Buy FROM Mystery WHERE ID=1"));
            Assert.Contains("元宝不足\\n是否花费", screen);
            Assert.Equal("0", game.Save("SELECT Buy FROM Mystery WHERE ID=2"));
        }
    }

    // The third star of a won match raises the rank (stars back to 0); a lost match at 0 stars lowers it (2 stars);
    // the top rank keeps a third star, which a loss takes.
    [Fact]
    public void ThirdStarRaisesTheRankAndALossAtNoStarLowersIt()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='1,2'", "UPDATE Hero SET Lv=30"))
        {
            game.Run(Match);
            Assert.Equal("2,0", game.Save("SELECT Rank FROM Account"));
        }
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='10,0', HighestRank=10"))
        {
            Assert.Contains("GComponent AILosePanel", game.Run(Match + "tree"));
            Assert.Equal("9,2", game.Save("SELECT Rank FROM Account"));
        }
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='19,3', HighestRank=19"))
        {
            Assert.Contains("GComponent AILosePanel c1=3/4 c2=1/2", game.Run(Match + "tree"));
            Assert.Equal("19,2", game.Save("SELECT Rank FROM Account"));
        }
    }

    // An empty team cannot fight; a game quit once the enemy is found loses a star when it starts again.
    [Fact]
    public void EmptyTeamIsRefusedAndQuittingMidMatchCostsAStar()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Rank='3,0', HighestRank=3, Team='0,0,0,0,0,0'"))
        {
            string screen = game.Run(Arena + "click BattleBtn\nwait 1\ntree");
            Assert.Contains("至少上阵1个武将才能\\n参加战斗！", screen);
            Assert.DoesNotContain("ChooseEnemyPanel", screen);

            game.Exec("UPDATE Account SET Team='0,601,0,0,602,0'");
            game.Run(Arena + "click BattleBtn\nwait 8");
            Assert.Equal("3,0|1", game.Save("SELECT Rank||'|'||IsAIBattling FROM Account"));
            game.Run("wait 0.2");
            Assert.Equal("2,2|0", game.Save("SELECT Rank||'|'||IsAIBattling FROM Account"));
        }
    }

    // A refresh is free once a day, then costs 5 diamonds times the refreshes made (refused when short); it restocks
    // every item. The mystery shop counts the same way.
    [Fact]
    public void RefreshIsFreeOnceThenCostsFiveDiamondsPerRefreshMade()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Account SET Diamond=14", "UPDATE RankShop SET Buy=1"))
        {
            const string refresh = "click updateBtn\nwait 0.5\nclick YesBtn\nwait 1\n", close = "click YesBtn\nwait 0.5\n";
            string screen = game.Run(Arena + "click RankShopBtn\nwait 1\n" + refresh + close + refresh + close + refresh + "tree");
            Assert.Contains("元宝不足", screen);
            Assert.Equal("9|2", game.Save("SELECT Diamond||'|'||RankShopUpdate FROM Account"));
            Assert.Equal("0", game.Save("SELECT max(Buy) FROM RankShop"));

            game.Exec("UPDATE Account SET MysteryShopUpdate=1");
            game.Run(Game.Menu + "click MysteryBtn\nwait 1\n" + refresh + close);
            Assert.Equal("4|2", game.Save("SELECT Diamond||'|'||MysteryShopUpdate FROM Account"));
        }
    }

    // A mystery item whose hero is at full star is replaced on opening by a piece of another hero of the same
    // quality that is not (here the only one left).
    [Fact]
    public void MaxedMysteryPieceIsReplacedByOneOfTheSameQuality()
    {
        using (Game game = new Game().Played(Game.Today, "UPDATE Hero SET Star=5", "INSERT INTO Hero VALUES(604,1,5,0,'1,1,1,1,1,1','1,1,1,1,1,1')",
            "UPDATE Mystery SET InfoID=1, ItemID=601, Count=10, Buy=0 WHERE ID=1"))
        {
            game.Run(Game.Menu + "click MysteryBtn\nwait 1");
            Assert.Equal("1|603", game.Save("SELECT InfoID||'|'||ItemID FROM Mystery WHERE ID=1"));
        }
    }
}
