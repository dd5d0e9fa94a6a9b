// The TV remote through a real panel: the shop opened from the main menu.
using Xunit;

public class RemoteTests
{
    // Arrows walk the packs, OK asks about the focused pack, back closes the question and then the shop,
    // and the focus returns to where it was.
    [Fact]
    public void KeysWalkTheShopPacksOpenTheQuestionAndBackOut()
    {
        using (Game game = new Game().Played())
        {
            string[] screens = game.Run(Game.Menu + "click ShopBtn\nwait 1\ntree\nkey RightArrow\nkey RightArrow\nkey DownArrow\ntree\n"
                + "key Return\nwait 0.5\ntree\nkey Escape\nwait 0.5\nkey LeftArrow\ntree\nkey Escape\nwait 1\ntree").Split("GComponent MainMenu");
            Assert.Contains("GButton button3 [focus]", screens[1]);
            Assert.Contains("GButton button5 [focus]", screens[2]);
            Assert.Contains("是否花费10元购买", screens[3]);
            Assert.Contains("GButton YesBtn \"确定\" [focus]", screens[3]);
            Assert.DoesNotContain("NoticePanel", screens[4]);
            Assert.Contains("GButton button6 [focus]", screens[4]);
            Assert.DoesNotContain("ShopPanel", screens[5]);
            Assert.Contains("GButton LevelBtn \"征战\" redpoint=0/2 [focus]", screens[5]);
        }
    }
}
