// Stand-in for the Unity player: the command interpreter (run, wait, show, click, tap, touch/move/release, type, scroll, quit).
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCommands
{
    public bool Quit { get; private set; }

    /// <summary>Boots like the player: the object carrying launch, then the first scene, then one frame.</summary>
    public static void Boot(string scene)
    {
        new GameObject("launch").AddComponent<launch>();
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        EngineHost.Step();
    }

    /// <summary>Runs one command line and returns what it did.</summary>
    public string Execute(string line)
    {
        string[] w = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        string rest = line.Trim().Substring(w[0].Length).Trim();
        try
        {
            switch (w[0])
            {
                case "run": EngineHost.Step(Int(w, 1, 1)); return "ran to frame " + Time.frameCount;
                case "wait": EngineHost.StepSeconds(Num(w, 1)); return "waited to " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s (frame " + Time.frameCount + ")";
                case "show": return Show();
                case "click": return Click(rest);
                case "tap":
                    {
                        string hit = HitName(Num(w, 1), Num(w, 2));
                        EngineHost.Touch(Num(w, 1), Num(w, 2)); EngineHost.Step(); EngineHost.Release(); EngineHost.Step();
                        return "tapped " + w[1] + "," + w[2] + (hit != null ? " on " + hit : " (no collider there)");
                    }
                case "touch": EngineHost.Touch(Num(w, 1), Num(w, 2)); EngineHost.Step(); return "touch down at " + w[1] + "," + w[2];
                case "move": EngineHost.Move(Num(w, 1), Num(w, 2)); EngineHost.Step(); return "touch moved to " + w[1] + "," + w[2];
                case "release": EngineHost.Release(); EngineHost.Step(); return "touch released";
                case "type": return Type(w.Length > 1 ? w[1] : "", w.Length > 2 ? rest.Substring(w[1].Length).Trim() : "");
                case "scroll": return Scroll(w[1], Num(w, 2));
                case "quit": Quit = true; return "quit";
                default: return "unknown command: " + w[0];
            }
        }
        catch (System.Exception e) when (e is System.FormatException || e is System.IndexOutOfRangeException)
        {
            return "bad arguments: " + line.Trim();
        }
        catch (System.Exception e)
        {
            return "exception in " + w[0] + ": " + e;
        }
    }

    static float Num(string[] w, int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }
    static int Int(string[] w, int i, int dflt) { return w.Length > i ? int.Parse(w[i], CultureInfo.InvariantCulture) : dflt; }

    static string Show()
    {
        var sb = new StringBuilder("scene: " + EngineHost.ActiveScene);
        foreach (GameObject g in EngineHost.AllGameObjects())
        {
            if (!g.activeInHierarchy) continue;
            string path = EngineHost.PathOf(g);
            foreach (Component c in g.GetComponents<Component>())
            {
                if (c is Text t && t.enabled) sb.Append("\n  text   ").Append(path).Append(": \"").Append(t.text).Append('"');
                else if (c is Button b) sb.Append("\n  button ").Append(path).Append(Usable(b) ? "" : " (not interactable)");
                else if (c is InputField f) sb.Append("\n  input  ").Append(path).Append(": \"").Append(f.text).Append('"');
            }
        }
        EngineHost.CallOnGUI();
        foreach (string l in GUI.drawnLabels) sb.Append("\n  gui label: ").Append(l);
        foreach (string b in GUI.drawnButtons) sb.Append("\n  gui button: ").Append(b);
        return sb.ToString();
    }

    static bool Usable(Selectable s)
    {
        if (!s.interactable || !s.enabled) return false;
        // Every CanvasGroup up to the root is checked here, unlike Unity, which stops at the first
        // group whose ignoreParentGroups is set, so a parent group that Unity would skip can still
        // block the button.
        foreach (CanvasGroup g in s.GetComponentsInParentAll()) if (!g.interactable) return false;
        return true;
    }

    /// <summary>The active component of this type at PATH, else one whose name or path end is PATH;
    /// PATH#N takes the Nth of several such (repeated prefab cells share their paths).</summary>
    static T Lookup<T>(string path) where T : Component
    {
        int cut = path.LastIndexOf('#'), nth = 1, nthByName;
        if (cut > 0 && int.TryParse(path.Substring(cut + 1), out nth)) path = path.Substring(0, cut); else nth = 1;
        nthByName = nth;
        T byName = null;
        foreach (GameObject g in EngineHost.AllGameObjects())
        {
            if (!g.activeInHierarchy) continue;
            T c = g.GetComponents<T>().Length > 0 ? g.GetComponents<T>()[0] : null;
            if (c == null) continue;
            string p = EngineHost.PathOf(g);
            if (p == path) { if (--nth == 0) return c; continue; }
            if (byName == null && (g.name == path || p.EndsWith("/" + path)) && --nthByName == 0) byName = c;
        }
        return byName;
    }

    static string Click(string path)
    {
        Button b = Lookup<Button>(path);
        if (b != null)
        {
            string where = EngineHost.PathOf(b.gameObject);
            if (!Usable(b)) return "button " + where + " is not interactable";
            // The listeners are invoked directly, unlike a Unity click, which must reach the
            // button through an EventSystem raycast, so a button covered by another graphic is
            // still clicked here.
            b.onClick.Invoke();
            return "clicked " + where;
        }
        GUI.pressedButton = path;
        EngineHost.CallOnGUI();
        bool pressed = GUI.pressedButton == null;
        GUI.pressedButton = null;
        return pressed ? "clicked gui button " + path : "no button at " + path;
    }

    static string Type(string path, string text)
    {
        InputField f = Lookup<InputField>(path);
        if (f == null) return "no input field at " + path;
        string typed = "";
        foreach (char ch in text)
        {
            char c = f.onValidateInput != null ? f.onValidateInput(typed, typed.Length, ch) : ch;
            if (c != '\0' && (f.characterLimit <= 0 || typed.Length < f.characterLimit)) typed += c;
        }
        f.text = typed;
        f.onEndEdit.Invoke(f.text);
        return "typed into " + EngineHost.PathOf(f.gameObject) + ": \"" + f.text + "\"";
    }

    /// <summary>Sets the vertical position of the ScrollRect at PATH (1 = top, 0 = end).</summary>
    static string Scroll(string path, float v)
    {
        ScrollRect r = Lookup<ScrollRect>(path);
        if (r == null) return "no scroll view at " + path;
        r.verticalNormalizedPosition = v;
        return "scrolled " + EngineHost.PathOf(r.gameObject) + " to " + v.ToString(CultureInfo.InvariantCulture);
    }

    static string HitName(float x, float y)
    {
        Collider2D c = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0f)));
        return c != null ? EngineHost.PathOf(c.gameObject) : null;
    }
}

static class ComponentExtensions
{
    public static System.Collections.Generic.IEnumerable<CanvasGroup> GetComponentsInParentAll(this Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) yield return g;
    }
}
