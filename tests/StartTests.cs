using Xunit;

public class StartTests
{
    [Fact]
    public void StartScreenShowsItsButtonsAndChannelOffline()
    {
        using (Game game = new Game())
        {
            string screen = game.Run("wait 1\ntree");
            Assert.Contains("GComponent StartPanel", screen);
            Assert.Contains("GButton StartBtn", screen);
            Assert.Contains("GTextField channel \"local1.0.0\"", screen);
            Assert.Contains("[focus]", screen);
            Assert.Equal("0,601,0,0,602,0", game.Save("SELECT Team FROM Account"));
        }
    }
}
