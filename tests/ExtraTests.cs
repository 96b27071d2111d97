/*
 * Each case sets GameControler values directly, opens a level through Play.StartLevel or
 * Play.OpenPack, then drives the game with Play.Run commands and asserts on objects found by
 * hierarchy path. An empty Run result means no command reported anything. Because the Game
 * collection shares one booted game, every test first writes the coins, hints, lives or progress
 * it relies on. Private state such as the hint thread and the solver's result list is read by
 * reflection. WaitFor and Child poll the frame loop and the active hierarchy, so asserts don't
 * hang on exact frame timings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hints, rewarded ad, tutorials, cinematic and outro; the solver on every hint level file.
[Collection("Game")]
public class ExtraTests
{
    /// <summary>
    /// Level select panel of pack 0; the pack index is part of the clone's name, as
    /// LevelSelectPanel1(Clone) for pack 1 in the outro test shows.
    /// </summary>
    const string Lsp = "Canvas/LevelSelectPanel0(Clone)";
    static GameControler GC => Play.GC;

    // Runs the frame loop in steps of `step` seconds until done() holds, at most `steps` times.
    static bool WaitFor(Func<bool> done, int steps = 100, float step = 0.1f)
    {
        for (int i = 0; i < steps && !done(); i++)
        {
            Host.Run(step);
        }
        // done() is checked once more so a condition first met on the last step still counts; with
        // the defaults of 100 steps of 0.1 s it gives up after 10 simulated seconds.
        return done();
    }

    static Transform Child(string path)
    {
        GameObject go = Game.Find(path);
        // Only active objects count, so a panel that exists but is hidden reads as null, the same
        // as one never created.
        return go != null && go.activeInHierarchy ? go.transform : null;
    }

    [Fact]
    public void HintsButtonSolvesOnThreadAndSpendsOneHint()
    {
        GC.Hints = 3;
        // Level 15 is reset to 0 stars so the 3-star finish at the end is the hint run's own
        // result.
        GameControler.SetLevelStar(0, 15, 0);
        Play.StartLevel(0, 15);
        string hints = Lsp + "/TopMenu/HintsButton";
        Button button = Game.Find(hints).GetComponent<Button>();
        Assert.Equal("3", Game.Find(hints + "/Text").GetComponent<Text>().text);
        // A pause once the solver has its path drops the hint: nothing is played or spent. When the
        // solver ends before its first poll the hint plays at once; that try is undone and repeated.
        FieldInfo field = typeof(LevelSelectPanel).GetField("HintThread", BindingFlags.Instance | BindingFlags.NonPublic);
        Thread solver = null;
        // If no try catches the solver still running, solver stays null and the Join below throws,
        // failing the test.
        for (int i = 0; i < 100 && solver == null; i++)
        {
            Play.Run("click " + hints);
            // Polls at 30 frames a second, up to 10 frames, for the thread field to be set.
            Assert.True(WaitFor(() => field.GetValue(LevelSelectPanel.instance) != null, 10, 1 / 30f));
            // Hints still at 3 means nothing has been spent yet, so this is the live solver to
            // keep.
            if (GC.Hints == 3)
            {
                solver = (Thread)field.GetValue(LevelSelectPanel.instance);
                continue;
            }
            // Otherwise the hint already played: wait for the button to come back before resetting
            // the count and pressing Recover for the next try.
            Assert.True(WaitFor(() => button.enabled, 10));
            GC.Hints = 3;
            Play.Run("click " + Lsp + "/TopMenu/RecoverButton", "wait 0.5");
        }
        // Blocks until the thread ends, so the path is certainly ready when the pause arrives.
        solver.Join();
        Play.Run("send " + Lsp + " OnPauseBtnClick", "wait 0.5", "click " + Lsp + "/PausePanel(Clone)/NextLevelButton", "wait 0.5");
        Assert.Equal(3, GC.Hints);
        // A second click while the first hint runs is refused with the disabled message instead of
        // starting another solve.
        Assert.Equal("", Play.Run("click " + hints));
        Assert.Equal(hints + " is disabled", Play.Run("click " + hints));
        // Up to 30 s of frames (300 steps of 0.1 s) for the hint to finish, re-enable the button
        // and charge exactly one hint.
        Assert.True(WaitFor(() => button.enabled && GC.Hints == 2, 300));
        // The button's animator is back on its Empty state once the hint is over.
        Assert.Equal("Empty", button.animator.CurrentState);
        Assert.Equal("2", Game.Find(hints + "/Text").GetComponent<Text>().text);
        // The hint drew Calvin's path up to the first carrot; the player goes on from there.
        Assert.Equal("", Play.Run("drag 3,1 3,2 3,3 3,4"));
        Assert.True(WaitFor(() => Child(Lsp + "/FinishPanel(Clone)") != null));
        // Finishing from a hint's start still scores 3 stars and costs no further hint.
        Assert.Equal(3, GameControler.GetLevelStar(0, 15));
        Assert.Equal(2, GC.Hints);
        // Setting the count alone updates the label, without running a frame: with zero hints it
        // reads + instead of a number.
        GC.Hints = 0;
        Assert.Equal("+", Game.Find(hints + "/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void SolverSolvesEveryLevelFileFromTheFirstHintLevel()
    {
        // rightPathList is private; once StartSelectPath returns it holds the solver's segments,
        // which the test reads back by reflection.
        FieldInfo result = typeof(GamePanel).GetField("rightPathList", BindingFlags.Instance | BindingFlags.NonPublic);
        List<string> unsolved = new List<string>();
        // Nine packs: pack 0 is checked on levels 15 to 22, every other pack on levels 1 and 2.
        for (int pack = 0; pack < 9; pack++)
        {
            // StartLevel unlocks and opens the first checked level; later levels replace it on the
            // same panel.
            GamePanel first = Play.StartLevel(pack, pack == 0 ? 15 : 1);
            LevelSelectPanel panel = LevelSelectPanel.instance;
            for (int level = pack == 0 ? 15 : 1; level <= (pack == 0 ? 22 : 2); level++)
            {
                // The first level is already open; the others are started through StartNextLevel,
                // with 0.2 s of frames to build the board.
                if (level != first.LevelNo)
                {
                    panel.StartNextLevel(pack, level);
                    Host.Run(0.2f);
                }
                GamePanel gp = panel.transform.Find("GamePanel(Clone)").GetComponent<GamePanel>();
                // The search runs synchronously on the test thread here, not on the hint thread;
                // IsStop is cleared first so a stale stop can't end it early.
                gp.IsStop = false;
                gp.SelectPathInit();
                gp.StartSelectPath();
                gp.IsMoving = false;
                List<PathSegment> segs = (List<PathSegment>)result.GetValue(gp);
                // Every bunny needs a segment of its type ending on the exit hole.
                foreach (GameObject bunny in gp.GetBunnyObj())
                {
                    int type = (int)bunny.GetComponent<Bunny>().Type;
                    // A bunny counts as solved when some non-empty segment of its type ends on a
                    // base hole; empty segments are skipped so the last-index lookup can't fail.
                    bool exits = segs.Any(s => (int)s.Type == type && s.PathList.Count > 0 && IsExit(gp, s.PathList[s.PathList.Count - 1]));
                    if (!exits)
                    {
                        // Failures are collected rather than asserted at once, so one run lists
                        // every unsolved pack, level and bunny; the pack number is printed
                        // 1-based.
                        unsolved.Add("pack" + (pack + 1) + " level " + level + " bunny " + type);
                    }
                }
            }
        }
        Assert.Empty(unsolved);
        // A stop request (a second hint press, or pause) ends the search with nothing found.
        GamePanel last = LevelSelectPanel.instance.transform.Find("GamePanel(Clone)").GetComponent<GamePanel>();
        last.SelectPathInit();
        // Raising IsStop before StartSelectPath stands in for a stop request arriving during the
        // search; both flags are cleared afterwards because later tests share this game.
        last.IsStop = true;
        last.StartSelectPath();
        last.IsStop = false;
        last.IsMoving = false;
        Assert.Empty((List<PathSegment>)result.GetValue(last));
    }

    static bool IsExit(GamePanel gp, SelectBtnPos pos)
    {
        Eating e = gp.GetGridObj(pos.Row, pos.Col)?.GetComponent<Eating>();
        // A cell with no grid object gives null through the ?. chain and counts as no exit.
        return e != null && e.Type == EATING_TYPE.EATING_TYPE_HOLE && e.HoldType == HOLE_TYPE.HOLE_TYPE_BASE;
    }

    [Fact]
    public void WatchAdRewardOpensGiftWorthTenCoins()
    {
        // Coins start at 200 so the reward can be checked as exactly +10.
        GC.Coins = 200;
        Play.StartLevel(0, 1);
        // Calvin goes round his carrots to the hole: 3 left, the level fails.
        Play.Run("wait 1", "drag 3,0 2,0 2,1 2,2 2,3 2,4 3,4");
        // Polls up to 10 s for the failed panel to become active.
        Assert.True(WaitFor(() => Child(Lsp + "/FailedPanel(Clone)") != null));
        Assert.Equal("", Play.Run("wait 0.2", "click " + Lsp + "/FailedPanel(Clone)/WatchAdsButton"));
        // Child returns null for inactive objects too, so this holds whether the button was hidden
        // or destroyed.
        Assert.Null(Child(Lsp + "/FailedPanel(Clone)/WatchAdsButton"));
        Play.Run("wait 0.2");
        Assert.NotNull(Child("Canvas/GiftPanel(Clone)"));
        // Before the gift is opened no coin is shown.
        Assert.Null(Child("Canvas/GiftPanel(Clone)/Root/Coin"));
        Assert.Equal("", Play.Run("click Canvas/GiftPanel(Clone)/Root/Gift", "wait 0.2"));
        // Clicking the gift switches its animator to gift_interactive; half a second later the
        // gift is hidden and the coin button can be clicked.
        Assert.Equal("gift_interactive", Game.Find("Canvas/GiftPanel(Clone)/Root/Gift").GetComponent<Animator>().CurrentState);
        Play.Run("wait 0.5");
        Assert.Null(Child("Canvas/GiftPanel(Clone)/Root/Gift"));
        Assert.Equal("", Play.Run("click Canvas/GiftPanel(Clone)/Root/Coin/Button", "wait 0.1"));
        // 200 plus the gift's 10; Game.Find is used for the panel so that even an inactive
        // leftover would fail the check.
        Assert.Equal(210, GC.Coins);
        Assert.Null(Game.Find("Canvas/GiftPanel(Clone)"));
    }

    [Fact]
    public void TutorialsShowTheHandAndTellFoodAndStopOnTouch()
    {
        GamePanel gp = Play.StartLevel(0, 1);
        // All grid cells share one parent, and the tutorial hand is spawned under it as
        // HandMove(Clone).
        Transform grid = gp.GetGridObj(3, 0).transform.parent;
        Play.Run("wait 2");
        Assert.NotNull(grid.Find("HandMove(Clone)"));
        // A tap removes the hand, and it must not come back during the next 7 s.
        Assert.Equal("", Play.Run("tap 3,0", "wait 0.1"));
        Assert.Null(grid.Find("HandMove(Clone)"));
        Play.Run("wait 7");
        Assert.Null(grid.Find("HandMove(Clone)"));

        gp = Play.StartLevel(0, 3);
        Play.Run("wait 0.8");
        // On level 3 both bunnies play tell_food_tutorial 0.8 s after the board opens.
        Assert.Equal(2, gp.GetBunnyObj().Count);
        Assert.All(gp.GetBunnyObj(), b => Assert.Equal("tell_food_tutorial", b.GetComponentInChildren<Animator>().CurrentState));

        // Level 4: the hand rests on 0,3, then 0,0, then 4,0.
        gp = Play.StartLevel(0, 4);
        grid = gp.GetGridObj(0, 3).transform.parent;
        // World positions of the three stops, in the order the hand must reach them.
        Vector3[] stops = { gp.GetGridObj(0, 3).transform.position, gp.GetGridObj(0, 0).transform.position, gp.GetGridObj(4, 0).transform.position };
        int reached = 0;
        // Single frames, at most 240, catch the hand while it rests; reached only advances in
        // order and within 0.01 units, so the stops must be visited in sequence.
        for (int f = 0; f < 240 && reached < 3; f++)
        {
            Host.Frame();
            Transform hand = grid.Find("HandMove(Clone)");
            if (hand != null && (hand.position - stops[reached]).magnitude < 0.01f)
            {
                reached++;
            }
        }
        Assert.Equal(3, reached);
    }

    [Fact]
    public void MushroomTutorialBlocksTheBoardWhileTalkingUntilATouch()
    {
        GamePanel gp = Play.StartLevel(0, 5);
        // Calvin stands on 1,0 and Otto on 4,0; their transforms hold the speech bubbles.
        Transform calvin = gp.GetGridObj(1, 0).transform, otto = gp.GetGridObj(4, 0).transform;
        Play.Run("wait 1");
        // IsMoving stays true for the whole talk, which is what keeps the board from taking a
        // path.
        Assert.True(gp.IsMoving);
        Assert.NotNull(calvin.Find("speech_bubble_03(Clone)"));
        Play.Run("wait 3");
        // By 4 s Calvin's bubble has given way to Otto's, with the board still blocked.
        Assert.True(gp.IsMoving);
        Assert.Null(calvin.Find("speech_bubble_03(Clone)"));
        Assert.NotNull(otto.Find("speech_bubble_04(Clone)"));
        // The talk ends within 4 more seconds, taking Otto's bubble with it and freeing the board.
        Assert.True(WaitFor(() => !gp.IsMoving, 40));
        Assert.Null(otto.Find("speech_bubble_04(Clone)"));
        // Calvin's row is then playable: one bunny remains and the first cell of his path is left
        // Empty.
        Assert.Equal("", Play.Run("drag 1,0 1,1 1,2 1,3 1,4"));
        Assert.True(WaitFor(() => gp.GetBunnyObj().Count == 1, 60));
        Assert.Equal("Empty(Clone)", gp.GetGridObj(1, 1).name);
        // A touch during the talk ends it at once and plays.
        gp = Play.StartLevel(0, 5);
        calvin = gp.GetGridObj(1, 0).transform;
        Play.Run("wait 1");
        // Dragging Otto's row 1 s in, while Calvin still talks, is accepted at once and removes
        // Calvin's bubble.
        Assert.Equal("", Play.Run("drag 4,0 4,1 4,2 4,3 4,4"));
        Assert.Null(calvin.Find("speech_bubble_03(Clone)"));
        Assert.True(WaitFor(() => gp.GetBunnyObj().Count == 1, 60));
        // Otto is the one who left; Calvin is still on 1,0.
        Assert.Equal("calvin(Clone)", gp.GetGridObj(1, 0).name);
    }

    // Records whether the board existed when the movie was logged.
    class MovieLog : StringWriter
    {
        public bool BoardAtMovie;
        public override void WriteLine(string value)
        {
            // Checked at the moment the line is written, so it records whether the board existed
            // during the cinematic rather than after it.
            if (value != null && value.StartsWith("movie: ") && LevelSelectPanel.instance.transform.Find("GamePanel(Clone)") != null)
            {
                BoardAtMovie = true;
            }
            base.WriteLine(value);
        }
    }

    [Fact]
    public void CinematicPlaysBeforeTheBoard()
    {
        LevelSelectPanel panel = Play.OpenPack(0);
        // Console.Error is swapped for the log to capture the movie lines and restored in finally,
        // so a failed assert doesn't leave later tests writing into it.
        TextWriter stderr = Console.Error;
        MovieLog log = new MovieLog();
        Console.SetError(log);
        try
        {
            // Level 1 must play the intro and then show the board; level 2 is started to show it
            // plays no movie.
            panel.StartNextLevel(0, 1);
            Play.Run("wait 0.5");
            Assert.NotNull(panel.transform.Find("GamePanel(Clone)"));
            panel.StartNextLevel(0, 2);
            Play.Run("wait 0.5");
        }
        finally
        {
            Console.SetError(stderr);
        }
        // Split on \n and trimmed, which also removes the \r that Windows line ends leave behind.
        string[] movies = log.ToString().Split('\n').Where(l => l.StartsWith("movie:")).Select(l => l.Trim()).ToArray();
        // One movie over both levels: the intro, for level 1 only.
        Assert.Equal(new[] { "movie: intro.mp4" }, movies);
        Assert.False(log.BoardAtMovie);
    }

    [Fact]
    public void OutroAfterThePacksLastLevelReturnsToTheNextPack()
    {
        // StartLevel only ever raises progress, so pack 0 level 25 is set here explicitly as the
        // furthest level reached.
        GC.FinishPackage = 0;
        GC.FinishLevel = 25;
        GamePanel gp = Play.StartLevel(0, 25);
        // One row is cleared per bunny; the second drag waits until the first bunny has left.
        Play.Run("wait 1", "drag 1,0 1,1 1,2 1,3 1,4");
        Assert.True(WaitFor(() => gp.GetBunnyObj().Count == 1));
        Play.Run("drag 4,0 4,1 4,2 4,3 4,4");
        Assert.True(WaitFor(() => Child(Lsp + "/FinishPanel(Clone)") != null));
        // Finishing the pack's last level moves FinishPackage on to pack 1.
        Assert.Equal(1, GC.FinishPackage);
        Assert.Equal("", Play.Run("wait 1", "click " + Lsp + "/FinishPanel(Clone)/NextLevelButton", "wait 0.5"));
        // Next on the finish panel opens the outro with the barn image, and its sound is read from
        // the stub's LastSFX.
        Transform outro = Child(Lsp + "/OutroPanel(Clone)");
        Assert.NotNull(outro);
        Assert.Equal("Textures/Outro/barn_outro", outro.Find("Image").GetComponent<Image>().sprite.name);
        Assert.Equal("CS_Still_BarnOutro_01", SoundManager.LastSFX);
        Assert.Equal("", Play.Run("click " + Lsp + "/OutroPanel(Clone)/Button", "wait 0.5"));
        // The outro's button closes level select and lands on the package screen centred on the
        // second card, page 1.
        Assert.Null(Game.Find(Lsp));
        Assert.Equal(1, Game.Find("Canvas/PackagePanel/Scroll View").GetComponent<ScrollViewChildOnCenter>().CurrentPage);
        // Package2 is now unlocked, and clicking it opens pack 1's level select.
        Assert.False(Game.Find(Play.Cards + "Package2/Root/BgImage/Lock").activeSelf);
        Assert.Equal("", Play.Run("click " + Play.Cards + "Package2/Root/BgImage", "wait 1"));
        Assert.NotNull(Child("Canvas/LevelSelectPanel1(Clone)"));
    }
}
