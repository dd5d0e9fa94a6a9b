// Battles (issue 8): every kind of battle from the program's start, decided by the two teams' numbers, with the
// result in the save; then the fight rules (damage, time-out, skills and buffs) in-process.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // A save past the tutorial guides (auto/speed unlocked) with the starting team (601, 602) and stage 1 won.
    static Game NewGame()
    {
        Game game = new Game();
        game.Run("wait 1");
        Exec(game, "UPDATE Account SET Guide='5,2,0,1,1,1,1,1,3,1', NickName='tester'", "INSERT INTO Level(ID,Star) VALUES(1,3)");
        return game;
    }

    static void Exec(Game game, params string[] sqls)
    {
        SQLiteDB db = new SQLiteDB();
        db.Open(Path.Combine(game.Data, "sgry", "savedata.db"));
        foreach (string sql in sqls)
        {
            SQLiteQuery q = new SQLiteQuery(db, sql);
            q.Step();
            q.Release();
        }
        db.Close();
    }

    const string Enter = "wait 1\nclick StartBtn\nwait 10\n";
    const string CloseRewards = "click CloseBtn\nwait 1\nclick CloseBtn\nwait 1\nclick CloseBtn\nwait 1\n";

    // J26: stage 2 (two level-2 heroes) beats the level-1 starting team and leaves no star; at level 20 the same
    // team wins it with 3 stars (nobody fell), gets its drops and ends on the best-hero screen.
    [Fact]
    public void StageIsWonOrLostByTheTeamsNumbersAndSavesItsStars()
    {
        using (Game game = NewGame())
        {
            const string stage = Enter + "click LevelBtn\nwait 3\nkey Return\nwait 1\nclick fightBtn\nwait 1\nclick fightbtn\nwait 60\n";
            string screen = game.Run(stage + "tree");
            Assert.Contains("战斗失败", screen);
            Assert.Null(game.Save("SELECT Star FROM Level WHERE ID=2"));

            Exec(game, "UPDATE Hero SET Lv=20");
            screen = game.Run(stage + CloseRewards + "tree");
            Assert.Contains("GComponent BestHeroPanel", screen);
            Assert.Equal("3", game.Save("SELECT Star FROM Level WHERE ID=2"));
            Assert.Equal("200", game.Save("SELECT Coin FROM Account"));
        }
    }

    // J30: one level-1 hero loses the arena match and a rank star; the level-30 team wins and gains one.
    [Fact]
    public void ArenaMatchMovesTheRankStarByTheResult()
    {
        using (Game game = NewGame())
        {
            const string match = Enter + "click ArenaBtn\nwait 3\nclick BattleBtn\nwait 80\n";
            Exec(game, "UPDATE Account SET Team='0,601,0,0,0,0', Rank='2,1', HighestRank=2");
            Assert.Contains("GComponent AILosePanel", game.Run(match + "tree"));
            Assert.Equal("2,0", game.Save("SELECT Rank FROM Account"));

            Exec(game, "UPDATE Account SET Team='0,601,0,0,602,0'", "UPDATE Hero SET Lv=30");
            Assert.Contains("GComponent AIWinPanel", game.Run(match + "tree"));
            Assert.Equal("2,1", game.Save("SELECT Rank FROM Account"));
        }
    }

    // J41: one level-1 hero loses to a city's AI and robs nothing; the level-30 team destroys it, robs its coin
    // (recorded in the fight record) and ends on the best-hero screen.
    [Fact]
    public void WarCityRobsCoinOnlyWhenWon()
    {
        using (Game game = NewGame())
        {
            const string city = Enter + "click CountryBtn\nwait 3\nclick FightBtn\nwait 5\nclick city1\nwait 1\nclick fightBtn\nwait 60\n";
            Exec(game, "UPDATE Account SET Team='0,601,0,0,0,0'");
            Assert.Contains("战斗失败", game.Run(city + "tree"));
            Assert.Null(game.Save("SELECT RobbedCoin FROM CountryFightRecord"));

            Exec(game, "UPDATE Account SET Team='0,601,0,0,602,0'", "UPDATE Hero SET Lv=30");
            string screen = game.Run(city + CloseRewards + "tree");
            Assert.Contains("GComponent BestHeroPanel", screen);
            string robbed = game.Save("SELECT RobbedCoin FROM CountryFightRecord");
            Assert.True(int.Parse(robbed) > 0);
            Assert.Equal(robbed, game.Save("SELECT Coin FROM Account"));
            Assert.Equal("1", game.Save("SELECT count(*) FROM CountryFight WHERE Bad=1"));
        }
    }

    static InProcess Fight(List<HeroIDLV> self, List<HeroIDLV> enemy, List<HeroIDLV> enemyspecial, Action<bool> end)
    {
        InProcess game = new InProcess();
        BattleManager.Dispose();
        BattleManager.GetInstance().Create(self, enemy, enemyspecial, end);
        BattleManager.GetInstance().CheckDialog();
        return game;
    }

    static List<HeroIDLV> Team(params HeroIDLV[] heros)
    {
        return new List<HeroIDLV>(heros);
    }

    // Damage: attack * percent / 100 reduced by 100 / (100 + defence) (normal attacks against defence, skills
    // against skill resistance), raised by attack buffs, halved by a 50 shield, 0 on an invincible target, plus
    // the attack's true damage.
    [Fact]
    public void DamageFollowsAttackDefenceAndBuffs()
    {
        Attribute a = new Attribute();
        a.Init(1000, 200, 0, 0, 1, 1.5f);
        Attribute b = new Attribute();
        b.Init(1000, 100, 100, 300, 1, 1.5f);
        Assert.Equal(100, Role.GetDamage(a, b, 100, false));
        Assert.Equal(75, Role.GetDamage(a, b, 150, true));
        Action undo = a.AddBuff(BuffType.ATTUP, 50);
        Assert.Equal(150, Role.GetDamage(a, b, 100, false));
        undo();
        b.AddBuff(BuffType.SHIELD, 50);
        Assert.Equal(50, Role.GetDamage(a, b, 100, false));
        a.AddBuff(BuffType.ATTLOSEHP, 10);
        Assert.Equal(70, Role.GetDamage(a, b, 100, false));
        b.AddBuff(BuffType.GOD, 0);
        Assert.Equal(0, Role.GetDamage(a, b, 100, false));
    }

    // A fight nobody finishes within the time limit is lost; a clearly stronger team wins, and the damage and kills
    // of each troop (soldiers included) count for its hero, best first.
    [Fact]
    public void StrongerTeamWinsAndATimeOutIsALoss()
    {
        bool? result = null;
        using (InProcess game = Fight(Team(new HeroIDLV(101, 30, 1)), Team(new HeroIDLV(601, 1, 1), new HeroIDLV(602, 1, 1)), new List<HeroIDLV>(), w => result = w))
        {
            game.Run("wait 60");
            Assert.True(result);
            List<Hero> heros = BattleManager.GetInstance().GetDpsHeroList();
            Assert.Equal(101, heros[0].info.id);
            Assert.Equal(TeamType.SELF, heros[0].teamtype);
            Assert.Equal(14, heros[0].attribute.defeat);
            Assert.True(heros[0].attribute.dps > heros[1].attribute.dps);
        }
        result = null;
        using (InProcess game = Fight(Team(new HeroIDLV(101, 30, 1)), Team(new HeroIDLV(409, 30, 1)), new List<HeroIDLV>(), w => result = w))
        {
            BattleManager.GetInstance().maxtime = 2;
            game.Run("wait 3");
            Assert.False(result);
            Assert.All(BattleManager.GetInstance().GetDpsHeroList(), h => Assert.False(h.IsDead()));
        }
    }

    // Skills: the cd skill of a 2-star hero (9001, +20% attack for the whole side for 5 s every 15 s) fires at its
    // cd and wears off; poison costs its share of life each second until cleansed; cleansing keeps good buffs.
    [Fact]
    public void CdSkillsAndBuffsTakeEffectAndWearOff()
    {
        using (InProcess game = Fight(Team(new HeroIDLV(101, 10, 2)), new List<HeroIDLV>(), Team(new HeroIDLV(0, 60, 1)), w => { }))
        {
            List<Hero> heros = BattleManager.GetInstance().GetDpsHeroList();
            Hero hero = heros.Find(h => h.teamtype == TeamType.SELF);
            Assert.Equal(0, hero.attribute.AttPer);
            game.Run("wait 15.2");
            Assert.Equal(20, hero.attribute.AttPer);
            game.Run("wait 5");
            Assert.Equal(0, hero.attribute.AttPer);

            int hp = hero.attribute.hp = hero.attribute.maxhp;
            hero.AddBuff(new SkillInfo { id = 1, bufftype = BuffType.POISON, buffvalue = 10, bufftime = 10 });
            hero.AddBuff(new SkillInfo { id = 2, bufftype = BuffType.DEFUP, buffvalue = 30, bufftime = 10 });
            game.Run("wait 1.1");
            Assert.True(hero.attribute.Poison);
            Assert.InRange(hero.attribute.hp, 0, hp - hp / 10);
            hero.AddBuff(new SkillInfo { id = 3, bufftype = BuffType.CLEARDEBUFF });
            Assert.False(hero.attribute.Poison);
            Assert.Equal(30, hero.attribute.DefPer);
        }
    }
}
