using Xunit;

public class SmokeTests
{
    [Fact]
    public void GameSceneShowsTheHud()
    {
        Harness.Game(1);
        Harness.Run("wait 2");
        Assert.Equal("20", Harness.Text("Lives"));
        Assert.Equal("0 / 10", Harness.Text("Waves"));
    }
}
