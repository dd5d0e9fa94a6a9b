// Battles: a stage fight from the program's start lost by the weaker team (the wins are the jobs' tests in
// LevelTests, ArenaTests and CountryTests); then the fight rules (damage, time-out, skills and buffs) in-process.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // Stage 2 (two level-2 heroes) beats one level-1 hero of the starting team (both of them win now and then): the
    // battle ends lost and the stage keeps no star.
    [Fact]
    public void StageIsLostByTheWeakerTeamAndKeepsNoStar()
    {
        using (Game game = new Game().Played("INSERT INTO Level(ID,Star) VALUES(1,3)", "UPDATE Account SET Team='0,601,0,0,0,0'"))
        {
            string screen = game.Run(Game.Menu + "click LevelBtn\nwait 3\nkey Return\nwait 1\nclick fightBtn\nwait 1\nclick fightbtn\nwait 60\ntree");
            Assert.Contains("战斗失败", screen);
            Assert.Null(game.Save("SELECT Star FROM Level WHERE ID=2"));
        }
    }

    // The first start's story battle (skipped to with back held): once the loading screen has brought the battle in,
    // the scene's music source plays bg_battle again, not left paused by the loading screen.
    [Fact]
    public void BattleMusicPlaysOnceTheLoadingScreenHasBroughtTheBattleIn()
    {
        using (InProcess game = new InProcess())
        {
            string screen = game.Run(InProcess.StoryBattle + "wait 7\ntree");
            AudioSource music = AudioManager.GetInstance().GetComponent<AudioSource>();
            Assert.Contains("GComponent BattlePanel", screen);
            Assert.Equal("bg_battle", music.clip.name);
            Assert.True(music.playing);
            Assert.False(music.paused);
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
