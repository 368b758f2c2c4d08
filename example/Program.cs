// The host's part, what the Unity player does: builds the scene asked for, then reads commands
// from standard input, one a line, until its end, and runs frames and input as they say.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

List<string> words = args.ToList();
// Takes a named option out of the words and gives its value, so that only the scene and the event
// id stay; a name last in the line, with no value after it, gives null and stays. With
// EventRanking --screen 800x600 42, screen is 800x600 and the words become EventRanking, 42.
string Option(string name)
{
    int i = words.IndexOf(name);
    if (i < 0 || i + 1 >= words.Count)
        return null;
    string value = words[i + 1];
    words.RemoveRange(i, 2);
    return value;
}
string platform = Option("--platform"), screen = Option("--screen");
if (words.Count == 0)
{
    Console.Error.WriteLine("usage: Example SCENE [EVENTID] [--platform NAME] [--screen WxH]; the scenes: " + string.Join(", ", Scenes.Names));
    return 2;
}
// The scene is built before the platform and screen are set, since Build begins with Engine.Reset,
// which would put them back to their launch values.
Scenes.Build(words[0], words.ElementAtOrDefault(1));
if (platform != null)
    Application.platform = Enum.Parse<RuntimePlatform>(platform);
if (screen != null)
{
    Screen.width = int.Parse(screen.Split('x')[0]);
    Screen.height = int.Parse(screen.Split('x')[1]);
}

float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] w = line.Trim().Split(' ');
    string rest = string.Join(' ', w.Skip(1));
    try
    {
        switch (w[0])
        {
            case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Engine.Frame(); break;
            case "click": Engine.Click = rest; break;
            case "key": Engine.Keys.Add(rest); break;
            // The axis name may hold spaces, so all words but the last make the name: axis Mouse X
            // 0.5 sets the axis Mouse X to 0.5.
            case "axis": Engine.Axes[string.Join(' ', w[1..^1])] = Number(w[^1]); break;
            case "mouse": Engine.MouseDown = w[1] == "1"; break;
            case "scroll": Engine.Scroll = new Vector2(0, Number(w[1])); break;
            case "pref": PlayerPrefs.SetString(w[1], string.Join(' ', w[2..])); break;
            // The object name may hold spaces; the last two words are the method and its int
            // value, as in send Socket test OnMessage 3.
            case "send": Engine.SendMessage(string.Join(' ', w[1..^2]), w[^2], int.Parse(w[^1])); break;
            case "show": Console.Write(Engine.ScreenText()); break;
            case "": break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
    {
        Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
    }
}
return 0;
