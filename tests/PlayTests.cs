/*
 * Drives the game through text commands sent to Play.Run (board, show, click, drag, tap, wait) and
 * through Play.StartLevel. It then checks board rows, shown panels, saved stars, lives and coins
 * against fixed expected values. Row and Show read text dumps, Click and Drag fail the test on any
 * command output, DrawnPath reads the active path bars, and Undo and Logged build on those. The
 * static controller reached through GC is shared, so tests assign lives, coins or progress on it
 * directly when a case needs them. The "Game" collection keeps these tests from running in
 * parallel with other classes in that collection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Play, win, fail and lives, pause, and the rules they rest on.
[Collection("Game")]
public class PlayTests
{
    /// <summary>
    /// Every panel path given to Show, Shown and Click is relative to this clone, so tests name
    /// only the part below it.
    /// </summary>
    const string L = "Canvas/LevelSelectPanel0(Clone)/";
    static GameControler GC => Play.GC;

    static string Row(int r)
    {
        // The board dump has one line per grid row, so index r is row r, with space-separated cell
        // names such as "Empty calvin mushroom carrot hole".
        return Play.Run("board").Split('\n')[r];
    }

    static string Show(string path)
    {
        return Play.Run("show " + L + path);
    }

    static bool Shown(string path)
    {
        // A missing object counts as not shown, and activeInHierarchy also reports false when any
        // parent is inactive.
        GameObject go = Game.Find(L + path);
        return go != null && go.activeInHierarchy;
    }

    static void Click(string path)
    {
        // Any output from the click or from the half-second wait fails the test right here, before
        // later asserts run.
        Assert.Equal("", Play.Run("click " + L + path, "wait 0.5"));
    }

    static void Drag(string cells, float wait = 0)
    {
        // The wait is formatted with the invariant culture, so 1.5 always becomes "wait 1.5" and
        // never "wait 1,5" under a comma-decimal locale.
        Assert.Equal("", Play.Run("drag " + cells, "wait " + wait.ToString(CultureInfo.InvariantCulture)));
    }

    // The drawn path as the player sees it: each shown bar, "row,col-row,col".
    static string DrawnPath()
    {
        Play.Run("wait 0.1");
        Transform parent = LevelSelectPanel.instance.transform.Find("GamePanel(Clone)/Root/GridImage/PathParent");
        // Only children with activeSelf are counted, so inactive bars left under PathParent are
        // skipped; each bar prints as start-end, e.g. "1,1-1,3 1,3-2,3" for two bars.
        return string.Join(" ", Enumerable.Range(0, parent.childCount).Select(parent.GetChild)
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<SelPath>())
            .Select(p => p.Pos.Row + "," + p.Pos.Col + "-" + p.EndPos.Row + "," + p.EndPos.Col));
    }

    static void Undo()
    {
        Click("TopMenu/RecoverButton");
        // One recover click is expected to clear the whole drawn path, so Undo only fits tests
        // that drew a single path.
        Assert.Equal("", DrawnPath());
    }

    static string Logged(params string[] commands)
    {
        TextWriter old = Console.Error;
        StringWriter log = new StringWriter();
        // Console.Error is swapped for a StringWriter while the commands run, so whatever they
        // write there can be searched afterwards.
        Console.SetError(log);
        try
        {
            Play.Run(commands);
        }
        finally
        {
            // Restoring in finally puts the old writer back even when Run throws, so later output
            // does not keep going to this writer.
            Console.SetError(old);
        }
        return log.ToString();
    }

    /// <summary>
    /// Local time in whole seconds, the unit the refill test compares with LifeRefreshTime.
    /// </summary>
    static long Now => DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

    [Fact]
    public void PlayBuildsTheBoardAndMovesTheBunnyAlongItsPath()
    {
        GamePanel panel = Play.StartLevel(0, 7);
        Assert.Equal("Empty Empty Empty Empty Empty", Row(0));
        Assert.Equal("daisy flower flower flower hole", Row(1));
        Assert.Equal("Empty Empty obstacle Empty Empty", Row(2));
        Assert.Equal("calvin carrot mushroom carrot hole", Row(4));
        // Right after the drag calvin is already on 4,1 with its carrot gone; after 0.3 s it is on
        // 4,2 with the mushroom eaten, and after 1 s it is in the hole.
        Drag("4,0 4,4");
        Assert.Equal("Empty calvin mushroom carrot hole", Row(4));
        Play.Run("wait 0.3");
        Assert.Equal("Empty Empty calvin carrot hole", Row(4));
        Play.Run("wait 1");
        Assert.Equal("Empty Empty Empty Empty hole", Row(4));
        // Daisy is still on the board, so neither the finish nor the failed panel shows yet.
        Assert.Single(panel.GetBunnyObj());
        Assert.False(Shown("FinishPanel(Clone)") || Shown("FailedPanel(Clone)"));
        // a tap on the path while the bunny moves eats the rest at once
        Drag("1,0 1,4");
        Assert.Equal("Empty daisy flower flower hole", Row(1));
        // With daisy on 1,2, a tap on 1,3 moves her there at once and eats that flower in the same
        // step.
        Assert.Equal("", Play.Run("tap 1,3"));
        Assert.Equal("Empty Empty Empty daisy hole", Row(1));
        Play.Run("wait 1");
        Assert.Equal("Empty Empty Empty Empty hole", Row(1));
        Assert.Empty(panel.GetBunnyObj());
        Assert.True(Shown("FinishPanel(Clone)"));
    }

    [Fact]
    public void WinSavesStarsOnlyRaisedUnlocksTheNextLevelAndShowsTheFinishPanel()
    {
        // Progress at package 0, level 1, plus a saved score of zero stars, lets this win raise
        // both.
        GC.FinishPackage = 0;
        GC.FinishLevel = 1;
        GameControler.SetLevelStar(0, 1, 0);
        Play.StartLevel(0, 1);
        // The win runs inside Logged so the ad line written to error output can be checked.
        string log = Logged("drag 3,0 3,4", "wait 3");
        Assert.Contains("ads: InterstitialAd.Show", log);
        Assert.Equal(3, GameControler.GetLevelStar(0, 1));
        Assert.Equal(2, GC.FinishLevel);
        string finish = Show("FinishPanel(Clone)");
        Assert.Contains("Text \"非凡\"", finish);
        Assert.Contains("LevelText \"脱离险境第1关\"", finish);
        Assert.Contains("Text \"" + GC.Coins + "\"", finish);
        Assert.Contains("anim=star_yellow_center", finish);
        Assert.Contains("anim=star_yellow_right", finish);
        // a worse replay (two carrots left) shows one star but keeps the saved three
        Click("FinishPanel(Clone)/RestartButton");
        // This detour through row 2 leaves two carrots, so the panel shows one star while the
        // saved three and FinishLevel 2 stay unchanged.
        Drag("3,0 2,0 2,3 3,3 3,4", 3);
        finish = Show("FinishPanel(Clone)");
        Assert.Contains("Text \"凑合\"", finish);
        Assert.Contains("anim=star_clear_center", finish);
        Assert.Equal(3, GameControler.GetLevelStar(0, 1));
        Assert.Equal(2, GC.FinishLevel);
        Click("FinishPanel(Clone)/LevelButton");
        const string levels = "LevelPanel(Clone)/Scroll View/Viewport/Content/LevelPage/Content/";
        Assert.Contains("StarImage img=stars_3@2x", Show(levels + "#0"));
        // Level #0 now shows three stars, and level #1 is drawn with level_bg in this tint.
        Assert.Contains("BgImage img=level_bg color=(1,0.85,0.2,1)", Show(levels + "#1"));
    }

    [Fact]
    public void FailCostsALifeAndShowsTheLivesThenRestartsOrSellsLives()
    {
        Play.StartLevel(0, 2);
        // This path leaves too much food, so the level fails and the fifth life icon shows as
        // refilling.
        Drag("1,1 1,3 6,3", 3);
        Assert.Equal(4, GC.LifeCount);
        string failed = Show("FailedPanel(Clone)/Life");
        Assert.Contains("Image4 img=life_full", failed);
        Assert.Contains("Image5 img=life_refill", failed);
        Assert.False(Shown("FinishPanel(Clone)"));
        Click("FailedPanel(Clone)/RestartButton");
        Assert.False(Shown("FailedPanel(Clone)"));
        // A restart from the failed panel rebuilds the level with calvin back on 1,1 and costs no
        // further life.
        Assert.Equal("Empty calvin Empty Empty Empty", Row(1));
        Assert.Equal(4, GC.LifeCount);
        GC.LifeCount = 1;
        GC.Coins = 150;
        // With one life left, this fail drops lives to 0, so restart opens NoLifePanel instead of
        // the level.
        Drag("1,1 1,3 6,3", 3);
        Assert.Equal(0, GC.LifeCount);
        failed = Show("FailedPanel(Clone)/Life");
        Assert.Contains("Image1 img=life_refill", failed);
        Assert.Contains("Image2 img=life_empty", failed);
        Click("FailedPanel(Clone)/RestartButton");
        Assert.False(Shown("FailedPanel(Clone)"));
        Assert.Contains("Text \"150\"", Show("NoLifePanel(Clone)"));
        Click("NoLifePanel(Clone)/Root/Button");
        // Buying lives sets them to 5 and takes 150 - 50 = 100 coins, then the level starts again.
        Assert.Equal(5, GC.LifeCount);
        Assert.Equal(50, GC.Coins);
        Assert.False(Shown("NoLifePanel(Clone)") || Shown("FailedPanel(Clone)"));
        Assert.Equal("Empty calvin Empty Empty Empty", Row(1));
    }

    [Fact]
    public void PauseShowsTheLevelResumesAndRestartsFreeOnlyBeforeAMove()
    {
        GamePanel panel = Play.StartLevel(0, 7);
        Click("TopMenu/PauseButton");
        Assert.Contains("LevelText \"脱离险境第7关\"", Show("PausePanel(Clone)"));
        Assert.False(Shown("TopMenu"));
        Click("PausePanel(Clone)/NextLevelButton");
        Assert.False(Shown("PausePanel(Clone)"));
        Assert.True(Shown("TopMenu"));
        Click("TopMenu/PauseButton");
        Click("PausePanel(Clone)/RestartButton");
        // Before any move, restart shows no warning, builds a new GamePanel and keeps all five
        // lives.
        Assert.False(Shown("RestartWarningPanel(Clone)"));
        GamePanel restarted = LevelSelectPanel.instance.GetComponentInChildren<GamePanel>();
        Assert.NotSame(panel, restarted);
        Assert.Equal(5, GC.LifeCount);
        Drag("4,0 4,4", 1.5f);
        Click("TopMenu/PauseButton");
        Click("PausePanel(Clone)/RestartButton");
        // After a move, restart asks first; confirming costs a life (5 to 4) and rebuilds row 4.
        Assert.True(Shown("RestartWarningPanel(Clone)"));
        Assert.False(Shown("PausePanel(Clone)"));
        Click("RestartWarningPanel(Clone)/Root/Button");
        Assert.Equal(4, GC.LifeCount);
        Assert.Equal("calvin carrot mushroom carrot hole", Row(4));
        Assert.True(Shown("TopMenu"));
    }

    [Fact]
    public void PauseWarningsCostALifeAfterAMoveAndOneLifeLeftSellsLives()
    {
        Play.StartLevel(0, 7);
        Click("TopMenu/PauseButton");
        // Leaving before any move goes straight to the level list and costs nothing.
        Click("PausePanel(Clone)/LevelButton");
        Assert.True(Shown("LevelPanel(Clone)"));
        Assert.Equal(5, GC.LifeCount);
        Play.StartLevel(0, 7);
        Drag("4,0 4,4", 1.5f);
        Click("TopMenu/PauseButton");
        Click("PausePanel(Clone)/LevelButton");
        // Closing the warning returns to the pause panel without spending a life.
        Click("WarningPanel(Clone)/Root/CloseButton");
        Assert.True(Shown("PausePanel(Clone)"));
        Assert.Equal(5, GC.LifeCount);
        Click("PausePanel(Clone)/LevelButton");
        Click("WarningPanel(Clone)/Root/Button");
        Assert.Equal(4, GC.LifeCount);
        Assert.True(Shown("LevelPanel(Clone)"));
        // Confirming the warning costs a life and removes the GamePanel entirely.
        Assert.Null(LevelSelectPanel.instance.GetComponentInChildren<GamePanel>());
        Play.StartLevel(0, 7);
        GC.LifeCount = 1;
        GC.Coins = 120;
        Drag("4,0 4,4", 1.5f);
        Click("TopMenu/PauseButton");
        // With one life and a move made, restart skips the warning and offers lives for coins: 120
        // becomes 20.
        Click("PausePanel(Clone)/RestartButton");
        Assert.False(Shown("RestartWarningPanel(Clone)"));
        Assert.Contains("Text \"120\"", Show("NoLifeRestartPanel(Clone)"));
        Click("NoLifeRestartPanel(Clone)/Root/Button");
        Assert.Equal(5, GC.LifeCount);
        Assert.Equal(20, GC.Coins);
        Assert.False(Shown("NoLifeRestartPanel(Clone)"));
        Assert.Equal("calvin carrot mushroom carrot hole", Row(4));
    }

    [Fact]
    public void NoLifePanelFromTheLevelListNeedsAHundredCoins()
    {
        Play.StartLevel(0, 2);
        Drag("1,1 1,3 6,3", 3);
        Click("FailedPanel(Clone)/LevelButton");
        Assert.True(Shown("LevelPanel(Clone)"));
        GC.LifeCount = 0;
        GC.Coins = 99;
        const string level2 = "LevelPanel(Clone)/Scroll View/Viewport/Content/LevelPage/Content/#1";
        // With zero lives, picking a level opens NoLifePanel in place of the list.
        Click(level2);
        Assert.True(Shown("NoLifePanel(Clone)"));
        Assert.False(Shown("LevelPanel(Clone)"));
        Click("NoLifePanel(Clone)/Root/CloseButton");
        Assert.True(Shown("LevelPanel(Clone)"));
        Click(level2);
        Click("NoLifePanel(Clone)/Root/Button");
        // At 99 coins the buy does nothing: the panel stays open and lives stay 0.
        Assert.True(Shown("NoLifePanel(Clone)"));
        Assert.Equal(0, GC.LifeCount);
        GC.Coins = 100;
        Click("NoLifePanel(Clone)/Root/Button");
        Assert.Equal(5, GC.LifeCount);
        // At exactly 100 coins the buy succeeds, leaving 0 coins, and level 2 starts with calvin
        // on 1,1.
        Assert.Equal(0, GC.Coins);
        Assert.False(Shown("NoLifePanel(Clone)"));
        Assert.Equal("Empty calvin Empty Empty Empty", Row(1));
    }

    [Fact]
    public void PathRules()
    {
        Play.StartLevel(0, 6);
        // empty ground only before eating, and no jump past a refused cell
        Drag("1,1 1,2 3,2");
        Assert.Equal("1,1-1,2", DrawnPath());
        // a release off a hole keeps the path; dragging back undoes
        Drag("1,1 1,3 3,3 2,3");
        // The drag reached 3,3 and came back to 2,3, which dropped 3,3; the straight run 1,1 to
        // 1,3 is one bar.
        Assert.Equal("1,1-1,3 1,3-2,3", DrawnPath());
        Assert.Contains("RecoverButton img=RecoverButton [button]", Show("TopMenu"));
        Undo();
        // With no path left, the recover button is shown at half alpha and disabled.
        Assert.Contains("RecoverButton img=RecoverButton color=(0,0,0,0.5) [button disabled]", Show("TopMenu"));
        Drag("1,1 2,1 2,0");
        Assert.Equal("1,1-2,1 2,1-2,0", DrawnPath());
        Undo();
        // another bunny's food and cell stop the path; mushrooms are anyone's
        Play.StartLevel(0, 3);
        Drag("2,0 3,0 3,1 4,1");
        Assert.Equal("2,0-3,0 3,0-3,1", DrawnPath());
        Undo();
        Drag("2,0 3,0 4,0");
        Assert.Equal("2,0-3,0", DrawnPath());
        Play.StartLevel(0, 7);
        Drag("1,0 3,0 3,2 4,2 4,3");
        // Daisy's path takes calvin's mushroom on 4,2 but stops before his carrot on 4,3.
        Assert.Equal("1,0-3,0 3,0-3,2 3,2-4,2", DrawnPath());
        // a hole ends the path: the carrot after it is refused, so the release starts the move
        Play.StartLevel(0, 1);
        Drag("3,0 2,0 2,4 3,4 3,3", 2);
        // Calvin went round through row 2 into the hole, so all three carrots of row 3 are left.
        Assert.Equal("Empty carrot carrot carrot hole", Row(3));
        Assert.DoesNotContain("calvin", Play.Run("board"));
    }

    [Fact]
    public void FencesBlockTheirEdge()
    {
        Play.StartLevel(0, 6);
        // 23 at 2,2: its bottom edge
        Drag("1,1 2,1 2,2 3,2");
        Assert.Equal("1,1-2,1 2,1-2,2", DrawnPath());
        Undo();
        // 25 at 4,2: its left edge, while its top edge stays open
        Drag("1,1 1,0 6,0 6,4 4,4 4,2 4,1 3,2");
        // The step 4,2 to 4,1 is dropped at the fence's left edge, then the path goes up through
        // its open top edge to 3,2.
        Assert.EndsWith("4,4-4,2 4,2-3,2", DrawnPath());
    }

    [Fact]
    public void TunnelBringsTheBunnyOutAtThePairedHole()
    {
        Play.StartLevel(0, 8);
        Assert.Equal("otto lettuce lettuce tunnel1 Empty", Row(0));
        Assert.Equal("hole lettuce lettuce tunnel1 Empty", Row(6));
        Drag("0,0 0,3", 1.5f);
        Assert.Equal("Empty Empty Empty tunnel1 Empty", Row(0));
        // Otto eats both lettuces, enters tunnel1 on 0,3 and appears on the paired tunnel1 cell at
        // 6,3.
        Assert.Equal("hole lettuce lettuce otto Empty", Row(6));
        Assert.False(Shown("FinishPanel(Clone)") || Shown("FailedPanel(Clone)"));
        // the bunny has eaten, so empty ground stays closed after the tunnel
        Drag("6,3 5,3");
        Assert.Equal("", DrawnPath());
        // Otto eats the two lettuces on row 6 and ends in the hole on 6,0, leaving no food, so the
        // finish shows the best rating.
        Drag("6,3 6,0", 2);
        Assert.Equal("hole Empty Empty tunnel1 Empty", Row(6));
        Assert.Contains("Text \"非凡\"", Show("FinishPanel(Clone)"));
    }

    [Fact]
    public void StarsAreThreeMinusTheFoodLeftMushroomsIncluded()
    {
        // The saved score is reset so the stored one star below comes from this run alone.
        GameControler.SetLevelStar(0, 7, 0);
        Play.StartLevel(0, 7);
        Drag("1,0 1,4", 2);
        // Calvin's detour eats only the carrot on 4,3, leaving the carrot on 4,1 and the mushroom
        // on 4,2: 3 - 2 = 1 star.
        Drag("4,0 3,0 3,3 4,3 4,4", 3);
        string finish = Show("FinishPanel(Clone)");
        Assert.Contains("Text \"凑合\"", finish);
        Assert.Contains("anim=star_clear_right", finish);
        Assert.Equal(1, GameControler.GetLevelStar(0, 7));
    }

    [Fact]
    public void FailNeedsThreeFoodsOfTheBunnyLeft()
    {
        Play.StartLevel(0, 7);
        // Daisy eats the flower on 1,3 and leaves two on row 1, which is below the fail count, so
        // no life is spent.
        Drag("1,0 0,0 0,3 1,3 1,4", 2);
        Assert.Equal("Empty flower flower Empty hole", Row(1));
        Assert.False(Shown("FailedPanel(Clone)"));
        Assert.Equal(5, GC.LifeCount);
        Play.StartLevel(0, 7);
        // Going straight down from 0,4 leaves all three flowers, so the level fails while calvin
        // has not moved.
        Drag("1,0 0,0 0,4 1,4", 2);
        Assert.Equal("calvin carrot mushroom carrot hole", Row(4));
        Assert.True(Shown("FailedPanel(Clone)"));
        Assert.Equal(4, GC.LifeCount);
        // the last bunny out with exactly three left
        Play.StartLevel(0, 2);
        Drag("1,1 1,2 4,2 4,3 6,3", 3);
        Assert.Equal("Empty carrot Empty Empty Empty", Row(3));
        Assert.True(Shown("FailedPanel(Clone)"));
        Assert.Equal(4, GC.LifeCount);
    }

    [Fact]
    public void LivesRefillOnePerNineHundredSecondsUpToFive()
    {
        GC.LifeCount = 5;
        GC.LifeCount = 4;
        // Dropping below five lives stamps LifeRefreshTime with the current second.
        Assert.InRange(GC.LifeRefreshTime, Now - 2, Now);
        GC.LifeCount = 3;
        // 895 seconds are not a full step, so no life returns; at 900 exactly one does.
        GC.LifeRefreshTime = Now - 895;
        Assert.Equal(3, GC.LifeCount);
        GC.LifeRefreshTime = Now - 900;
        Assert.Equal(4, GC.LifeCount);
        GC.LifeCount = 2;
        long stamp = Now - 2000;
        // From two lives with a stamp 2000 s old, two full 900 s steps return two lives, and the
        // stamp moves forward by 1800, leaving 200 s toward the next.
        GC.LifeRefreshTime = stamp;
        Assert.Equal(4, GC.LifeCount);
        Assert.Equal(stamp + 1800, GC.LifeRefreshTime);
        // Another 2000 s from four lives refills only to the cap of five and clears the stamp to
        // 0.
        GC.LifeRefreshTime = Now - 2000;
        Assert.Equal(5, GC.LifeCount);
        Assert.Equal(0, GC.LifeRefreshTime);
    }
}
