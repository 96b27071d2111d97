using Xunit;

[Collection("Game")]
public class SmokeTests
{
    [Fact]
    public void LevelOneWins()
    {
        GamePanel panel = Play.StartLevel(0, 1);
        Assert.NotNull(panel);
        Play.Run("wait 3", "drag 3,0 3,1 3,2 3,3 3,4", "wait 5");
        Assert.Equal(3, GameControler.GetLevelStar(0, 1));
    }
}
