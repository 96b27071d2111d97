// Part of the stand-in player (Unity's prefabs are not here): the in-game panel prefabs as bare object trees.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class PanelPrefabs
{
    public static void Register()
    {
        Host.RegisterPrefab("Prefebs/PausePanel", () =>
        {
            GameObject go = N(null, "PausePanel", typeof(Image), typeof(PausePanel));
            Buttons(go, "LevelButton", "RestartButton", "NextLevelButton");
            Label(go, "LevelText", "");
            return go;
        });
        Host.RegisterPrefab("Prefebs/WarningPanel", () => Dialog("WarningPanel", null, "Leave the level? You will lose a life."));
        Host.RegisterPrefab("Prefebs/RestartWarningPanel", () => Dialog("RestartWarningPanel", null, "Restart the level? You will lose a life."));
        Host.RegisterPrefab("Prefebs/NoLifePanel", () => Dialog("NoLifePanel", typeof(NoLifePanel), "No lives left. Buy 5 lives for 100 coins?"));
        Host.RegisterPrefab("Prefebs/NoLifeRestartPanel", () => Dialog("NoLifeRestartPanel", typeof(NoLifePanel), "Not enough lives to restart. Buy 5 lives for 100 coins?"));
        Host.RegisterPrefab("Prefebs/FinishPanel", () =>
        {
            GameObject go = N(null, "FinishPanel", typeof(Image), typeof(FinishPanel));
            Buttons(go, "LevelButton", "RestartButton", "NextLevelButton");
            Label(N(go, "ScoreImage", typeof(Image)), "Text", "0");
            Label(go, "Text", "");
            Label(go, "LevelText", "");
            Tree.Anim(N(go, "star_yellow_left", typeof(Image)), 0.5f, "star_yellow_left");
            Tree.Anim(N(go, "star_yellow_center", typeof(Image)), 0.5f, "star_yellow_center", "star_clear_center");
            Tree.Anim(N(go, "star_yellow_right", typeof(Image)), 0.5f, "star_yellow_right", "star_clear_right");
            AdsButton(go);
            return go;
        });
        Host.RegisterPrefab("Prefebs/FailedPanel", () =>
        {
            GameObject go = N(null, "FailedPanel", typeof(Image), typeof(FailedPanel));
            Buttons(go, "LevelButton", "RestartButton");
            GameObject life = N(go, "Life");
            List<Sprite> sprites = new List<Sprite> { Tree.Sprite("life_full"), Tree.Sprite("life_refill"), Tree.Sprite("life_empty") };
            for (int i = 1; i <= 5; i++)
            {
                GameObject img = N(life, "Image" + i, typeof(Image));
                FailedLife fl = img.AddComponent<FailedLife>();
                fl.LifeIndex = i;
                fl.SpriteList = new List<Sprite>(sprites);
            }
            AdsButton(go);
            GameObject farmer = N(go, "Farmer", typeof(Image));
            Tree.Anim(farmer, 0.5f, "farmer_lose_in", "farmer_lose_laugh");
            farmer.AddComponent<FarmerLoseLaugh>();
            return go;
        });
    }

    // Tree.Node, with a placeholder sprite named after the object on its Image.
    static GameObject N(GameObject parent, string name, params Type[] components)
    {
        GameObject go = Tree.Node(parent, name, components);
        Image img = go.GetComponent<Image>();
        if (img != null)
        {
            img.sprite = Tree.Sprite(name);
        }
        return go;
    }

    static void Buttons(GameObject parent, params string[] names)
    {
        foreach (string n in names)
        {
            N(parent, n, typeof(Image), typeof(Button));
        }
    }

    static void Label(GameObject parent, string name, string text)
    {
        N(parent, name, typeof(Text)).GetComponent<Text>().text = text;
    }

    static void AdsButton(GameObject parent)
    {
        N(parent, "WatchAdsButton", typeof(Image), typeof(Button), typeof(WatchAdsButton)).SetActive(false);
    }

    // WarningPanel, RestartWarningPanel, NoLifePanel, NoLifeRestartPanel: Root/CloseButton, Root/Button (+ Root/ScoreImage/Text for the buy panels).
    static GameObject Dialog(string name, Type script, string message)
    {
        GameObject go = N(null, name, typeof(Image));
        GameObject root = N(go, "Root", typeof(Image));
        Buttons(root, "CloseButton", "Button");
        Label(root, "Text", message);
        if (script != null)
        {
            Label(N(root, "ScoreImage", typeof(Image)), "Text", "0");
            go.AddComponent(script);
        }
        return go;
    }
}
