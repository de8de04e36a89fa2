using System;
using System.IO;
using Xunit;

// The engine is static, as Unity's is: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    private readonly string _prefs = Path.GetTempFileName();

    public GameTests()
    {
        Game.Boot(_prefs);
    }

    public void Dispose()
    {
        File.Delete(_prefs);
    }

    [Fact]
    public void NewGameThenTappingInBedRaisesTheScore()
    {
        Assert.Contains("Score: 0", Game.Run("click New Game"));
        Assert.Contains("Score: 10", Game.Run("click Tap"));
        Assert.Contains("Score: 40", Game.Run("click Tap 2"));
    }
}
