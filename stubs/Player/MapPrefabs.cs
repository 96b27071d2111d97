// Part of the stand-in player (Unity's prefabs are not here): the board prefabs as bare object trees.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MapPrefabs
{
    static readonly string[] Bunnies = { "calvin", "otto", "peanut", "daisy" };
    static readonly string[] Foods = { "carrot", "lettuce", "squash", "flower" };

    public static void Register()
    {
        Host.RegisterPrefab("Prefebs/Map/GamePanel", BuildGamePanel);
        Host.RegisterPrefab("Prefebs/Map/Empty", () => Cell("Empty", "Eating", EATING_TYPE.EATING_TYPE_EMPTY, HOLE_TYPE.HOLE_TYPE_INVALID));
        Host.RegisterPrefab("Prefebs/Path", () =>
        {
            GameObject go = Tree.Node(null, "Path", typeof(Image), typeof(SelPath));
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
            go.GetComponent<Image>().sprite = Tree.Sprite("path");
            go.GetComponent<SelPath>().PathColor = new List<Color> { new Color(1, 0.5f, 0, 1), new Color(0, 0.8f, 0, 1), new Color(1, 0.9f, 0, 1), new Color(1, 0.4f, 0.7f, 1) };
            return go;
        });
        Host.RegisterPrefab("Prefebs/HandMove", () => Hand("HandMove", "handin", "handout"));
        Host.RegisterPrefab("Prefebs/HandInOut", () => Hand("HandInOut", "handinout"));
        Host.RegisterPrefab("Prefebs/speech_bubble_03", () => Bubble("speech_bubble_03"));
        Host.RegisterPrefab("Prefebs/speech_bubble_04", () => Bubble("speech_bubble_04"));
    }

    static GameObject Hand(string name, params string[] clips)
    {
        GameObject go = Tree.Node(null, name);
        Tree.Anim(Tree.Node(go, "hand", typeof(Image)), 0.5f, clips);
        return go;
    }

    static GameObject Bubble(string name)
    {
        GameObject go = Tree.Node(null, name, typeof(Image));
        go.GetComponent<Image>().sprite = Tree.Sprite(name);
        return go;
    }

    // A board cell root: [Image, SelectButton] (+ Eating when type is given), tagged.
    static GameObject Cell(string name, string tag, EATING_TYPE? type = null, HOLE_TYPE hole = HOLE_TYPE.HOLE_TYPE_INVALID)
    {
        GameObject go = Tree.Node(null, name, typeof(Image), typeof(SelectButton));
        go.tag = tag;
        go.GetComponent<Image>().sprite = Tree.Sprite(name);
        if (type != null)
        {
            Eating e = go.AddComponent<Eating>();
            e.Type = type.Value;
            e.HoldType = hole;
        }
        return go;
    }

    static GameObject HoleCell(string name, HOLE_TYPE hole)
    {
        GameObject go = Cell(name, "Eating", EATING_TYPE.EATING_TYPE_HOLE, hole);
        Tree.Node(go, "mask");
        return go;
    }

    static GameObject BuildGamePanel()
    {
        GameObject root = Tree.Node(null, "GamePanel");
        Tree.Node(Tree.Node(Tree.Node(root, "Root"), "GridImage", typeof(Image)), "PathParent");
        GamePanel gp = root.AddComponent<GamePanel>();
        gp.Grid = Enumerable.Range(0, 18).Select(i => Tree.Sprite("grid_" + i / 2 + (i % 2 == 0 ? "_5x7" : "_6x8"))).ToList();
        GameObject[] map = new GameObject[39];
        List<string> explosions = Foods.SelectMany(f => Enumerable.Range(1, 4).Select(v => f + "_explosion_0" + v)).ToList();
        for (int b = 0; b < 4; b++)
        {
            string t = Bunnies[b];
            GameObject go = Cell(t, "Bunny");
            go.AddComponent<Bunny>().Type = (BUNNY_TYPE)b;
            IEnumerable<string> moves = new[] { "west", "east", "north", "south" }.SelectMany(d => new[] { "eat", "enter", "walk" }.Select(a => t + "_" + d + "_" + a)).Append(t + "_south_exit");
            IEnumerable<string> other = new[] { "tell_food", "eureka", "shaking_head", "talking_01", "talking_02", "talking" }.Select(s => t + "_" + s)
                .Concat(Enumerable.Range(0, 7).Select(i => Bunny.anim_idle[b, i]).Where(s => s != "")).Append("tell_food_tutorial");
            // Unity's AnimationClip has only a parameterless constructor and a read-only length,
            // and Unity's RuntimeAnimatorController has no constructor that takes clips; in this
            // stub each clip is built from a name and a length (0.2 for the move clips, 0.5 for
            // the others) and the array is passed straight to the controller's constructor.
            Tree.Node(go, "anim", typeof(Image), typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController =
                new RuntimeAnimatorController(moves.Select(c => new AnimationClip(c, 0.2f)).Concat(other.Select(c => new AnimationClip(c, 0.5f))).ToArray());
            map[1 + b] = go;
        }
        for (int f = 0; f < 5; f++)
        {
            string n = f < 4 ? Foods[f] : "mushroom";
            GameObject go = Cell(n, "Eating", (EATING_TYPE)f);
            IEnumerable<string> clips = f < 4 ? Enumerable.Range(0, 4).Select(i => Eating.BunnyAnim[f, i]) : Eating.Mashroom_Anim;
            Tree.Anim(Tree.Node(go, "anim", typeof(Image)), 0.5f, clips.Concat(explosions.Where(x => f == 4 || x.StartsWith(n))).ToArray());
            map[5 + f] = go;
        }
        map[10] = HoleCell("hole", HOLE_TYPE.HOLE_TYPE_BASE);
        map[11] = Tree.Node(null, "obstacle", typeof(Image));
        for (int c = 23; c <= 30; c++)
        {
            map[c] = Tree.Node(null, "fence" + c, typeof(Image));
            map[c].tag = "Fence";
        }
        gp.MapPrefebs = map.ToList();
        gp.HolePrefebs = Enumerable.Range(1, 5).Select(k => HoleCell("tunnel" + k, HOLE_TYPE.HOLE_TYPE_1 + k - 1)).ToList();
        return root;
    }
}
