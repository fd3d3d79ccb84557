// The start: it does the engine's part for src/. It registers the scenes that Scenes builds, connects
// the four pads, loads scene 0 and plays an input script, one command a line:
//   seed N                      sets the random seed
//   pad N [start] [a] [b] [lb] [rb] [lt=F] [rt=F] [lx=F] [ly=F] [rx=F] [ry=F]
//                               holds these on pad N (1-4) until its next pad line; the rest is let go
//   pad N off                   unplugs pad N until its next pad line
//   run N                       runs N frames (50 a second)
//   move NAME X Y Z [HEADING]   places an object, as the missing walking animations would
//   press NAME                  presses a menu button: calls the handler bound to it
//   show NAME                   prints an object, its children and its components' state
//   rumble                      prints the motor levels set on each pad
// NAME is an object's name or a path "Name/Child"; "Name#2/Child" starts at the second object of that name.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

public static class Runner
{
    public static void Main(string[] args)
    {
        Boot();
        foreach (string line in File.ReadLines(args[0]))
        {
            if (Engine.Quit) break;
            Console.Write(Do(line));
        }
        if (Engine.Quit) Console.WriteLine("[frame " + Time.frameCount + "] the program quit");
    }

    public static void Boot()
    {
        Scenes.Register();
        for (int i = 0; i < 4; i++)
        {
            GamePad.States[i] = new GamePadState { IsConnected = true };
            GamePad.SetVibration((PlayerIndex)i, 0, 0);
        }
        Engine.Boot(0);
    }

    /// <summary>Carries out one command; returns what it shows.</summary>
    public static string Do(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        switch (w[0])
        {
            case "seed":
                UnityEngine.Random.seed = int.Parse(w[1]);
                break;
            case "pad":
                GamePad.States[int.Parse(w[1]) - 1] = Pad(w.Skip(2).ToArray());
                break;
            case "run":
                for (int i = int.Parse(w[1]); i > 0 && !Engine.Quit; i--) Engine.Frame();
                break;
            case "move":
                Transform t = Find(w[1]).transform;
                t.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
                if (w.Length > 5) t.eulerAngles = new Vector3(0, float.Parse(w[5]), 0);
                break;
            case "press":
                Button button = Find(w[1]).GetComponent<Button>();
                if (button.enabled && button.gameObject.activeInHierarchy) button.onClick();
                break;
            case "show":
                return Show(Find(line.Trim().Substring(4).Trim()));
            case "rumble":
                return "[frame " + Time.frameCount + "] rumble:" + string.Concat(Enumerable.Range(0, 4).Select(i => " pad " + (i + 1) + " " + GamePad.Vibration[i, 0] + "/" + GamePad.Vibration[i, 1])) + "\n";
            default:
                throw new FormatException("unknown command: " + line);
        }
        return "";
    }

    static GamePadState Pad(string[] held)
    {
        GamePadState s = new GamePadState { IsConnected = true };
        foreach (string h in held)
        {
            string[] kv = h.Split('=');
            float v = kv.Length > 1 ? float.Parse(kv[1]) : 0;
            switch (kv[0])
            {
                case "off": s.IsConnected = false; break;
                case "start": s.Buttons.Start = ButtonState.Pressed; break;
                case "a": s.Buttons.A = ButtonState.Pressed; break;
                case "b": s.Buttons.B = ButtonState.Pressed; break;
                case "lb": s.Buttons.LeftShoulder = ButtonState.Pressed; break;
                case "rb": s.Buttons.RightShoulder = ButtonState.Pressed; break;
                case "lt": s.Triggers.Left = v; break;
                case "rt": s.Triggers.Right = v; break;
                case "lx": s.ThumbSticks.Left.X = v; break;
                case "ly": s.ThumbSticks.Left.Y = v; break;
                case "rx": s.ThumbSticks.Right.X = v; break;
                case "ry": s.ThumbSticks.Right.Y = v; break;
                default: throw new FormatException("unknown pad control: " + h);
            }
        }
        return s;
    }

    /// <summary>A scene object by name or path, inactive ones too.</summary>
    public static GameObject Find(string name)
    {
        string[] path = name.Split(new[] { '/' }, 2), parts = path[0].Split('#');
        GameObject found = Engine.SceneObjects().Where(g => g.name == parts[0]).ElementAtOrDefault(parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0);
        if (found != null && path.Length > 1) found = found.transform.FindChild(path[1])?.gameObject;
        return found ?? throw new ArgumentException("no object " + name);
    }

    static string Show(GameObject g)
    {
        StringBuilder s = new StringBuilder();
        s.AppendFormat("[frame {0}] {1}: {2}, tag {3}, layer {4}, position {5}, rotation {6}\n", Time.frameCount, g.name,
            g.activeInHierarchy ? "active" : "inactive", g.tag, g.layer, g.transform.position, g.transform.eulerAngles);
        s.AppendLine("  children: " + string.Join(", ", g.transform.Cast<Transform>().Select(c => c.name)));
        foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            s.Append("  " + c.GetType().Name + ":");
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    s.Append(" " + f.Name.Split('<', '>').First(n => n != "") + "=" + Format(f.GetValue(c)));
            s.AppendLine();
        }
        return s.ToString();
    }

    static string Format(object value)
    {
        if (value == null) return "null";
        if (value is UnityEngine.Object o) return o.name;
        if (value is string text) return "\"" + text.Replace("\n", "\\n") + "\"";
        if (value is IDictionary d) return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(d[k]))) + "}";
        if (value is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
        return value is Delegate m ? m.Method.Name : value.ToString();
    }
}
