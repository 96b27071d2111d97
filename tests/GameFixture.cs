using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps static state, so a test run is one game: booted once, its cases run one at a time.
public class GameFixture : IDisposable
{
    public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "bunny-tests-" + Guid.NewGuid().ToString("N") + ".txt");

    // What the first 6 s showed: the Loading scene at 2 s and 3.5 s, then the first-run values and Home at 6 s.
    public readonly string LoadingAt2s, LoadingAt35s;
    public readonly int SeededCoins, SeededHints, SeededLives, SeededLevel, SeededPackage;
    public readonly string HomeAt6s;
    public readonly string ActiveSceneAt6s;

    public GameFixture()
    {
        Game.Boot(PrefsFile);
        LoadingAt2s = Play.Run("wait 2", "show");
        GameControler gc = GameControler.Instance;
        SeededCoins = gc.Coins;
        SeededHints = gc.Hints;
        SeededLives = gc.LifeCount;
        SeededLevel = gc.FinishLevel;
        SeededPackage = gc.FinishPackage;
        LoadingAt35s = Play.Run("wait 1.5", "show Canvas/Text");
        HomeAt6s = Play.Run("wait 2.5", "show");
        ActiveSceneAt6s = Host.ActiveSceneName;
    }

    public void Dispose()
    {
        File.Delete(PrefsFile);
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

// Drives the game the way the player's commands do.
public static class Play
{
    public const string Cards = "Canvas/PackagePanel/Scroll View/Viewport/Content/";

    public static GameControler GC => GameControler.Instance;

    public static string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(Game.Command).Where(s => s.Length > 0));
    }

    public static void Scene(string name)
    {
        SceneManager.LoadScene(name);
        Host.Frame();
        Host.Frame();
    }

    // Opens pack (0-based) from a fresh Package scene by clicking its card.
    public static LevelSelectPanel OpenPack(int pack)
    {
        Scene("Package");
        Assert.Equal("", Run("click " + Cards + "Package" + (pack + 1) + "/Root/BgImage", "wait 1"));
        return LevelSelectPanel.instance;
    }

    // Opens level (1-based) of pack with full lives, unlocking it first where needed.
    public static GamePanel StartLevel(int pack, int level)
    {
        if (GC.FinishPackage < pack || (GC.FinishPackage == pack && GC.FinishLevel < level))
        {
            GC.FinishPackage = pack;
            GC.FinishLevel = level;
        }
        GC.LifeCount = 5;
        LevelSelectPanel panel = OpenPack(pack);
        panel.StartNextLevel(pack, level);
        Run("wait 0.5");
        return panel.transform.Find("GamePanel(Clone)").GetComponent<GamePanel>();
    }
}
