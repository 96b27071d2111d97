// Part of the stand-in player (Unity's prefabs are not here): the menu prefabs (shop, level select, level list, gift, outro) as bare object trees.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

static class MenuPrefabs
{
    public static void Register()
    {
        Host.RegisterPrefab("Prefebs/ShopPanel", Shop);
        for (int i = 0; i < 9; i++)
        {
            int n = i;
            Host.RegisterPrefab("Prefebs/LevelSelectPanel" + n, () => LevelSelect(n));
        }
        Host.RegisterPrefab("Prefebs/LevelPanel", LevelList);
        Host.RegisterPrefab("Prefebs/GiftPanel", Gift);
        Host.RegisterPrefab("Prefebs/OutroPanel", Outro);
    }

    static GameObject Shop()
    {
        GameObject go = UI.Img(null, "ShopPanel", "dim", typeof(ShopPanel));
        GameObject root = UI.Img(go, "Root", "shop_bg");
        UI.Btn(root, "CloseButton");
        UI.Btn(root, "BuyCoinButton");
        UI.Btn(root, "BuyHintsButton");
        return go;
    }

    static GameObject LevelSelect(int n)
    {
        GameObject go = Tree.Node(null, "LevelSelectPanel" + n, typeof(LevelSelectPanel));
        go.GetComponent<LevelSelectPanel>().Package = n;
        GameObject back = UI.Img(go, "Back", "pack" + (n + 1) + "_back", typeof(ScreenWHScale));
        UI.Anim(UI.Img(back, "Windmill", "windmill"), "windmill_turn");
        UI.Cloud(back, "Cloud", -200, 700, 150);
        GameObject bird = UI.Img(null, "Bird", "bird");
        UI.Anim(bird, "bird_fly");
        RandomCreateAnim rc = Tree.Node(back, "Birds", typeof(RandomCreateAnim)).GetComponent<RandomCreateAnim>();
        rc.RandomAnimList = new List<GameObject> { bird };
        rc.TimeRangeMin = 2;
        rc.TimeRangeMax = 5;
        rc.Times = -1;
        UI.At(UI.Btn(go, "BackButton").gameObject, -450, 850);
        GameObject top = Tree.Node(go, "TopMenu");
        UI.Btn(top, "PauseButton");
        UI.Btn(top, "RecoverButton");
        Button hints = UI.Btn(top, "HintsButton");
        Tree.Anim(hints.gameObject, 0.5f, "Empty", "in_game_menu_hints_ray");
        UI.Txt(hints.gameObject, "Text");
        return go;
    }

    static readonly Color[] PackColors =
    {
        new Color(0.55f, 0.75f, 0.3f, 1), new Color(0.85f, 0.55f, 0.3f, 1), new Color(0.35f, 0.7f, 0.45f, 1),
        new Color(0.7f, 0.5f, 0.35f, 1), new Color(0.6f, 0.6f, 0.3f, 1), new Color(0.3f, 0.55f, 0.45f, 1),
        new Color(0.8f, 0.6f, 0.4f, 1), new Color(0.75f, 0.45f, 0.6f, 1), new Color(0.3f, 0.6f, 0.8f, 1)
    };

    static GameObject LevelList()
    {
        GameObject go = Tree.Node(null, "LevelPanel", typeof(LevelPanel));
        List<LevelPageJson> data = new List<LevelPageJson>();
        for (int i = 0; i < 9; i++)
        {
            data.Add(new LevelPageJson
            {
                totalLv = i == 0 ? 25 : 75,
                hard = i == 0 ? new List<string> { "简单 " } : new List<string> { "简单 ", "中等 ", "困难 " },
                color = PackColors[i],
                cur_color = new Color(1, 0.85f, 0.2f, 1),
                cur_font_color = new Color(0.45f, 0.25f, 0.05f, 1)
            });
        }
        go.GetComponent<LevelPanel>().LevelPageData = data;
        GameObject content = Tree.Node(Tree.Node(Tree.Node(go, "Scroll View"), "Viewport"), "Content");
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1200);
        GameObject page = Tree.Node(content, "LevelPage", typeof(LevelPage));
        page.GetComponent<RectTransform>().sizeDelta = new Vector2(720, 1200);
        UI.At(UI.Txt(page, "Text").gameObject, 0, 520);
        GameObject level = Tree.Node(Tree.Node(page, "Content"), "Level", typeof(Button), typeof(LevelButton));
        Tree.Node(level, "Text", typeof(Text), typeof(Shadow));
        UI.Img(level, "BgImage", "level_bg");
        UI.Img(level, "StarImage", "stars_0@2x");
        GameObject life = UI.At(Tree.Node(go, "Life", typeof(Life)), 0, -800);
        UI.Txt(life, "Text");
        GameObject lifes = Tree.Node(life, "lifes");
        for (int i = 1; i <= 5; i++)
        {
            UI.Img(UI.At(UI.Img(lifes, "Images" + i, "life_empty"), (i - 3) * 90, 0), "ForeImage", "life_full");
        }
        return go;
    }

    static GameObject Gift()
    {
        GameObject go = UI.Img(null, "GiftPanel", "dim", typeof(GiftPanel));
        GameObject root = Tree.Node(go, "Root");
        Tree.Anim(UI.Btn(root, "Gift", "gift_box").gameObject, 0.5f, "gift_interactive");
        GameObject coin = UI.Img(root, "Coin", "coin");
        UI.Btn(coin, "Button", "coin_button");
        coin.SetActive(false);
        return go;
    }

    static GameObject Outro()
    {
        GameObject go = Tree.Node(null, "OutroPanel", typeof(OutroPanel));
        UI.Img(go, "Image");
        UI.Btn(go, "Button", "outro_continue");
        return go;
    }
}
