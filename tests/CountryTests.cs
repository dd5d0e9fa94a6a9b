// Home base, territory war and missions through the console, then the rules they rest on.
using System;
using Xunit;

public class CountryTests
{
    const string Enter = Game.Menu + "click CountryBtn\nwait 2\n";
    // The war map; a special event that may turn up is watched first.
    const string War = Enter + "click FightBtn\nwait 3\nclick YesBtn\nwait 10\n";
    const string Missions = Enter + "click SendBtn\nwait 1\n";

    static string Ago(double hours) { return DateTime.Now.AddHours(-hours).ToString(); }

    static int Int(Game game, string sql) { return (int)double.Parse(game.Save(sql), System.Globalization.CultureInfo.InvariantCulture); }

    // Sends the mission of that id with the first heroes of the picker; its list row is its index.
    static string Send(int row, int heroes)
    {
        string s = "click missionList/#" + row + "\nwait 1\n";
        for (int i = 0; i < heroes; i++)
        {
            s += "click heroicon" + (i + 1) + "\nwait 1\nclick heroList/#" + i + "\nwait 1\n";
        }
        return s + "tree\nclick SureBtn\nwait 1\ntree\n";
    }

    static int Row(Game game, int id) { return Int(game, "SELECT Inde FROM CountryMission WHERE ID=" + id) - 1; }

    [Fact]
    public void HomeBaseIsBuiltAtLevelOneAndItsGuideCollectsTheMines()
    {
        using (Game game = new Game().Played("UPDATE Account SET Guide='5,2,0,1,0,0,1,1,0,1'"))
        {
            string screen = game.Run(Enter + "tree\nclick NextBtn\nwait 1\nclick NextBtn\nwait 1\nclick NextBtn\nwait 1\ntree");
            Assert.Contains("GComponent CountryPanel \"主公府等级：1\"", screen);
            Assert.Contains("获得体力X30", screen);
            Assert.Equal("1", game.Save("SELECT Lv FROM Country"));
            Assert.Equal(3000, Int(game, "SELECT Coin FROM Account"));
            Assert.Equal(130, Int(game, "SELECT Power FROM Account"));
            Assert.Equal(0, Int(game, "SELECT CoinMineMemory FROM Country"));
        }
    }

    [Fact]
    public void MinesFillWithTimeUpToTheirCap()
    {
        using (Game game = new Game().Played())
        {
            game.Run(Enter);
            game.Exec("UPDATE Country SET CoinMineGetTime='" + Ago(1) + "',PowerMineGetTime='" + Ago(100) + "'");
            string screen = game.Run(Enter + "click MineBtn\nwait 1\ntree\nclick coinBtn\nwait 1\nclick powerBtn\nwait 1\ntree");
            // 600 coins and 60 stamina an hour at level 1, stamina kept at 30
            Assert.Contains("\"[color=#FFFFFF,#FFD500]600/3000[/color]\"", screen);
            Assert.Contains("\"[color=#FFFFFF,#FFD500]30/30[/color]\"", screen);
            Assert.Equal(600, Int(game, "SELECT Coin FROM Account"));
            Assert.Equal(130, Int(game, "SELECT Power FROM Account"));
        }
    }

    // One level-1 hero loses to a city's AI and robs nothing; the level-60 team (stronger than a level-3 city's AI) sacks
    // it, takes the coin the city showed (written in the fight record) and ends on the best-hero screen. Its exp raises
    // the home base: the level-up screens come after the battle, not under its screens, and OK walks them on to the war map.
    [Fact]
    public void WarCityIsSackedAndTheWinTakesItsCoin()
    {
        using (Game game = new Game().Played("UPDATE Account SET Team='0,601,0,0,0,0'"))
        {
            const string city = War + "click city1\nwait 0.5\nclick city1\nwait 1\ntree\nclick fightBtn\nwait 60\n";
            Assert.Contains("战斗失败", game.Run(city + "tree"));
            Assert.Null(game.Save("SELECT RobbedCoin FROM CountryFightRecord"));

            game.Exec("UPDATE Account SET Team='0,601,0,0,602,0'", "UPDATE Hero SET Lv=60", "UPDATE Country SET Exp=95");
            string ok = "key Return\nwait 1\n";
            string[] s = Game.Steps(game.Run(city + "click CloseBtn\nwait 1\nclick CloseBtn\nwait 1\nclick CloseBtn\nwait 1\ntree\nclick mark\n"
                + "click BackBtn\nwait 8\ntree\nclick mark\n" + ok + ok + ok + ok + "tree"));
            string screen = s[0];
            int robbed = Int(game, "SELECT RobbedCoin FROM CountryFightRecord");
            Assert.Contains("GTextField coinCount \"X" + robbed + "\"", screen);
            Assert.Contains("GComponent BestHeroPanel", screen);
            Assert.True(robbed > 0);
            Assert.Equal(robbed, Int(game, "SELECT Coin FROM Account"));
            Assert.Equal("1", game.Save("SELECT Bad FROM CountryFight WHERE City=1"));
            Assert.Equal("1", game.Save("SELECT COUNT(*) FROM CountryFight WHERE Bad=1"));
            Assert.Equal("0", game.Save("SELECT RecordType FROM CountryFightRecord"));

            Assert.DoesNotContain("LevelUpPanel", screen);
            Assert.Contains("GTextField lvAfter \"[color=#FFFFFF,#FFD500]等级 2[/color]\"\n    GComponent icon c1=0/3\n    GButton SureBtn \"确定\" [focus]", s[1]);
            Assert.DoesNotContain("UpRewardPanel", s[2]);
            Assert.DoesNotContain("LevelUpPanel", s[2]);
            // the war map's own special-event notice may come first
            Assert.Matches("city1 \"[^\"]+\" bad=1/2 \\[focus\\]|\"出现特殊事件\"\n    GButton YesBtn \"确定\" \\[focus\\]", s[2]);
            Assert.Equal("2", game.Save("SELECT Lv FROM Country"));
        }
    }

    [Fact]
    public void BoxOpensAtFiveSackedCitiesAndTheNextDayResetsTheWar()
    {
        using (Game game = new Game().Played())
        {
            game.Run(War);
            game.Exec("UPDATE CountryFight SET Bad=1 WHERE City<=4");
            string screen = game.Run(War + "tree");
            Assert.Contains("GTextField badNum \"4\"", screen);
            Assert.DoesNotContain("BoxPanel", screen);

            game.Exec("UPDATE CountryFight SET Bad=1 WHERE City<=5");
            screen = game.Run(Enter + "click FightBtn\nwait 3\ntree\nclick BoxBtn\nwait 5");
            Assert.Contains("GComponent BoxPanel c1=4/7", screen);
            Assert.Equal("1", game.Save("SELECT BoxIndex FROM Country"));
            Assert.Equal(5000, Int(game, "SELECT Coin FROM Account"));
            Assert.Equal(110, Int(game, "SELECT Power FROM Account"));

            game.Exec("UPDATE Account SET LoginDate='" + Ago(24) + "'");
            game.Run(Enter);
            Assert.Equal("0", game.Save("SELECT BoxIndex FROM Country"));
            Assert.Equal("0", game.Save("SELECT COUNT(*) FROM CountryFight WHERE Bad=1"));
            Assert.Equal("15", game.Save("SELECT COUNT(*) FROM CountryFight"));
        }
    }

    // The robbery report closes by back and the remote goes on to the history and its revenge.
    [Fact]
    public void AiRobsAShareOfTheStoresOnceInTwoHoursAndRevengeTakesItBack()
    {
        using (Game game = new Game().Played())
        {
            game.Run(War);
            game.Exec("UPDATE Country SET LastAiFightTime='" + Ago(3) + "',CoinMineMemory=3000,PowerMineMemory=30,Exp=95");
            string screen = game.Run(Enter + "wait 3\ntree\nkey Escape\nwait 1\nkey LeftArrow\nkey LeftArrow\nkey Return\nwait 1\nkey Return\nwait 3\ntree");
            int robbed = Int(game, "SELECT RobbedCoin FROM CountryFightRecord");
            Assert.Contains("GTextField coinCount \"X" + robbed + "\"", screen);
            // 10% to 15% against cities of higher level
            Assert.InRange(robbed, 300, 450);
            Assert.Equal(3000 - robbed, Int(game, "SELECT CoinMineMemory FROM Country"));
            Assert.Equal("2", game.Save("SELECT RecordType FROM CountryFightRecord"));
            Assert.Equal(robbed, Int(game, "SELECT Coin FROM Account"));
            // the revenge's exp raises the home base: its level-up screen under the rewards, the home base redrawn
            Assert.Contains("lvAfter \"[color=#FFFFFF,#FFD500]等级 2[/color]\"", screen);
            Assert.Contains("GTextField title \"主公府等级：2\"", screen);

            game.Run(Enter);
            Assert.Equal("1", game.Save("SELECT COUNT(*) FROM CountryFightRecord"));
        }
    }

    [Fact]
    public void MissionIsSentAndCollectedWhenItsTimeIsUpRaisingTheLevel()
    {
        using (Game game = new Game().Played())
        {
            game.Run(Missions);
            int row = Row(game, 1);
            string screen = game.Run(Missions + Send(row, 1));
            Assert.Contains("成功率：[color=#00FF00]高[/color]", screen);
            Assert.Equal("1", game.Save("SELECT HadGet FROM CountryMission WHERE ID=1"));

            game.Exec("UPDATE CountryMission SET BeginTime='" + Ago(0.6) + "' WHERE ID=1");
            game.Exec("UPDATE Country SET Exp=395");
            screen = game.Run(Missions + "tree\nclick missionList/#" + row + "\nwait 1\ntree\nclick YesBtn\nwait 3\ntree");
            Assert.Contains("GTextField time \"可领取\"", screen);
            Assert.Contains("任务成功！\\n边境安定", screen);
            Assert.Contains("lvAfter \"[color=#FFFFFF,#FFD500]等级 3[/color]\"", screen);
            Assert.Equal("0", game.Save("SELECT HadGet FROM CountryMission WHERE ID=1"));
            Assert.Equal(3000, Int(game, "SELECT Coin FROM Account"));
            // 395 + 20 exp: level 1 takes 100, level 2 takes 300; up rewards 100 + 150 diamonds
            Assert.Equal("3", game.Save("SELECT Lv FROM Country"));
            Assert.Equal("15", game.Save("SELECT Exp FROM Country"));
            Assert.Equal(250, Int(game, "SELECT Diamond FROM Account"));
        }
    }

    // The level-up screen, the buildings' and the reward screen close on OK and hand the remote back: back then leaves
    // the missions for the home base.
    [Fact]
    public void LevelUpScreensCloseAndTheRemoteGoesOn()
    {
        using (Game game = new Game().Played())
        {
            game.Run(Missions);
            game.Exec("UPDATE CountryMission SET HeroId='601,0,0,0',HadGet=1,BeginTime='" + Ago(1) + "' WHERE ID=1", "UPDATE Country SET Exp=95");
            string ok = "key Return\nwait 1\n";
            string screen = game.Run(Missions + "click missionList/#" + Row(game, 1) + "\nwait 1\nclick YesBtn\nwait 3\n"
                + ok + ok + ok + ok + ok + "key Escape\nwait 1\ntree");
            Assert.DoesNotContain("MissionPanel", screen);
            Assert.Contains("GButton SendBtn \"任务\" redpoint=0/2 [focus]", screen);
        }
    }

    [Fact]
    public void MissionWithoutItsCampIsRefusedAndALowPowerOneAsksFirst()
    {
        using (Game game = new Game().Played())
        {
            game.Run(Missions);
            string screen = game.Run(Missions + Send(Row(game, 3), 1) + "click YesBtn\nwait 1\nclick MissionDetailPanel/CloseBtn\nwait 1\n"
                + Send(Row(game, 2), 2) + "click YesBtn\nwait 1");
            Assert.Contains("需要2名吴国武将.", screen);
            Assert.Contains("战力未达到目标要求，有可能任务失败，是否继续?", screen);
            Assert.Equal("0", game.Save("SELECT HadGet FROM CountryMission WHERE ID=3"));
            Assert.Equal("1", game.Save("SELECT HadGet FROM CountryMission WHERE ID=2"));
        }
    }
}
