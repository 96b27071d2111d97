// Part of the stand-in player (Unity's scenes are not here): the Loading, Home and Package scenes as bare object trees.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// Small tree helpers shared by Scenes and MenuPrefabs.
static class UI
{
    public static GameObject Img(GameObject parent, string name, string sprite = null, params Type[] more)
    {
        GameObject go = Tree.Node(parent, name, typeof(Image));
        foreach (Type t in more)
        {
            go.AddComponent(t);
        }
        if (sprite != null)
        {
            go.GetComponent<Image>().sprite = Tree.Sprite(sprite);
        }
        return go;
    }

    public static Button Btn(GameObject parent, string name, string sprite = null)
    {
        GameObject go = Tree.Node(parent, name, typeof(Image), typeof(Button));
        go.GetComponent<Image>().sprite = Tree.Sprite(sprite ?? name);
        return go.GetComponent<Button>();
    }

    public static Text Txt(GameObject parent, string name, string text = "")
    {
        Text t = Tree.Node(parent, name, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    public static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // An Animator with 0.5 s clips; the first is its default state.
    public static Animator Anim(GameObject go, params string[] clips)
    {
        return Tree.Anim(go, 0.5f, clips);
    }

    public static void Cloud(GameObject parent, string name, float x, float y, float dx)
    {
        DOTweenAnimation d = At(Img(parent, name, "cloud", typeof(DOTweenAnimation)), x, y).GetComponent<DOTweenAnimation>();
        d.endOffset = new Vector3(dx, 0, 0);
        d.duration = 8f;
    }
}

static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Loading", Loading);
        Host.RegisterScene("Home", Home);
        Host.RegisterScene("Package", Package);
    }

    static void Loading()
    {
        Tree.Node(null, "GameControler", typeof(GameControler)).GetComponent<GameControler>().levelCnt = new[] { 25, 75, 75, 75, 75, 75, 75, 75, 75 };
        GameObject canvas = Tree.Node(null, "Canvas", typeof(global::Loading));
        UI.Img(canvas, "Background", "loading_bg");
        GameObject bar = UI.At(Tree.Node(canvas, "ProgressBar", typeof(ProgressBar)), 0, -600);
        GameObject back = UI.Img(bar, "Back", "progress_back");
        UI.Img(back, "Cover", "progress_cover").GetComponent<RectTransform>().sizeDelta = new Vector2(800, 40);
        UI.At(UI.Txt(canvas, "Text").gameObject, 0, -700);
    }

    static void Home()
    {
        GameObject canvas = Tree.Node(null, "Canvas", typeof(HomeControler));
        HomeControler home = canvas.GetComponent<HomeControler>();
        GameObject main = Tree.Node(canvas, "Main", typeof(ScreenWHScale));
        UI.Img(main, "Background", "home_bg");
        GameObject clouds = Tree.Node(main, "Clouds");
        UI.Cloud(clouds, "Cloud1", -300, 700, 120);
        UI.Cloud(clouds, "Cloud2", 250, 600, -100);
        UI.Cloud(clouds, "Cloud3", 0, 800, 80);
        UI.Anim(UI.Img(main, "Farmer", "farmer", typeof(HomeFramer)), "farmer_run");
        GameObject rooster = UI.Img(main, "Rooster", "rooster", typeof(RandomTriggerAnim));
        UI.Anim(rooster, "rooster_idle", "rooster_crow", "rooster_peck");
        RandomTriggerAnim rt = rooster.GetComponent<RandomTriggerAnim>();
        rt.RandomMin = 0;
        rt.RandomMax = 3;
        rt.AnimTimeMin = 4;
        GameObject baby = UI.Img(main, "ChickenBaby", "chicken_baby", typeof(RandomSetStartStatus));
        UI.Anim(baby, "chicken_baby_idle", "chicken_baby_hop");
        RandomSetStartStatus rs = baby.GetComponent<RandomSetStartStatus>();
        rs.LoopMin = 3;
        rs.LoopMax = 6;
        rs.AnimTime = 1;
        GameObject white = UI.Img(main, "ChickWhite", null, typeof(ReversePlayAnim), typeof(RandomSprite));
        UI.Anim(white, "chick_white_idle", "chick_white_walk");
        ReversePlayAnim rp = white.GetComponent<ReversePlayAnim>();
        rp.WaitTime = 3;
        rp.StateName = "chick_white_walk";
        white.GetComponent<RandomSprite>().SpriteList = new List<Sprite> { Tree.Sprite("chick_white_01"), Tree.Sprite("chick_white_02") };
        GameObject collect = Tree.Node(main, "Collect");
        UI.Btn(collect, "StartBtn");
        UI.Btn(main, "ShopBtn").onClick.AddListener(home.OnShopBtnClick);
        UI.Btn(main, "SettingBtn").onClick.AddListener(home.OnSettingBtnClick);
        GameObject panel = UI.Img(canvas, "SettingPanel", "dim", typeof(SettingPanel));
        GameObject content = UI.Img(panel, "Content", "setting_bg");
        foreach (string key in new[] { "music", "sound" })
        {
            Button b = UI.Btn(content, key == "music" ? "MusicBtn" : "SoundBtn", key + "_on");
            StateBtn s = b.gameObject.AddComponent<StateBtn>();
            s.Key = key;
            s.OnSprite = Tree.Sprite(key + "_on");
            s.OffSprite = Tree.Sprite(key + "_off");
        }
        UI.Btn(content, "HomeBtn").onClick.AddListener(home.OnHomeBtnClick);
    }

    static void Package()
    {
        GameObject canvas = Tree.Node(null, "Canvas");
        GameObject panel = Tree.Node(canvas, "PackagePanel", typeof(PackagePanel));
        GameObject bg = UI.Img(panel, "BgImage", "package_bg_1");
        UI.Img(bg, "Image", "package_lock_overlay");
        UI.Btn(panel, "HomeButton");
        GameObject coins = Tree.Node(panel, "Coins");
        UI.Btn(coins, "CoinImage");
        UI.Txt(coins, "Text");
        UI.Txt(Tree.Node(panel, "Star"), "Text");
        GameObject content = Tree.Node(Tree.Node(Tree.Node(panel, "Scroll View", typeof(ScrollViewChildOnCenter)), "Viewport"), "Content");
        for (int i = 1; i <= 9; i++)
        {
            GameObject card = UI.At(Tree.Node(content, "Package" + i, typeof(global::Package)), (i - 1) * 720, 0);
            card.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1000);
            global::Package p = card.GetComponent<global::Package>();
            p.PackageIndex = i;
            p.BackGround = Tree.Sprite("package_bg_" + i);
            GameObject face = UI.Img(Tree.Node(card, "Root"), "BgImage", "package_card_" + i, typeof(Button));
            UI.Img(face, "Lock", "lock");
            UI.Txt(UI.Img(face, "Star", "star"), "Text");
            UI.Img(face, "GoldRibbonImage", "gold_ribbon").SetActive(false);
        }
    }
}
