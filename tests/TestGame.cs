// Test helper: runs the game through the host player in-process, from a clean engine and game state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.UI;

static class TestGame
{
    public static GameManager Game => GameManager.Instance;

    /// <summary>
    /// Marks a lambda as a step of Run.
    /// </summary>
    public static Action Do(Action action) => action;

    public static Transform Find<T>(string path) where T : UIScene => UIManager.Instance.FindScene<T>().rootTransform.Find(path);

    public static string TextOf<T>(string path) where T : UIScene => Find<T>(path).GetComponent<Text>().text;

    /// <summary>
    /// Points the saves at a new empty folder.
    /// </summary>
    public static void NewSave()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
    }

    /// <summary>
    /// Starts the game in the player and feeds it the steps: a string is a player command, an Action runs
    /// in between (to look at or change the game). Saves stay in the current folder. Returns the output.
    /// </summary>
    public static string Run(params object[] steps)
    {
        Host.Reset();
        GoogleMobileAds.Api.MobileAds.FailLoads = false;
        UnityEngine.Purchasing.UnityPurchasing.StandInPays = false;
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            Type baseType = type.BaseType;
            if (baseType != null && baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Singleton<>))
            {
                baseType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }
        StringWriter output = new StringWriter();
        Program.Run(new Script(steps), output);
        return output.ToString();
    }

    class Script : TextReader
    {
        readonly Queue<object> steps;

        public Script(object[] steps)
        {
            this.steps = new Queue<object>(steps);
        }

        public override string ReadLine()
        {
            while (steps.Count > 0)
            {
                object step = steps.Dequeue();
                if (step is Action action)
                {
                    action();
                }
                else
                {
                    return (string)step;
                }
            }
            return null;
        }
    }
}
