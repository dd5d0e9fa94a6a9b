// Campaign and daily levels: the chapter map, the stage detail and its sweep, the battle preview and the
// daily levels from the main menu, with the result in the save; then the rules they rest on (attempts, stamina,
// locks, star boxes, daily difficulties).
using Xunit;

public class LevelTests
{
    const string Map = Game.Menu + "click LevelBtn\nwait 3\n";
    // 0.8 s: a fight started from here begins in the frame of the main menu's once-a-second refresh
    const string Daily = Game.Menu + "click ContinueBtn\nwait 0.8\nclick DailyBtn\nwait 1\n";
    const string Stage1 = "click ChooseLevelPanel/cha2/level1\nwait 0.5\n";

    // A locked stage says so; stage 1 is won with the starting team, its stars and drops land (the first clear
    // takes no attempt), the best hero is shown, and the map comes back with stage 2 open and chosen.
    [Fact]
    public void FirstStageIsWonAndOpensTheNext()
    {
        using (Game game = new Game().Played(Game.Today))
        {
            string[] s = Game.Steps(game.Run(Map + "click ChooseLevelPanel/cha2/level2\nwait 0.5\ntree\nclick YesBtn\nwait 0.5\nclick mark\n"
                + Stage1 + "click fightBtn\nwait 0.5\nclick fightbtn\nwait 40\n"
                + "click CloseBtn\nwait 1\nclick CloseBtn\nwait 1\ntree\nclick mark\nclick BackBtn\nwait 6\ntree"));
            Assert.Contains("\"1-2未解锁\"", s[0]);
            Assert.DoesNotContain("LevelDetailPanel", s[0]);
            Assert.Equal("3", game.Save("SELECT Star FROM Level WHERE ID=1"));
            Assert.Equal("0", game.Save("SELECT ChallengeTimes FROM Level WHERE ID=1"));
            Assert.Equal("100", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("94", game.Save("SELECT Power FROM Account"));
            Assert.Contains("GComponent BestHeroPanel", s[1]);
            Assert.Contains("GComponent level2 star=0/4 lock=0/2 [focus]\n      GGraph graph\n      GImage new", s[2]);
        }
    }

    // The preview shows both teams and their powers; the fight takes a small stage's stamina and, on a stage
    // already won, one of today's attempts.
    [Fact]
    public void PreviewShowsBothTeamsAndTheFightTakesStaminaAndAnAttempt()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3)"))
        {
            string screen = game.Run(Map + Stage1 + "click fightBtn\nwait 0.5\ntree\nclick fightbtn\nwait 1");
            Assert.Matches("SelfName \".*曹操.*\"\n  GTextField EnemyName \".*1-1.*\"\n  GTextField powerself \"[1-9]\\d*\"\n  GTextField powerenemy \"[1-9]\\d*\"", screen);
            Assert.Matches("GList self\n(.*\n)*.*\"周仓\"(.*\n)*.*\"廖化\"(.*\n)*  GList enemy\n    GComponent #0 \"周仓\"", screen);
            Assert.Equal("94", game.Save("SELECT Power FROM Account"));
            Assert.Equal("1", game.Save("SELECT ChallengeTimes FROM Level WHERE ID=1"));
        }
    }

    // Sweep: a three-star stage gives one run's drops at once, uses a free sweep instead of stamina and takes an
    // attempt; closing says how many free sweeps are left.
    [Fact]
    public void SweepOfAThreeStarStageGrantsItsRewards()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3)"))
        {
            string screen = game.Run(Map + Stage1 + "click mopUpBtn\nwait 1\ntree\nclick OneItemPanel/CloseBtn\nwait 1\nclick MopUpPanel/CloseBtn\nwait 1\ntree");
            Assert.Contains("GComponent MopUpPanel", screen);
            Assert.Contains("剩余免费扫荡次数：9", screen);
            Assert.Equal("100", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("9", game.Save("SELECT FreeMopUpCount FROM Account"));
            Assert.Equal("100", game.Save("SELECT Power FROM Account"));
            Assert.Equal("1", game.Save("SELECT ChallengeTimes FROM Level WHERE ID=1"));
        }
    }

    // The daily levels open once stage 3 is won; the easy tier of the first scene is fought through the stage
    // detail and the preview, which takes one of the scene's attempts and its stamina.
    [Fact]
    public void DailyLevelTakesAnAttempt()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3),(2,3),(3,3)"))
        {
            string screen = game.Run(Daily + "click DailyLevelPanel/level1\nwait 0.5\nclick DailyLevelDetailPanel/levelList/#0\nwait 0.5\ntree\n"
                + "click fightBtn\nwait 0.5\nclick fightbtn\nwait 1");
            Assert.Contains("GComponent LevelDetailPanel \"铜钱试炼·简单\"", screen);
            Assert.Contains("challengeTimes \"今日剩余次数：3/3\"", screen);
            Assert.Equal("1", game.Save("SELECT ChallengeTimes FROM DailyScene WHERE ID=1001"));
            Assert.Equal("90", game.Save("SELECT Power FROM Account"));
        }
    }

    // A daily scene fought before today: the next fight and a sweep of it each count and pay out (the scene's row is
    // updated, and the save stays writable after it); the main menu is not refreshed once the fight has disposed it.
    [Fact]
    public void DailySceneFoughtAgainAndSweptPaysOut()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3),(2,3),(3,3)", "INSERT INTO DailyLevel(ID,Star) VALUES(1001,3)",
            "INSERT INTO DailyScene(ID,ChallengeTimes) VALUES(1001,1)", "UPDATE Hero SET Lv=30"))
        {
            string screen = game.Run(Daily + "click DailyLevelPanel/level1\nwait 0.5\nclick DailyLevelDetailPanel/levelList/#0\nwait 0.5\nclick fightBtn\nwait 0.5\nclick fightbtn\nwait 40\n"
                + "click CloseBtn\nwait 1\nclick BackBtn\nwait 6\nclick DailyLevelDetailPanel/levelList/#0\nwait 0.5\nclick mopUpBtn\nwait 1\ntree");
            Assert.DoesNotContain("locked", game.Log);
            Assert.DoesNotContain("Exception", game.Log);
            // the scene list and the tier list under the sweep show no attempt left either
            Assert.Contains("GTextField challengeTimes \"今日挑战次数：0/3\"", screen);
            Assert.DoesNotContain("今日剩余次数", screen);
            Assert.Equal("6000", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("90", game.Save("SELECT Power FROM Account"));
            Assert.Equal("9", game.Save("SELECT FreeMopUpCount FROM Account"));
            Assert.Equal("3", game.Save("SELECT ChallengeTimes FROM DailyScene WHERE ID=1001"));
        }
    }

    // Attempts and stamina: a stage with today's attempts used is refused for fight and sweep; with too little
    // stamina a fight and a sweep without free sweeps are refused; a sweep needs three stars. Nothing is taken.
    [Fact]
    public void StagesAreRefusedWithoutAttemptsStaminaOrThreeStars()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star,ChallengeTimes) VALUES(1,3,3),(2,3,0)", "UPDATE Account SET Power=3, FreeMopUpCount=0"))
        {
            string[] s = Game.Steps(game.Run(Map + Stage1 + "click fightBtn\nwait 0.5\ntree\nclick YesBtn\nwait 0.5\nclick mark\n"
                + "click mopUpBtn\nwait 0.5\ntree\nclick YesBtn\nwait 0.5\nclick LevelDetailPanel/CloseBtn\nwait 0.5\nclick mark\n"
                + "click ChooseLevelPanel/cha2/level2\nwait 0.5\nclick fightBtn\nwait 0.5\ntree\nclick YesBtn\nwait 0.5\nclick mark\n"
                + "click mopUpBtn\nwait 0.5\ntree\nclick YesBtn\nwait 0.5\nclick LevelDetailPanel/CloseBtn\nwait 0.5\nclick mark\n"
                + "click ChooseLevelPanel/cha2/level3\nwait 0.5\nclick mopUpBtn\nwait 0.5\ntree"));
            Assert.Contains("content \"今日次数已用完\"", s[0]);
            Assert.Contains("content \"今日次数已用完\"", s[1]);
            Assert.Contains("content \"体力不足\"", s[2]);
            Assert.Contains("content \"体力不足\"", s[3]);
            Assert.Contains("content \"三星通关后才能扫荡\"", s[4]);
            Assert.DoesNotContain("BattlePreviewPanel", string.Concat(s));
            Assert.DoesNotContain("MopUpPanel", string.Concat(s));
            Assert.Equal("3", game.Save("SELECT Power FROM Account"));
            Assert.Equal("0", game.Save("SELECT ChallengeTimes FROM Level WHERE ID=2"));
        }
    }

    // Star boxes: two stars on the chapter's big stages open nothing; three offer the first box and only it: once it
    // is opened and marked, the remote's OK closes it and no other follows.
    [Fact]
    public void ThreeStarsOpenTheChapterBox()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3),(2,3),(3,2)"))
        {
            string screen = game.Run(Map + "tree");
            Assert.Contains("hasStar \"2\"", screen);
            Assert.DoesNotContain("BoxPanel", screen);

            game.Exec("UPDATE Level SET Star=3 WHERE ID=3");
            string[] s = Game.Steps(game.Run(Map + "tree\nclick BoxBtn\nwait 3\nclick mark\nkey Return\nwait 1\ntree"));
            Assert.Contains("GComponent BoxPanel c1=1/", s[0]);
            Assert.Contains("GComponent ChooseLevelPanel", s[1]);
            Assert.DoesNotContain("BoxPanel", s[1]);
            Assert.Equal("1", game.Save("SELECT BoxRewardStat FROM Mapscene WHERE ID=1"));
        }
    }

    // Daily tiers: the tier after a starred one is open and chosen, the next stays locked and out of the remote's
    // reach; a scene with today's attempts used shows 0 left and is refused.
    [Fact]
    public void DailyTiersOpenByTheStarBeforeThemAndAttemptsEndForTheDay()
    {
        using (Game game = new Game().Played(Game.Today, "INSERT INTO Level(ID,Star) VALUES(1,3),(2,3),(3,3)", "INSERT INTO DailyLevel(ID,Star) VALUES(1001,1)",
            "INSERT INTO DailyScene(ID,ChallengeTimes) VALUES(1002,3)"))
        {
            string[] s = Game.Steps(game.Run(Daily + "click DailyLevelPanel/level1\nwait 0.5\nkey RightArrow\nwait 0.2\ntree\nclick mark\n"
                + "click DailyLevelDetailPanel/CloseBtn\nwait 0.5\nclick DailyLevelPanel/level2\nwait 0.5\ntree"));
            Assert.Contains("GComponent #0 c1=0/2\n", s[0]);
            Assert.Contains("GComponent #1 c1=0/2 [focus]", s[0]);
            Assert.Contains("GComponent #2 c1=1/2\n", s[0]);
            Assert.Contains("challengeTimes \"今日挑战次数：0/3\"", s[1]);
            Assert.Contains("content \"今日次数已用完\"", s[1]);
            Assert.DoesNotContain("DailyLevelDetailPanel", s[1]);
        }
    }
}
