// Team, heroes, fixed equipment, divine weapons, special heroes, dictionary and bag, then the rules
// they rest on. The job tests play the program from the start screen on a save past the guides; the rule tests run
// the game in this process (InProcess, Game.cs) to read values a screen only shows in part.
using System.Collections.Generic;
using Xunit;

public class HeroTests
{
    const string Hero101 = "INSERT INTO Hero VALUES(101,1,1,0,'1,1,1,1,1,1','1,1,1,1,1,1')";

    // A hero goes into an empty slot and out again; the account's fight power follows.
    [Fact]
    public void TeamTakesAHeroInAndOutAndTheFightPowerFollows()
    {
        using (Game game = new Game().Played(Hero101))
        {
            string screen = game.Run(Game.Menu + "click TeamBtn\nwait 0.5\nclick TeamPanel/pos1\nwait 0.5\nclick ChooseHeroPanel/heroList/#0\nwait 3\ntree");
            Assert.Contains("fightpower \"1008\"", screen);
            Assert.Equal("101,601,0,0,602,0", game.Save("SELECT Team FROM Account"));
            screen = game.Run(Game.Menu + "click TeamBtn\nwait 0.5\nclick TeamPanel/pos1\nwait 0.5\nclick Down\nwait 0.5\ntree");
            Assert.Contains("fightpower \"580\"", screen);
            Assert.Equal("0,601,0,0,602,0", game.Save("SELECT Team FROM Account"));
        }
    }

    // The hero screen shows the chosen hero, his skills and talents with their unlock star and level; an
    // empty training slot picks a hero who then trains 20 levels.
    [Fact]
    public void HeroScreenShowsTheHeroAndTrainingTakesAHero()
    {
        using (Game game = new Game().Played(Hero101, "INSERT INTO Train VALUES(1,0,'0',0,0)"))
        {
            string screen = game.Run(Game.Menu + "click HeroBtn\nwait 0.5\nclick HeroPanel/heroList/#2\nwait 0.5\ntree\nclick HeroPanel/CloseBtn\nwait 0.5\n"
                + "click TrainBtn\nwait 0.5\nclick TrainPanel/pos1\nwait 0.5\nclick ChooseHeroPanel/heroList/#0\nwait 0.5\ntree");
            Assert.Contains("Name \"关羽\"", screen);
            Assert.Contains("skill2 \"鼓舞\" quality=3/4 lock=1/2", screen);
            Assert.Contains("lv \"(2星解锁)\"", screen);
            Assert.Contains("lv \"(10级解锁)\"", screen);
            Assert.Contains("fightpower \"战斗力：428\"", screen);
            Assert.Contains("lv \"LV.1→LV.21\"", screen);
            Assert.Equal("21", game.Save("SELECT TargetLv FROM Train"));
        }
    }

    // A new save opens its training slots; a hero trains 20 levels, refused before the time, granted after it.
    [Fact]
    public void TrainingSlotOpensOnANewSaveAndTrainsAHeroOverTime()
    {
        using (Game game = new Game().Played())
        {
            string screen = game.Run(Game.Menu + "click TrainBtn\nwait 0.5\nclick TrainPanel/pos1\nwait 0.5\nclick ChooseHeroPanel/heroList/#0\nwait 0.5\n"
                + "click TrainDetailPanel/getBtn\nwait 0.5\ntree");
            Assert.Contains("训练尚未完成", screen);
            Assert.Equal("1", game.Save("SELECT Lv FROM Hero WHERE ID=601"));
            game.Exec("UPDATE Train SET TrainTime='" + System.DateTime.Now.AddHours(-6) + "' WHERE ID=1");
            game.Run(Game.Menu + "click TrainBtn\nwait 0.5\nclick TrainPanel/pos1\nwait 0.5\nclick TrainDetailPanel/getBtn\nwait 3");
            Assert.Equal("21", game.Save("SELECT Lv FROM Hero WHERE ID=601"));
        }
    }

    // A tapped hero takes the remote's focus, so he stays chosen after a sub-panel closes.
    [Fact]
    public void TappedHeroStaysChosenAfterASubPanelCloses()
    {
        using (Game game = new Game().Played(Hero101))
        {
            string screen = game.Run(Game.Menu + "click HeroBtn\nwait 0.5\nclick HeroPanel/heroList/#2\nwait 0.5\nclick HeroPanel/fixedequip1\nwait 0.5\n"
                + "click FixedEquipPanel/CloseBtn\nwait 0.5\ntree");
            Assert.Contains("Name \"关羽\"", screen);
        }
    }

    // A fixed item levels up for its price in coins; without the coins it is refused.
    [Fact]
    public void FixedEquipLevelsForCoinsAndIsRefusedWithout()
    {
        using (Game game = new Game().Played("UPDATE Account SET Coin=200"))
        {
            string screen = game.Run(Game.Menu + "click HeroBtn\nwait 0.5\nclick HeroPanel/fixedequip1\nwait 0.5\nclick FixedEquipPanel/button\nwait 3\n"
                + "click FixedEquipPanel/button\nwait 0.5\ntree");
            Assert.Equal("80", game.Save("SELECT Coin FROM Account"));
            Assert.Equal("2,1,1,1,1,1", game.Save("SELECT FixedEquipLv FROM Hero WHERE ID=601"));
            Assert.Contains("铜钱不足", screen);
        }
    }

    // A divine weapon is worn from the change list, then levels up with its material.
    [Fact]
    public void WeaponIsWornAndLevelsWithMaterial()
    {
        using (Game game = new Game().Played("INSERT INTO Equip VALUES(1,1,1,0)", "INSERT INTO Metiarial VALUES(1,5)"))
        {
            game.Run(Game.Menu + "click HeroBtn\nwait 0.5\nclick HeroPanel/changeBtn\nwait 0.5\nclick ChangeEquipPanel/itemList/#0\nwait 1\n"
                + "click HeroPanel/equipBtn\nwait 0.5\nclick EquipPanel/button\nwait 4");
            Assert.Equal("601", game.Save("SELECT Host FROM Equip"));
            Assert.Equal("2", game.Save("SELECT Lv FROM Equip"));
            Assert.Equal("4", game.Save("SELECT Count FROM Metiarial"));
        }
    }

    // The free special hero unlocks, then a level costs its coins.
    [Fact]
    public void SpecialHeroUnlocksAndLevels()
    {
        using (Game game = new Game().Played("UPDATE Account SET Coin=600", "INSERT INTO Level VALUES(9,3,0)"))
        {
            game.Run(Game.Menu + "click SpecialBtn\nwait 1\nclick hero2/buttonBg\nwait 0.5\nclick UnlockHeroPanel/button\nwait 0.5\nclick hero2/buttonBg\nwait 3");
            Assert.Equal("2", game.Save("SELECT Lv FROM SpecialHero WHERE ID=2"));
            Assert.Equal("100", game.Save("SELECT Coin FROM Account"));
        }
    }

    // The main menu's siege-engine button refuses with the unlock tip before 1-9 is cleared and opens after.
    [Fact]
    public void SiegeButtonRefusesBeforeOneNineAndOpensAfter()
    {
        using (Game game = new Game().Played())
        {
            string screen = game.Run(Game.Menu + "click SpecialBtn\nwait 1\ntree");
            Assert.Contains("通关1-9后开启攻城器械", screen);
            Assert.DoesNotContain("SpecialHeroPanel", screen);
            game.Exec("INSERT INTO Level VALUES(9,3,0)");
            Assert.Contains("GComponent SpecialHeroPanel", game.Run(Game.Menu + "click SpecialBtn\nwait 1\ntree"));
        }
    }

    // The dictionary lists a faction's heroes, owned ones marked.
    [Fact]
    public void DictionaryMarksTheOwnedHeroes()
    {
        using (Game game = new Game().Played())
        {
            string screen = game.Run(Game.Menu + "click DicBtn\nwait 0.5\nclick dicContent/shu\nwait 0.5\ntree");
            Assert.Contains("\"关羽\" c3=1/2", screen);
            Assert.Contains("\"周仓\" c3=0/2", screen);
        }
    }

    // A chest from the bag opens into coins; a step stone no cart needs any more sells for its price.
    [Fact]
    public void BagOpensAChestAndSellsAMaterial()
    {
        using (Game game = new Game().Played("INSERT INTO Chest VALUES(1,1)", "INSERT INTO Metiarial VALUES(22,3)",
                "INSERT INTO SpecialHero VALUES(1,2,10,1)", "INSERT INTO SpecialHero VALUES(2,2,10,1)", "INSERT INTO SpecialHero VALUES(3,2,10,1)"))
        {
            game.Run(Game.Menu + "click BagBtn\nwait 0.5\nclick BagPanel/itemList/#0\nwait 0.5\nclick saleBtn\nwait 2\nclick OneItemPanel/CloseBtn\nwait 1\n"
                + "click BagPanel/itemList/#0\nwait 0.5\nclick saleBtn\nwait 0.5\nclick YesBtn\nwait 0.5");
            Assert.Equal("0", game.Save("SELECT Count FROM Chest"));
            Assert.Equal("0", game.Save("SELECT Count FROM Metiarial"));
            int coin = int.Parse(game.Save("SELECT Coin FROM Account"));
            Assert.InRange(coin, 2900, 5900);
        }
    }

    // An own hero sums base + per level + star step, fixed equipment (level and tier), weapon and opened talents, then
    // adds its active fates' percents summed per type; an enemy counts only the fixed-equipment levels it is given.
    [Fact]
    public void HeroAttributeSumsItsPartsAndTheFatesPercents()
    {
        using (InProcess game = new InProcess())
        {
            GameManager gm = GameManager.GetInstance();
            SaveData save = GameManager.savedata;
            save.GetHeroByID(101);
            save.UpToLvHeroSave(101, 11);
            save.GetHeroSave(101).star = 2;
            save.AddFixedEquipLv(101, 1, 11);
            save.AddFixedEquipStar(101, 1);
            save.AddEquipById(1);
            save.WearEquipToHeroPos(101, 1);
            Attribute a = gm.GetHeroAttribute(101);
            Assert.Equal(new[] { 3388, 469, 142, 94, 1043, 2 }, new[] { a.maxhp, a.att, a.def, a.def2, a.fightpower, a.skillist.Count });
            save.GetHeroByID(108);
            Assert.Equal(510, gm.GetHeroAttribute(save.GetHeroSave(101)).att);
            Assert.Equal(3168, gm.GetHeroAttribute(101, 11, 2, true, null, 5).maxhp);
            a = gm.GetHeroAttribute(101, 11, 2, false, new List<int> { 12, 1, 1, 1, 1, 1 });
            Assert.Equal(new[] { 2480, 288, 112, 94, 742 }, new[] { a.maxhp, a.att, a.def, a.def2, a.fightpower });
            Assert.Equal(new[] { 290f, 290f, 1450f }, new[] { gm.GetSpecialHeroAtt(10, 2, false), gm.GetSpecialHeroAtt(10, 1, true), gm.GetSpecialPower(10, 2) });
        }
    }

    // A fixed item at a tenth level needs its tier's material to star up (short: the where-to-get panel, nothing
    // spent); the jump to the next tenth costs the sum of the level prices; level 50 is the top.
    [Fact]
    public void FixedEquipStarsUpWithMaterialJumpsForTheSumAndStopsAt50()
    {
        using (InProcess game = new InProcess())
        {
            SaveData save = GameManager.savedata;
            save.SetGuide(0, 5);
            save.AddCoin(100000);
            save.AddFixedEquipLv(601, 1, 9);
            FairyGUI.UIPackage.AddPackage("ui/hero");
            HeroSave hero = save.GetHeroSave(601);
            FixedEquipPanel.GetInstance().Refresh(GameManager.localdata.GetFixedEquip(1), hero, 0);
            Assert.Contains("FixedEquipPanel \"铁兵器\" c1=0/6 c2=2/5", game.Run("wait 0.5\ntree"));
            Assert.Contains("GComponent QuickGetPanel", game.Run("click FixedEquipPanel/button\nwait 0.5\ntree"));
            Assert.Equal(1, hero.fixedequipsteplist[0]);
            save.AddMaterialById(1, 6);
            FixedEquipPanel.GetInstance().Refresh(GameManager.localdata.GetFixedEquip(1), hero, 0);
            game.Run("wait 0.5\nclick FixedEquipPanel/button\nwait 3");
            Assert.Equal("2,1", hero.fixedequipsteplist[0] + "," + save.GetMaterialSave(1).count);
            Assert.Equal(3900, GameManager.GetInstance().GetFixedEquipAddLevel(10, Quality.Blue).toMaxCoin);
            game.Run("click FixedEquipPanel/buttonSuper\nwait 3");
            Assert.Equal("20,96100", hero.fixedequiplvlist[0] + "," + save.account.coin);
            save.AddFixedEquipLv(601, 1, 29);
            game.Run("click FixedEquipPanel/button\nwait 3");
            Assert.Equal("50,95020", hero.fixedequiplvlist[0] + "," + save.account.coin);
            Assert.Contains("已升至满级！", game.Run("click FixedEquipPanel/button\nwait 0.5\ntree"));
            Assert.Equal(50, hero.fixedequiplvlist[0]);
        }
    }

    // Special hero 1 unlocks for 200 diamonds (refused when short), hero 2 for free; a level costs lvUpPrice[lv-1]
    // coins; level 10 needs ten step stones to step up; level 30 is the top.
    [Fact]
    public void SpecialHeroUnlockPriceStepUpAndLevelCap()
    {
        using (InProcess game = new InProcess())
        {
            SaveData save = GameManager.savedata;
            save.SetGuide(1, 2);
            save.AddDiamond(100);
            save.AddCoin(1000);
            SpecialHeroPanel.GetInstance().Open();
            game.Run("wait 0.5\nclick hero1/buttonBg\nwait 0.5\nclick YesBtn\nwait 0.5\nclick NoBtn\nwait 0.5");
            Assert.Null(save.GetSpecialHeroSave(1));
            string screen = game.Run("click hero2/buttonBg\nwait 0.5\nclick UnlockHeroPanel/button\nwait 0.5\nclick hero2/buttonBg\nwait 3\ntree");
            Assert.Equal("2,1,100,500", save.GetSpecialHeroSave(2).lv + "," + save.GetSpecialHeroSave(2).step + "," + save.account.diamond + "," + save.account.coin);
            Assert.Contains("fightpower \"330\"", screen);
            for (int i = 2; i < 10; i++)
            {
                save.UpToLvSpecialHeroSave(2);
            }
            SpecialHeroPanel.GetInstance().RefreshAll();
            Assert.Contains("attackTextAfter \"290\"", game.Run("click hero2/buttonBg\nwait 0.5\nclick SpecialHeroStepPanel/button\nwait 0.5\ntree"));
            Assert.Equal(1, save.GetSpecialHeroSave(2).step);
            save.AddMaterialById(22, 10);
            game.Run("click NoticePanel/notice/YesBtn\nwait 0.5\nclick SpecialHeroStepPanel/button\nwait 3");
            Assert.Equal("2,0", save.GetSpecialHeroSave(2).step + "," + save.GetMaterialSave(22).count);
            for (int i = 10; i < 30; i++)
            {
                save.UpToLvSpecialHeroSave(2);
            }
            SpecialHeroPanel.GetInstance().RefreshAll();
            Assert.Contains("已升至满级！", game.Run("click hero2/buttonBg\nwait 0.5\ntree"));
            Assert.Equal(30, save.GetSpecialHeroSave(2).lv);
        }
    }

    // The dictionary counts owned usable heroes against all of them (no siege carts); the team button's red point
    // lights for a free hero and an empty slot, or for an unlocked cart left off the field.
    [Fact]
    public void DictionaryCountsAndTeamRedPoint()
    {
        using (InProcess game = new InProcess())
        {
            GameManager gm = GameManager.GetInstance();
            SaveData save = GameManager.savedata;
            save.SetGuide(0, 5);
            Assert.Equal("2/9", gm.GetDicHave() + "/" + gm.GetDicAll());
            Assert.False(gm.GetTeamRedPoint());
            save.GetHeroByID(101);
            Assert.Equal(3, gm.GetDicHave());
            Assert.True(gm.GetTeamRedPoint());
            save.SetHeroOn(101, false);
            Assert.False(gm.CheckCanUpHero() || gm.GetTeamRedPoint());
            save.SetGuide(1, 1);
            save.AddSpecialHero(1);
            Assert.False(gm.GetTeamRedPoint());
            save.SetSpecialHeroOn(1, false);
            Assert.True(gm.GetTeamRedPoint());
        }
    }
}
