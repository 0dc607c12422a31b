// Stand-in for Unity's player: loads scene 0, then runs frames on commands read from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.LoadScene(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting on spaces with RemoveEmptyEntries lets several spaces separate words, and
            // a line of only spaces gives zero words and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                // A command with too few words, a number that does not parse or an unknown object
                // or method throws, and the message is printed with "! " so the loop keeps reading
                // the next line.
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    /// <summary>
    /// Invariant culture makes "1.5" parse the same on every machine; a comma decimal such as "1,5"
    /// throws a FormatException.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                // A count of 0 or a negative count runs no frame.
                for (int i = int.Parse(w[1]); i > 0; i--) EngineHost.Frame();
                break;
            case "press":
            case "move":
            case "release":
                // press sets only the pressed flag, release only the released flag and move
                // neither; z is always 0, and exactly one frame runs so that frame sees the new
                // mouse state.
                EngineHost.SetMouse(new Vector3(Num(w[1]), Num(w[2]), 0), w[0] == "press", w[0] == "release");
                EngineHost.Frame();
                break;
            case "click":
                Click(w[1], w[2]);
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("! commands: frames N, press X Y, move X Y, release X Y, click OBJECT METHOD, show");
                break;
        }
    }

    /// <summary>What a UI button's OnClick does: calls a public method on a component of the named object.</summary>
    public static void Click(string objectName, string method)
    {
        // The first object in SceneObjects order with the name wins, so a later object with the
        // same name is never reached.
        var go = EngineHost.SceneObjects.FirstOrDefault(g => g.name == objectName)
                 ?? throw new ArgumentException("no object named " + objectName);
        // Components are tried in GetComponents order, and only a public instance method taking no
        // arguments matches because of Type.EmptyTypes; the first match is invoked once and the
        // search stops.
        foreach (var c in go.GetComponents<Component>())
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
            if (m == null) continue;
            m.Invoke(c, null);
            return;
        }
        throw new ArgumentException(objectName + " has no " + method);
    }

    /// <summary>The screen as text: the active texts that can be seen, the player, the rope and the active objects by tag.</summary>
    public static string Show()
    {
        // activeInHierarchy also drops objects whose parent is inactive, such as children of the
        // inactive pages.
        var objects = EngineHost.SceneObjects.Where(g => g.activeInHierarchy).ToList();
        var s = new System.Text.StringBuilder();
        foreach (var go in objects)
        {
            var text = go.GetComponent<Text>();
            // Texts with alpha 0 are left out, such as the tutorial texts set to Color.clear;
            // newlines become " | " so each text stays on one output line.
            if (text != null && text.color.a > 0) s.AppendLine(go.name + ": " + text.text.Replace("\n", " | "));
        }
        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
            s.AppendLine("player: position " + player.transform.position + " velocity " + player.GetComponent<Rigidbody>().velocity);
        s.AppendLine("rope: " + Rope.ropeState);
        // One line per tag in tag order, counting only the active objects gathered above, for
        // example "tag Wall: 2".
        foreach (var g in objects.GroupBy(g => g.tag).OrderBy(g => g.Key))
            s.AppendLine("tag " + g.Key + ": " + g.Count());
        return s.ToString();
    }
}
