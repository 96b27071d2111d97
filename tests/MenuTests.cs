/*
 * Checks the menu screens of the shared game: the loading values the fixture captured at boot,
 * Home with its animated decor, Settings, Shop, the package cards and level select. Tests load a
 * scene through Play.Scene, act with Play.Run commands and read state through paths, components
 * and GameControler, expecting an empty Run result wherever every command should go through
 * silently. Because one game serves the whole collection, each test first writes the progress,
 * coins, lives, hints or prefs it depends on, and the Settings test restores music and sound in a
 * finally block. Tween checks sample a value part-way through, then again after the tween should
 * have ended.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game")]
public class MenuTests
{
    /// <summary>
    /// Fixture injected by xUnit, holding what the boot showed in its first 6 s.
    /// </summary>
    readonly GameFixture fx;

    public MenuTests(GameFixture fx)
    {
        this.fx = fx;
    }

    static GameControler GC => Play.GC;

    static Transform At(string path)
    {
        GameObject go = Game.Find(path);
        // Unlike ExtraTests' Child, this also returns inactive objects.
        return go == null ? null : go.transform;
    }

    static string Txt(Transform t, string path)
    {
        return t.Find(path).GetComponent<Text>().text;
    }

    static bool On(Transform t, string path)
    {
        // activeSelf, not activeInHierarchy: a child counts as on even under an inactive parent.
        return t.Find(path).gameObject.activeSelf;
    }

    // Home's decor: farmer and Collect shown, animals' animators running, clouds' tweens playing.
    static void AssertDecor(Transform home, bool running)
    {
        Assert.Equal(running, On(home, "Main/Farmer"));
        Assert.Equal(running, On(home, "Main/Collect"));
        foreach (string a in new[] { "Rooster", "ChickenBaby", "ChickWhite" })
        {
            // Paused animals have animator speed 0, running ones 1.
            Assert.Equal(running ? 1f : 0f, home.Find("Main/" + a).GetComponent<Animator>().speed);
        }
        DOTweenAnimation[] clouds = home.Find("Main/Clouds").GetComponentsInChildren<DOTweenAnimation>();
        Assert.NotEmpty(clouds);
        Assert.All(clouds, d => Assert.Equal(running, d.IsPlaying));
    }

    [Fact]
    public void StartShowsLoadingSeedsFirstRunAndOpensHome()
    {
        // The dump writes ProgressBar progress=<number>; the invariant culture keeps the decimal
        // point independent of the machine's locale.
        float progress = float.Parse(Regex.Match(fx.LoadingAt2s, @"ProgressBar progress=([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        Assert.InRange(progress, 0.3f, 0.5f);
        // Some tip from Loading.LoadingText must appear quoted in the dump taken at 2 s.
        Assert.Contains(Loading.LoadingText, tip => fx.LoadingAt2s.Contains("Text \"" + tip + "\""));
        // The second line of the 3.5 s output must not occur in the 2 s dump, showing the text
        // changed in between.
        Assert.DoesNotContain(fx.LoadingAt35s.Split('\n')[1], fx.LoadingAt2s);
        // First-run seeds: 200 coins, 3 hints, 5 lives, level 1, package 0.
        Assert.Equal(new[] { 200, 3, 5, 1, 0 }, new[] { fx.SeededCoins, fx.SeededHints, fx.SeededLives, fx.SeededLevel, fx.SeededPackage });
        // Boot also loads the tile data; tile 0's entry is named calvin.
        Assert.Equal("calvin", GC.TileXmlDic[0].Property["name"]);
        Assert.Equal("Home", fx.ActiveSceneAt6s);
        Assert.Contains("StartBtn", fx.HomeAt6s);
        Assert.DoesNotContain("ProgressBar", fx.HomeAt6s);
    }

    [Fact]
    public void HomeDecorAnimatesAndStartOpensPackage()
    {
        Play.Scene("Home");
        Transform main = At("Canvas/Main");
        Animator[] animals = new[] { "Rooster", "ChickenBaby", "ChickWhite" }.Select(a => main.Find(a).GetComponent<Animator>()).ToArray();
        // Baselines: each animal's normalized time and the first cloud's x position.
        float[] t0 = animals.Select(a => a.GetCurrentAnimatorStateInfo(0).normalizedTime).ToArray();
        float cloud0 = main.Find("Clouds").GetChild(0).localPosition.x;
        Play.Run("wait 7");
        Assert.InRange(main.Find("Farmer").localPosition.x, 50f, 150f);
        // Every animator's normalized time has grown, so all three animals are animating.
        Assert.All(animals.Select((a, i) => a.GetCurrentAnimatorStateInfo(0).normalizedTime - t0[i]), d => Assert.True(d > 0));
        // The first cloud has moved from its starting x.
        Assert.NotEqual(cloud0, main.Find("Clouds").GetChild(0).localPosition.x);
        Assert.Equal("", Play.Run("click Canvas/Main/Collect/StartBtn", "wait 0.5"));
        Assert.Equal("Package", Host.ActiveSceneName);
        Assert.NotNull(At("Canvas/PackagePanel"));
    }

    [Fact]
    public void SettingsPausesDecorTogglesMusicAndSoundAndCloses()
    {
        // Both settings are forced on and pushed to the sound device before the scene loads; the
        // finally block repeats this so later tests find them on.
        ZPlayerPrefs.SetInt("music", 1);
        ZPlayerPrefs.SetInt("sound", 1);
        GC.RefreshSound();
        Play.Scene("Home");
        try
        {
            Transform home = At("Canvas");
            Transform content = home.Find("SettingPanel/Content");
            Assert.Equal("", Play.Run("click Canvas/Main/SettingBtn", "wait 0.1"));
            Assert.True(On(home, "SettingPanel"));
            // 0.1 s after the click Content is still growing; by 0.4 s it is at full size.
            Assert.InRange(content.localScale.x, 0.01f, 0.99f);
            Play.Run("wait 0.3");
            Assert.Equal(1f, content.localScale.x);
            AssertDecor(home, false);
            // Each toggle is paired with the volume it drives: music with MusicVolume, sound with
            // SFXVolume.
            foreach ((string btn, Func<float> volume) in new (string, Func<float>)[] { ("music", () => SoundManager.MusicVolume), ("sound", () => SoundManager.SFXVolume) })
            {
                // Single fails if no StateBtn, or more than one, has this key.
                StateBtn state = content.GetComponentsInChildren<StateBtn>().Single(s => s.Key == btn);
                Image img = state.GetComponent<Image>();
                string click = "click Canvas/SettingPanel/Content/" + state.name;
                Assert.Same(state.OnSprite, img.sprite);
                Assert.Equal("", Play.Run(click));
                // Off writes 0 to the encrypted prefs and mutes the volume, on writes 1 and
                // restores 1; the tuples check both at once, and the sprite follows each time.
                Assert.Equal((0, 0f), (ZPlayerPrefs.GetInt(btn), volume()));
                Assert.Same(state.OffSprite, img.sprite);
                Assert.Equal("", Play.Run(click));
                Assert.Equal((1, 1f), (ZPlayerPrefs.GetInt(btn), volume()));
                Assert.Same(state.OnSprite, img.sprite);
            }
            // Closing through HomeBtn hides the panel and restarts all the decor.
            Assert.Equal("", Play.Run("click Canvas/SettingPanel/Content/HomeBtn", "wait 0.5"));
            Assert.False(On(home, "SettingPanel"));
            AssertDecor(home, true);
            // The farmer runs again once the panel is closed.
            Play.Run("wait 7");
            Assert.InRange(home.Find("Main/Farmer").localPosition.x, 50f, 150f);
            // Reopening after a close (which left Content at scale 0) scales it back to full.
            Play.Run("click Canvas/Main/SettingBtn", "wait 0.5");
            Assert.Equal(1f, content.localScale.x);
        }
        finally
        {
            ZPlayerPrefs.SetInt("music", 1);
            ZPlayerPrefs.SetInt("sound", 1);
            GC.RefreshSound();
        }
    }

    [Fact]
    public void ShopOpensPulsesBuyButtonsAndCloseDestroysIt()
    {
        Play.Scene("Home");
        Transform home = At("Canvas");
        // The shop is opened by sending OnShopBtnClick to Canvas rather than by a click.
        Assert.Equal("", Play.Run("send Canvas OnShopBtnClick", "wait 0.1"));
        Transform shop = home.Find("ShopPanel(Clone)");
        // The new panel starts small and grows to scale 1 within 0.4 s.
        Assert.InRange(shop.localScale.x, 0.01f, 0.99f);
        Play.Run("wait 0.3");
        Assert.Equal(1f, shop.localScale.x);
        AssertDecor(home, false);
        foreach (string b in new[] { "BuyCoinButton", "BuyHintsButton" })
        {
            Button btn = shop.Find("Root/" + b).GetComponent<Button>();
            // 0.03 s after a click the button is disabled and scaled up by at most 10 percent; 0.3
            // s later it is enabled and back at scale 1 to three decimals.
            Assert.Equal("", Play.Run("click Canvas/ShopPanel(Clone)/Root/" + b, "wait 0.03"));
            Assert.False(btn.enabled);
            Assert.InRange(btn.transform.localScale.x, 1.001f, 1.1001f);
            Play.Run("wait 0.3");
            Assert.True(btn.enabled);
            Assert.Equal(1f, btn.transform.localScale.x, 3);
        }
        Assert.Equal("", Play.Run("click Canvas/ShopPanel(Clone)/Root/CloseButton", "wait 0.15"));
        // Close restarts the decor at once while the panel is still shrinking.
        AssertDecor(home, true);
        Assert.True(shop != null && shop.localScale.x < 1f);
        Play.Run("wait 0.2");
        // Destroyed by 0.35 s; Unity's overloaded == makes a destroyed object compare equal to
        // null.
        Assert.True(shop == null);
    }

    [Fact]
    public void PackageScreenShowsTotalsLocksRibbonSwipesAndGoesHome()
    {
        for (int p = 0; p < 9; p++)
        {
            for (int l = 1; l <= GC.levelCnt[p]; l++)
            {
                // Pack 0's levels get 3 stars each, all others -1; pack 1's first two are then set
                // to 2 and 1.
                GameControler.SetLevelStar(p, l, p == 0 ? 3 : -1);
            }
        }
        GameControler.SetLevelStar(1, 1, 2);
        GameControler.SetLevelStar(1, 2, 1);
        GC.FinishPackage = 1;
        GC.Coins = 345;
        Play.Scene("Package");
        Transform pp = At("Canvas/PackagePanel");
        Transform Card(int n) => pp.Find("Scroll View/Viewport/Content/Package" + n);
        // 78 = 25 levels of pack 0 at 3 stars plus 3 from pack 1, so -1 adds nothing to the total.
        Assert.Equal(("78", "345"), (Txt(pp, "Star/Text"), Txt(pp, "Coins/Text")));
        // Card 1, a finished pack, shows the gold ribbon instead of stars and no lock.
        Assert.Equal((true, false, false), (On(Card(1), "Root/BgImage/GoldRibbonImage"), On(Card(1), "Root/BgImage/Star"), On(Card(1), "Root/BgImage/Lock")));
        Assert.Equal((true, false), (On(Card(2), "Root/BgImage/Star"), On(Card(2), "Root/BgImage/Lock")));
        // 225 is pack 1's 75 levels times 3 stars.
        Assert.Equal("3/225", Txt(Card(2), "Root/BgImage/Star/Text"));
        // Card 3 lies beyond FinishPackage 1 and is locked, as is card 9.
        Assert.Equal((false, true), (On(Card(3), "Root/BgImage/Star"), On(Card(3), "Root/BgImage/Lock")));
        Assert.True(On(Card(9), "Root/BgImage/Lock"));

        Image bg = pp.Find("BgImage").GetComponent<Image>();
        Transform content = pp.Find("Scroll View/Viewport/Content");
        Play.Run("wait 0.3");
        // After 0.3 s the background shows card 1's sprite.
        Assert.Same(Card(1).GetComponent<Package>().BackGround, bg.sprite);
        for (int n = 2; n <= 3; n++)
        {
            // Each left swipe centres the next card at once while the background fades back in
            // from about half alpha.
            Assert.Equal("", Play.Run("swipe Canvas/PackagePanel/Scroll View left", "wait 0.07"));
            Assert.Equal(-Card(n).localPosition.x, content.localPosition.x);
            Assert.InRange(bg.color.a, 0.49f, 0.99f);
            Play.Run("wait 0.3");
            Assert.Equal(1f, bg.color.a);
            Assert.Same(Card(n).GetComponent<Package>().BackGround, bg.sprite);
            // BgImage/Image is shown only on the third card.
            Assert.Equal(n == 3, On(pp, "BgImage/Image"));
        }
        Assert.Equal("", Play.Run("click Canvas/PackagePanel/HomeButton", "wait 0.5"));
        Assert.Equal("Home", Host.ActiveSceneName);
    }

    [Fact]
    public void LevelSelectShowsPagesStarsLivesHintsAndBackCloses()
    {
        GC.FinishPackage = 0;
        GC.FinishLevel = 3;
        GameControler.SetLevelStar(0, 1, 3);
        GameControler.SetLevelStar(0, 2, 1);
        GameControler.SetLevelStar(0, 3, -1);
        GC.LifeCount = 3;
        // LifeRefreshTime is in whole seconds; starting the refill 200 s ago leaves 15:00 - 200 s,
        // about 11:40 on the label.
        GC.LifeRefreshTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond - 200;
        GC.Hints = 0;
        LevelSelectPanel lsp = Play.OpenPack(0);
        Transform list = lsp.transform.Find("LevelPanel(Clone)");
        // Level colours come from the first page's data.
        LevelPageJson json = list.GetComponent<LevelPanel>().LevelPageData[0];
        // Pack 0 fits on one page of 25 levels.
        LevelPage page = Assert.Single(list.GetComponentsInChildren<LevelPage>());
        Assert.EndsWith("1-25", Txt(page.transform, "Text"));
        Transform levels = page.transform.Find("Content");
        Assert.Equal(25, levels.childCount);
        Assert.Equal("25", Txt(levels.GetChild(24), "Text"));
        // Level 1 shows 3 stars and level 2 one; level 3, the current one at -1, has no star image
        // and uses cur_color, while finished levels use color.
        Assert.EndsWith("stars_3@2x", levels.GetChild(0).Find("StarImage").GetComponent<Image>().sprite.name);
        Assert.EndsWith("stars_1@2x", levels.GetChild(1).Find("StarImage").GetComponent<Image>().sprite.name);
        Assert.False(On(levels.GetChild(2), "StarImage"));
        Assert.Equal(json.cur_color, levels.GetChild(2).Find("BgImage").GetComponent<Image>().color);
        Assert.Equal(json.color, levels.GetChild(1).Find("BgImage").GetComponent<Image>().color);
        Assert.Matches(@"^距获得下一条命还有11:[34]\d$", Txt(list, "Life/Text"));
        // Three lives fill the first three of five slots.
        Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(1, 5).Select(i => On(list, "Life/lifes/Images" + i + "/ForeImage")));
        // A refill that starts this second counts down a full 15 minutes at once.
        GC.LifeRefreshTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        list.Find("Life").GetComponent<Life>().Refresh();
        Assert.Equal("距获得下一条命还有15:00", Txt(list, "Life/Text"));
        Text hints = lsp.transform.Find("TopMenu/HintsButton/Text").GetComponent<Text>();
        // The hint label follows the count on assignment, without a frame.
        Assert.Equal("+", hints.text);
        GC.Hints = 2;
        Assert.Equal("2", hints.text);

        GC.Coins = 321;
        // Coins changed while level select is open show on the package screen after Back.
        Assert.Equal("", Play.Run("click Canvas/LevelSelectPanel0(Clone)/BackButton", "wait 0.3"));
        Assert.Equal("321", Txt(At("Canvas/PackagePanel"), "Coins/Text"));
        Play.Run("wait 0.4");
        // The panel is destroyed by 0.7 s.
        Assert.True(lsp == null);

        // Another pack: three pages; only its current level (30, on page 2) starts a game.
        GC.FinishPackage = 1;
        GC.FinishLevel = 30;
        // Levels 30 and 31 start with no stars.
        GameControler.SetLevelStar(1, 30, -1);
        GameControler.SetLevelStar(1, 31, -1);
        GC.LifeCount = 5;
        lsp = Play.OpenPack(1);
        list = lsp.transform.Find("LevelPanel(Clone)");
        // Three page titles mean pack 1 has 75 levels.
        Assert.Equal(new[] { "1-25", "26-50", "51-75" }, list.GetComponentsInChildren<LevelPage>().Select(p => Txt(p.transform, "Text").Split(' ').Last()));
        // At full lives the label shows the recovered text instead of a countdown.
        Assert.Equal("生命恢复", Txt(list, "Life/Text"));
        // Page 2 is content child #1; inside it #4 is level 30 (26 + 4) and #5 level 31.
        string page2 = "Canvas/LevelSelectPanel1(Clone)/LevelPanel(Clone)/Scroll View/Viewport/Content/#1/Content/";
        Assert.Equal("", Play.Run("click " + page2 + "#5", "wait 0.5"));
        // Level 31 lies beyond progress and opens nothing.
        Assert.Null(lsp.transform.Find("GamePanel(Clone)"));
        Assert.Equal("", Play.Run("click " + page2 + "#4", "wait 0.5"));
        Assert.NotNull(lsp.transform.Find("GamePanel(Clone)"));
    }
}
