// Stand-in for the Unity player: a console host that builds the scenes, runs frames and reads commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Run(Console.In, Console.Out);
    }

    /// <summary>Starts the game, runs the commands read from input, then ends the scene (MainScene saves).</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        Host.RegisterScene("Start", () => new GameObject("StartScene").AddComponent<StartScene>());
        Host.RegisterScene("Main", () => new GameObject("MainScene").AddComponent<MainScene>());
        SceneManager.LoadScene("Start");
        for (int frame = 0; frame < 300 && !Host.Roots.Exists(root => root.name == "MainScene"); frame++)
        {
            Host.RunFrame();
        }
        Host.RunFrame();
        float x = 0, y = 0;
        bool down = false;
        string line;
        while ((line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(' ', 2);
            string command = words[0], argument = words.Length > 1 ? words[1].Trim() : "";
            string[] numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (command == "")
            {
                continue;
            }
            else if (command == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
            {
                // Each second of wait is a fixed 30 frames, so 0.5 runs 15 frames whatever the
                // real time, while frames in the Unity player follow the clock.
                for (int frame = (int)Math.Round(seconds * 30); frame > 0; frame--)
                {
                    Host.RunFrame();
                }
            }
            else if (command == "click")
            {
                var target = Objects().Find(entry => entry.Object.GetComponent<Button>() != null && EndsWith(entry.Path, argument));
                if (target.Object == null)
                {
                    output.WriteLine("error: no button " + argument);
                    continue;
                }
                // onClick is invoked directly, skipping the pointer events and the interactable
                // check that a real Button click passes through.
                target.Object.GetComponent<Button>().onClick.Invoke();
                Host.RunFrame();
            }
            else if ((command == "down" || command == "move" || command == "up") && argument != "")
            {
                if (numbers.Length == 2 && float.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float pointX)
                    && float.TryParse(numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float pointY))
                {
                    x = pointX;
                    y = pointY;
                }
                else
                {
                    var target = Objects().Find(entry => EndsWith(entry.Path, argument));
                    if (target.Object == null)
                    {
                        output.WriteLine("error: no object " + argument);
                        continue;
                    }
                    Vector2 centre = Centre(target.Object);
                    x = centre.x;
                    y = centre.y;
                }
                down = command == "down" || command == "move" && down;
                Host.SetPointer(x, y, down);
                Host.RunFrame();
            }
            else if (command == "tap")
            {
                Host.SetPointer(x, y, true);
                Host.RunFrame();
                Host.SetPointer(x, y, down = false);
                Host.RunFrame();
            }
            else if (command == "show")
            {
                Show(output);
            }
            else
            {
                output.WriteLine("error: unknown command " + line.Trim());
            }
        }
        Host.Reset();
    }

    static bool EndsWith(string path, string end)
    {
        return path == end || path.EndsWith("/" + end);
    }

    /// <summary>Active objects in draw order with their paths; a repeated sibling name gets #2, #3...</summary>
    static List<(string Path, GameObject Object)> Objects()
    {
        var list = new List<(string Path, GameObject Object)>();
        Add(Host.Roots.ConvertAll(root => root.transform), "", list);
        return list;
    }

    static void Add(List<Transform> children, string prefix, List<(string Path, GameObject Object)> list)
    {
        var seen = new Dictionary<string, int>();
        foreach (Transform child in children)
        {
            string name = child.gameObject.name;
            int count = seen[name] = seen.GetValueOrDefault(name) + 1;
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            string path = prefix + name + (count > 1 ? "#" + count : "");
            list.Add((path, child.gameObject));
            var grandChildren = new List<Transform>();
            for (int i = 0; i < child.childCount; i++)
            {
                grandChildren.Add(child.GetChild(i));
            }
            Add(grandChildren, path + "/", list);
        }
    }

    static Vector2 Centre(GameObject obj)
    {
        Vector3 position = obj.transform.position;
        if (!(obj.transform is RectTransform rectTransform))
        {
            return new Vector2(position.x, position.y);
        }
        Vector3 scale = rectTransform.lossyScale;
        Rect rect = rectTransform.rect;
        return new Vector2(position.x + (0.5f - rectTransform.pivot.x) * rect.width * scale.x,
            position.y + (0.5f - rectTransform.pivot.y) * rect.height * scale.y);
    }

    static void Show(TextWriter output)
    {
        foreach (var (path, obj) in Objects())
        {
            Text text = obj.GetComponent<Text>();
            Image image = obj.GetComponent<Image>();
            Button button = obj.GetComponent<Button>();
            Slider slider = obj.GetComponent<Slider>();
            Vector2 centre = Centre(obj);
            bool offScreen = Math.Abs(centre.x) > 5000 || Math.Abs(centre.y) > 5000;
            if (text == null && (offScreen || image == null && button == null && slider == null))
            {
                continue;
            }
            var shown = new StringBuilder(path + " @" + (int)Math.Round(centre.x) + "," + (int)Math.Round(centre.y));
            if (text != null)
            {
                shown.Append(" \"" + (text.text ?? "").Replace("\n", "\\n") + "\"");
            }
            if (image != null)
            {
                Sprite sprite = image.overrideSprite ?? image.sprite;
                shown.Append(" image=" + (sprite == null ? "-" : sprite.name));
            }
            if (slider != null)
            {
                shown.Append(" slider=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            }
            if (button != null)
            {
                shown.Append(" [button]");
            }
            output.WriteLine(shown);
        }
        bool music = false;
        foreach (GameObject root in Host.Roots)
        {
            foreach (AudioSource source in root.GetComponentsInChildren<AudioSource>())
            {
                if (source.isPlaying && source.loop && source.clip != null)
                {
                    output.WriteLine("music: " + source.clip.name);
                    music = true;
                }
            }
        }
        if (!music)
        {
            output.WriteLine("music: -");
        }
    }
}
