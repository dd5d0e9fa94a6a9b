// Shop, order recovery, mail, gift codes and the flash-sale hero.
// Most tests drive the program through the console; the pay stand-in can only be switched to paid from this
// process, so those few run the game here (InProcess, Game.cs).
extern alias server;
using System;
using System.Linq;
using GSDKUnityLib;
using GSDKUnityLib.Pay;
using GSDKUnityLib.Pay.CheckOrder;
using Xunit;
using Stub = server::StubServer;

public class ShopTests
{
    // A pack bought from the main menu's shop ends unpaid: the pay code's failure, no diamonds, no payment.
    [Fact]
    public void PurchaseFromTheShopEndsUnpaid()
    {
        using (Game game = new Game().Played())
        {
            string screen = game.Run(Game.Menu + "click ShopBtn\nwait 1\nclick button1\nwait 0.5\ntree\nclick YesBtn\nwait 1");
            Assert.Contains("是否花费5元购买", screen);
            Assert.Contains("支付失败~~", game.Log);
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.Contains("\"pay\":0,", game.Save("SELECT Action FROM Account"));
        }
    }

    // The mailbox lists the server's mails; OK opens the focused one and claims its reward, which the server
    // then holds as received.
    [Fact]
    public void MailboxOpensAMailAndClaimsItsReward()
    {
        using (Online online = new Online(d =>
        {
            d.maxCharacters = 1;
            d.accounts.Add(Online.Account("P_tester", 1));
            d.accounts[0].characters[0].mails.Add(new Stub.Mail { id = 1, title = "补偿", content = "请收下", award = "[{\"Type\":2,\"Count\":50}]" });
            d.accounts[0].characters[0].mails.Add(new Stub.Mail { id = 2, title = "公告", content = "无奖励", award = "[]" });
        }))
        using (Game game = online.Game().Played())
        {
            string screen = game.Run("wait 1\nkey LeftArrow\nkey Return\nwait 8\nclick MailBtn\nwait 1\ntree\nkey Return\nwait 1\nkey Return\nwait 1\ntree", "--online");
            Assert.Contains("邮件数:2", screen);
            Assert.Contains("GButton #0 \"补偿\" c2=0/2 c3=0/2 [focus]", screen);
            Assert.Contains("GComponent MailDetailPanel \"补偿\" c1=1/3", screen);
            Assert.Contains("diamond \"50\"", screen);
            Assert.Equal(new[] { 2, 0 }, online.Data.accounts[0].characters[0].mails.Select(m => m.status));
        }
    }

    // On a channel with local gift codes, a code grants its coins once, then is refused; a wrong code is refused.
    [Fact]
    public void LocalGiftCodeGrantsItsCoinsOnce()
    {
        using (Game game = new Game().Played())
        {
            game.Env["GAME_CHANNEL"] = "HebeGameTV";
            const string code = "type scaler/giftLeft/input/title {0}\nclick Button\nwait 1\n";
            string screen = game.Run(Game.Menu + "click GiftBtn\nwait 1\n" + string.Format(code, "C001") + "tree\nclick OneItemPanel/CloseBtn\nwait 1\n"
                + string.Format(code, "C001") + "tree\nclick YesBtn\nwait 1\n" + string.Format(code, "C999") + "tree");
            Assert.Contains("铜钱X100000", screen);
            Assert.Equal(2, screen.Split("content \"礼包码不正确\"").Length - 1);
            Assert.Equal("100000", game.Save("SELECT Coin FROM Account"));
        }
    }

    // Online: a code of the gift-code service is granted once; the second time the service says it is used.
    [Fact]
    public void OnlineGiftCodeIsGrantedOnce()
    {
        using (Online online = new Online(d => d.giftcodes.Add(new Stub.GiftCode { code = "GIFT100", type = 2, num = 100, name = "元宝" })))
        using (Game game = online.Game().Played())
        {
            const string code = "type scaler/giftLeft/input/title GIFT100\nclick Button\nwait 1\n";
            string screen = game.Run(Game.Menu + "click GiftBtn\nwait 1\n" + code + "click OneItemPanel/CloseBtn\nwait 1\n" + code + "tree");
            Assert.Contains("content \"礼包码已使用\"", screen);
            Assert.Equal("100", game.Save("SELECT Diamond FROM Account"));
            Assert.True(online.Data.giftcodes.Single().used);
        }
    }

    // The pushed hero shows on the main menu; without 180 diamonds the buy asks to top up (and that purchase
    // ends unpaid); with them it takes 180 and grants the hero, and the offer is gone.
    [Fact]
    public void FlashSaleHeroIsBoughtWithEnoughDiamondsOnly()
    {
        using (Game game = new Game().Played())
        {
            game.Run(Game.Menu);
            game.Exec("UPDATE Account SET Action=json_set(Action,'$.heroID',601,'$.canshow',0,'$.sendherocount',1,'$.sendherodate','" + DateTime.Now + "')");
            const string buy = "click SendHeroBtn\nwait 1\nclick buyBtn\nwait 1\ntree\n";
            string screen = game.Run(Game.Menu + buy + "click YesBtn\nwait 1");
            Assert.Contains("GButton SendHeroBtn \"29:", screen);
            Assert.Contains("元宝不足\\n是否花费20元购买", screen);
            Assert.Contains("支付失败~~", game.Log);
            Assert.Contains("\"heroID\":601", game.Save("SELECT Action FROM Account"));

            game.Exec("UPDATE Account SET Diamond=200");
            screen = game.Run(Game.Menu + buy + "wait 3\ntree");
            Assert.DoesNotContain("SendHeroBtn", screen.Substring(screen.LastIndexOf("GComponent MainMenu")));
            Assert.Equal("20", game.Save("SELECT Diamond FROM Account"));
            Assert.Equal("2", game.Save("SELECT Star FROM Hero WHERE ID=601"));
            Assert.Contains("\"canshow\":1", game.Save("SELECT Action FROM Account"));
        }
    }

    // The day's first main menu offers a flash-sale hero the player has; bought for 180 diamonds it is granted,
    // and the next start that day offers none.
    [Fact]
    public void MainMenuOffersAFlashSaleHeroOnceADay()
    {
        using (Game game = new Game().Played("UPDATE Account SET Diamond=180"))
        {
            string screen = game.Run(Game.Menu + "tree\nclick SendHeroBtn\nwait 1\nclick buyBtn\nwait 3");
            Assert.Contains("GButton SendHeroBtn \"", screen);
            string hero = System.Text.RegularExpressions.Regex.Match(game.Save("SELECT Action FROM Account"), "\"heroID\":(\\d+)").Groups[1].Value;
            Assert.Equal("2", game.Save("SELECT Star FROM Hero WHERE ID=" + hero));
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
            Assert.DoesNotContain("SendHeroBtn", game.Run(Game.Menu + "tree"));
        }
    }

    // With order checks on, an unpaid purchase leaves its order and the shop shows 补单; each re-check answers
    // not paid and counts, the third drops the order; nothing is granted.
    [Fact]
    public void UnpaidOrderIsReCheckedUntilDropped()
    {
        using (Game game = new Game().Played())
        {
            game.Env["GAME_CHECKORDER"] = "1";
            const string shop = "click ShopBtn\nwait 1\n", budan = "click budan\nwait 0.5\n";
            string screen = game.Run(Game.Menu + shop + "click button1\nwait 0.5\nclick YesBtn\nwait 1\ntree\n" + budan + budan);
            Assert.Contains("GButton budan \"补单\"", screen);
            Assert.Equal(2, game.Log.Split("收到回调NotPaid").Length - 1);
            Assert.Equal("2", game.Save("SELECT Count FROM PayStrList"));
            game.Run(Game.Menu + shop + budan);
            Assert.Contains("收到回调NotPaid", game.Log);
            Assert.Null(game.Save("SELECT Count FROM PayStrList"));
            Assert.Equal("0", game.Save("SELECT Diamond FROM Account"));
        }
    }

    // Take-all grants the sum of every claimable mail in one go and the server marks them all received; the list
    // shows unread mails first, newest first, then claimed ones.
    [Fact]
    public void MailboxTakeAllGrantsEveryClaimableMailOnce()
    {
        using (Online online = new Online(d =>
        {
            d.maxCharacters = 1;
            d.accounts.Add(Online.Account("P_tester", 1));
            d.accounts[0].characters[0].mails.Add(new Stub.Mail { id = 1, title = "旧", award = "[{\"Type\":2,\"Count\":50}]", time = 100 });
            d.accounts[0].characters[0].mails.Add(new Stub.Mail { id = 2, title = "已领", award = "[{\"Type\":2,\"Count\":70}]", status = 2, time = 300 });
            d.accounts[0].characters[0].mails.Add(new Stub.Mail { id = 3, title = "新", award = "[{\"Type\":2,\"Count\":30},{\"Type\":1,\"Count\":500}]", time = 200 });
        }))
        using (Game game = online.Game().Played())
        {
            string screen = game.Run("wait 1\nkey LeftArrow\nkey Return\nwait 8\nclick MailBtn\nwait 1\ntree\nclick takeall\nwait 1\ntree", "--online");
            Assert.Matches("#0 \"新\"[^#]*#1 \"旧\"[^#]*#2 \"已领\"", screen);
            Assert.Contains("diamond \"80\"", screen);
            Assert.Contains("coin \"500\"", screen);
            Assert.All(online.Data.accounts[0].characters[0].mails, m => Assert.Equal(2, m.status));
        }
    }

    // Local codes of each table: a CodeNew code (type 5) and the HebeGameTV code (type 2) each grant their diamonds
    // and payment once; a used CodeNew code is refused.
    [Fact]
    public void LocalGiftCodesOfEachTableGrantTheirTypeOnce()
    {
        using (Game game = new Game().Played())
        {
            game.Env["GAME_CHANNEL"] = "HebeGameTV";
            const string code = "type scaler/giftLeft/input/title {0}\nclick Button\nwait 1\nclick CloseBtn\nwait 1\n";
            string screen = game.Run(Game.Menu + "click GiftBtn\nwait 1\n" + string.Format(code, "N31") + string.Format(code, "666666")
                + "type scaler/giftLeft/input/title N31\nclick Button\nwait 1\ntree");
            Assert.Contains("content \"礼包码不正确\"", screen);
            Assert.Equal("5100", game.Save("SELECT Diamond FROM Account"));
            Assert.Contains("\"pay\":510,", game.Save("SELECT Action FROM Account"));
        }
    }

    // A paid pack grants its diamonds at once offline and counts the payment.
    [Fact]
    public void PaidPackGrantsItsDiamonds()
    {
        using (InProcess game = new InProcess())
        {
            GSDK.PayAnswer = info => EPayResultStatus.Success;
            try
            {
                ShopPanel.GetInstance().Show(true);
                game.Run("wait 0.5\nclick button1\nwait 0.5\nclick YesBtn\nwait 0.5");
                Assert.Equal(50, GameManager.savedata.account.diamond);
                Assert.Equal("5", GameManager.savedata.GetAction("pay"));
            }
            finally
            {
                GSDK.PayAnswer = null;
            }
        }
    }

    // An order whose check fails is tried again; the third failure drops it. A paid order is granted.
    [Fact]
    public void OrderRecoveryDropsAnOrderAfterThreeFailedChecksAndGrantsAPaidOne()
    {
        using (InProcess game = new InProcess())
        {
            GSDKpay.IsCheckOrder = true;
            try
            {
                GameManager.savedata.InsertPayStr(new paystrInfo { orderid = "A1", propid = "1" });
                ShopPanel.GetInstance().Show(true);
                game.Run("wait 0.5\nclick budan\nclick budan");
                Assert.Equal("2", game.Save("SELECT Count FROM PayStrList"));
                game.Run("click budan");
                Assert.Null(game.Save("SELECT Count FROM PayStrList"));
                Assert.Equal(0, GameManager.savedata.account.diamond);

                GameManager.savedata.InsertPayStr(new paystrInfo { orderid = "B2", propid = "2" });
                GSDK.CheckOrderAnswer = order => ECheckOrderResultStatus.OK;
                game.Run("click budan\nwait 0.5");
                Assert.Equal(100, GameManager.savedata.account.diamond);
                Assert.Null(game.Save("SELECT OrderIDStr FROM PayStrList"));
            }
            finally
            {
                GSDKpay.IsCheckOrder = false;
                GSDK.CheckOrderAnswer = null;
            }
        }
    }

    // IsMoneyEnough: enough takes the money; short with the shop asks to buy the smallest pack that covers the
    // shortfall (its Yes starts that purchase); short without the shop only says so.
    [Fact]
    public void IsMoneyEnoughTakesTheMoneyOrOffersTheSmallestPackThatCovers()
    {
        using (InProcess game = new InProcess())
        {
            GameManager gm = GameManager.GetInstance();
            GameManager.savedata.AddDiamond(100);
            Assert.True(gm.IsMoneyEnough(2, 60, true));
            Assert.Equal(40, GameManager.savedata.account.diamond);

            Assert.False(gm.IsMoneyEnough(2, 120, true));
            Assert.Contains("元宝不足\\n是否花费10元购买", game.Run("tree"));
            game.Run("click NoBtn\nwait 0.5");
            Assert.False(gm.IsMoneyEnough(1, 60000, true));
            Assert.Contains("铜钱不足\\n是否花费10元购买", game.Run("tree"));
            game.Run("click NoBtn\nwait 0.5");
            Assert.False(gm.IsMoneyEnough(2, 41));
            Assert.Contains("content \"元宝不足\"", game.Run("tree"));
            Assert.Equal(40, GameManager.savedata.account.diamond);
        }
    }

    // The flash-sale hero is on offer for 30 minutes from its push; then the panel shows it has ended.
    [Fact]
    public void FlashSaleEndsThirtyMinutesAfterThePush()
    {
        using (InProcess game = new InProcess())
        {
            GameManager.savedata.AddSendHeroCount(601);
            SendHeroPanel.GetInstance().Show(true);
            string screen = game.Run("wait 0.5\ntree");
            Assert.Contains("scaler \"称号：周仓\" c1=0/2", screen);
            Assert.Contains("titleShow \"[color=#FFFFFF,#FFD500]00:30:0", screen);
            string action = GameManager.savedata.account.action;
            string date = GameManager.savedata.GetAction("sendherodate");
            GameManager.savedata.SetAction(action.Replace(date, DateTime.Parse(date).AddMinutes(-31).ToString()), false, false);
            Assert.Contains("c1=1/2", game.Run("wait 0.5\ntree"));
        }
    }
}
