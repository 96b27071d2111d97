// Part of the stand-in player (Unity's player loop and input are not here): boot and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Game
{
    static bool registered;

    public static void Boot(string prefsFile)
    {
        PlayerPrefs.FilePath = prefsFile;
        if (!registered)
        {
            registered = true;
            Scenes.Register();
            MenuPrefabs.Register();
            MapPrefabs.Register();
            PanelPrefabs.Register();
        }
        Host.LoadFirstScene("Loading");
    }

    // PATH: a scene root name (or '#N', the N-th root), then child names or '#N' (GetChild(N), 0-based), split by '/'.
    public static GameObject Find(string path)
    {
        string[] parts = path.Trim().Split('/');
        GameObject go = Pick(parts[0], Host.Roots());
        for (int i = 1; i < parts.Length && go != null; i++)
        {
            Transform t = go.transform;
            go = Pick(parts[i], Enumerable.Range(0, t.childCount).Select(k => t.GetChild(k).gameObject).ToList());
        }
        return go;
    }

    static GameObject Pick(string part, List<GameObject> all)
    {
        if (part.StartsWith("#") && int.TryParse(part.Substring(1), out int n))
        {
            return n >= 0 && n < all.Count ? all[n] : null;
        }
        List<GameObject> named = all.Where(g => g != null && g.name == part).ToList();
        return named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
    }

    public static string Command(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
        {
            return "";
        }
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        try
        {
            switch (cmd)
            {
                case "wait":
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0)
                    {
                        return "usage: wait SECONDS";
                    }
                    Host.Run(s);
                    return "";
                case "click":
                    return Click(arg);
                case "drag":
                case "tap":
                    return Drag(cmd, arg);
                case "swipe":
                    return Swipe(arg);
                case "send":
                    return Send(arg);
                case "show":
                    return Show(arg);
                case "board":
                    return arg.Length > 0 ? "usage: board" : Board();
                case "quit":
                    return arg.Length > 0 ? "usage: quit" : "";
                default:
                    return "unknown command: " + cmd + " (wait, click, drag, tap, swipe, send, show, board, quit)";
            }
        }
        catch (Exception e)
        {
            return "error: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ');
        }
    }

    // Resolves PATH for a command; on failure returns null and sets why.
    static GameObject Live(string path, out string why)
    {
        why = null;
        if (path.Length == 0)
        {
            why = "missing PATH";
            return null;
        }
        GameObject go = Find(path);
        if (go == null)
        {
            why = "no object " + path;
        }
        else if (!go.activeInHierarchy)
        {
            why = path + " is inactive";
        }
        return why == null ? go : null;
    }

    static string Click(string path)
    {
        GameObject go = Live(path, out string why);
        if (go == null)
        {
            return why;
        }
        Button b = go.GetComponent<Button>();
        if (b == null)
        {
            return path + " has no Button";
        }
        if (!b.enabled)
        {
            return path + " is disabled";
        }
        b.onClick.Invoke();
        return "";
    }

    static string Swipe(string arg)
    {
        int sp = arg.LastIndexOf(' ');
        string dir = sp < 0 ? "" : arg.Substring(sp + 1);
        if (dir != "left" && dir != "right")
        {
            return "usage: swipe PATH left|right";
        }
        GameObject go = Live(arg.Substring(0, sp).Trim(), out string why);
        if (go == null)
        {
            return why;
        }
        float sign = dir == "left" ? -1 : 1;
        Component[] comps = go.GetComponents<Component>();
        if (!comps.Any(c => c is IBeginDragHandler || c is IDragHandler || c is IEndDragHandler))
        {
            return arg.Substring(0, sp).Trim() + " takes no drag";
        }
        PointerEventData e = new PointerEventData { position = new Vector2(540, 960) };
        foreach (IBeginDragHandler h in comps.OfType<IBeginDragHandler>())
        {
            h.OnBeginDrag(e);
        }
        e.delta = new Vector2(sign * 200, 0);
        e.position = new Vector2(540 + sign * 200, 960);
        foreach (IDragHandler h in comps.OfType<IDragHandler>())
        {
            h.OnDrag(e);
        }
        e.position = new Vector2(540 + sign * 400, 960);
        foreach (IEndDragHandler h in comps.OfType<IEndDragHandler>())
        {
            h.OnEndDrag(e);
        }
        return "";
    }

    static string Send(string arg)
    {
        int sp = arg.LastIndexOf(' ');
        if (sp < 0)
        {
            return "usage: send PATH METHOD";
        }
        GameObject go = Live(arg.Substring(0, sp).Trim(), out string why);
        if (go == null)
        {
            return why;
        }
        go.SendMessage(arg.Substring(sp + 1));
        return "";
    }

    // The live GamePanel, searched over all active objects.
    static GamePanel Panel()
    {
        foreach (GameObject root in Host.Roots())
        {
            if (root.activeInHierarchy)
            {
                GamePanel p = root.GetComponentInChildren<GamePanel>();
                if (p != null)
                {
                    return p;
                }
            }
        }
        return null;
    }

    static readonly FieldInfo GridField = typeof(GamePanel).GetField("ObjGrid", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    static GameObject[,,] Grid(GamePanel p)
    {
        return GridField?.GetValue(p) as GameObject[,,];
    }

    static string Drag(string cmd, string arg)
    {
        string usage = cmd == "tap" ? "usage: tap R,C" : "usage: drag R,C R,C ...";
        string[] cells = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (cells.Length == 0 || (cmd == "tap" && cells.Length != 1))
        {
            return usage;
        }
        GamePanel p = Panel();
        GameObject[,,] grid = p == null ? null : Grid(p);
        if (grid == null)
        {
            return "no board";
        }
        List<int[]> pos = new List<int[]>();
        foreach (string c in cells)
        {
            string[] rc = c.Split(',');
            if (rc.Length != 2 || !int.TryParse(rc[0], out int r) || !int.TryParse(rc[1], out int col))
            {
                return usage;
            }
            if (r < 0 || col < 0 || r >= grid.GetLength(0) || col >= grid.GetLength(1))
            {
                return "cell " + c + " is off the board (" + grid.GetLength(0) + "x" + grid.GetLength(1) + ")";
            }
            pos.Add(new[] { r, col });
        }
        string err = null;
        SelectButton Cell(int[] rc)
        {
            GameObject go = p.GetGridObj(rc[0], rc[1]);
            SelectButton sb = go == null ? null : go.GetComponent<SelectButton>();
            if (sb == null || !go.activeInHierarchy)
            {
                err = "cell " + rc[0] + "," + rc[1] + (go == null ? " is empty" : sb == null ? " takes no touch" : " is inactive");
            }
            return err == null ? sb : null;
        }
        SelectButton first = Cell(pos[0]);
        if (first == null)
        {
            return err;
        }
        PointerEventData e = new PointerEventData { pointerPress = first.gameObject, pointerEnter = first.gameObject };
        first.OnPointerDown(e);
        foreach (int[] rc in pos.Skip(1))
        {
            Host.Frame();
            SelectButton next = Cell(rc);
            if (next == null)
            {
                break;
            }
            e.pointerEnter = next.gameObject;
            next.OnPointerEnter(e);
        }
        Host.Frame();
        first.OnPointerUp(e);
        return err ?? "";
    }

    static string Name(GameObject go)
    {
        return go == null ? "." : go.name.Replace("(Clone)", "");
    }

    static string Board()
    {
        GamePanel p = Panel();
        GameObject[,,] grid = p == null ? null : Grid(p);
        if (grid == null)
        {
            return "no board";
        }
        StringBuilder sb = new StringBuilder();
        for (int r = 0; r < grid.GetLength(0); r++)
        {
            List<string> row = new List<string>();
            for (int c = 0; c < grid.GetLength(1); c++)
            {
                row.Add(Name(p.GetGridObj(r, c)));
            }
            sb.Append(r > 0 ? "\n" : "").Append(string.Join(" ", row));
        }
        return sb.ToString();
    }

    static string F(float f)
    {
        return f.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string Col(Color c)
    {
        return "(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")";
    }

    static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("music ").Append(SoundManager.CurrentMusic ?? "-").Append(" vol ").Append(F(SoundManager.MusicVolume))
          .Append(", sfx vol ").Append(F(SoundManager.SFXVolume)).Append(" last ").Append(SoundManager.LastSFX ?? "-");
        if (path.Length == 0)
        {
            foreach (GameObject root in Host.Roots().Where(g => g.activeSelf))
            {
                Dump(sb, root, 0);
            }
            return sb.ToString();
        }
        GameObject go = Live(path, out string why);
        if (go == null)
        {
            return why;
        }
        Dump(sb, go, 0);
        return sb.ToString();
    }

    static void Dump(StringBuilder sb, GameObject go, int depth)
    {
        sb.Append('\n').Append(' ', depth * 2).Append(go.name);
        Transform t = go.transform;
        if (t.localScale != Vector3.one)
        {
            sb.Append(" scale=").Append(F(t.localScale.x));
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text x:
                    sb.Append(" \"").Append((x.text ?? "").Replace("\n", "\\n")).Append('"');
                    break;
                case Image x:
                    sb.Append(" img=").Append(x.sprite == null ? "-" : x.sprite.name.Substring(x.sprite.name.LastIndexOf('/') + 1));
                    break;
                case Button x:
                    sb.Append(x.enabled ? " [button]" : " [button disabled]");
                    break;
                case Animator x:
                    sb.Append(" anim=").Append(x.CurrentState ?? "-");
                    if (x.CurrentState != null)
                    {
                        sb.Append(" t=").Append(F(x.GetCurrentAnimatorStateInfo(0).normalizedTime));
                    }
                    if (x.speed != 1)
                    {
                        sb.Append(" speed=").Append(F(x.speed));
                    }
                    break;
                case DOTweenAnimation x:
                    sb.Append(x.IsPlaying ? " tween playing" : " tween paused").Append(" x=").Append(F(t.localPosition.x));
                    break;
                case HomeFramer:
                    sb.Append(" x=").Append(F(t.localPosition.x));
                    break;
                case RandomTriggerAnim:
                    sb.Append(" Random=").Append(go.GetComponent<Animator>().GetInteger("Random"));
                    break;
                case RandomSetStartStatus:
                    sb.Append(" Start=").Append(go.GetComponent<Animator>().GetBool("Start"));
                    break;
                case ProgressBar x:
                    sb.Append(" progress=").Append(F(x.Progress));
                    break;
                case UUICenterOnChild x:
                    sb.Append(" page=").Append(x.CurrentPage);
                    break;
            }
            if (c is Graphic g && (g.color.r != 1 || g.color.g != 1 || g.color.b != 1 || g.color.a != 1))
            {
                sb.Append(" color=").Append(Col(g.color));
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf)
            {
                Dump(sb, t.GetChild(i).gameObject, depth + 1);
            }
        }
    }
}
