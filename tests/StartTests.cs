using Xunit;

public class StartTests
{
    [Fact]
    public void HomeStartShowsTheUnitMap()
    {
        using var app = new App();
        Assert.Contains("HELLO", app.Screen);
    }
}
