using Xunit;

public class StartTests {
    [Fact]
    public void firstStartShowsTheFirstScenarioAndFullInk() {
        string screen = GameRun.play(GameRun.newDataFolder(), "look\nquit");
        Assert.Contains("text ScenarioName: ПЛАНЕТА АНУНАК", screen);
        Assert.Contains("text IncText: 5/5", screen);
        Assert.Contains("text ScoreText: 0", screen);
    }
}
