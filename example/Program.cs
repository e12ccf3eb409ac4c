// The start: does the engine's part for the ad layer's scripts over the stand-ins in stubs/. It builds
// the scene, runs frames until the start-up requests are done, then takes button presses from
// standard input, one a line: a public method of AdsTestManager or LoadingAdsManager and an
// optional argument, e.g. "ShowBanner", "PurchaseProduct remove_ads", "LoadScene 1".
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.buildScenes.AddRange(new[] { "Assets/Scenes/Menu.unity", "Assets/Scenes/Gameplay.unity" });

GameScene scene = new GameScene(args.Length > 0 ? args[0] : "");
LoadingAdsManager loading = scene.Loading;
MonoBehaviour[] buttons = { scene.Panel, loading };

string shown = null;
RunFrames();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    if (words.Length == 0)
        continue;
    try
    {
        object[] arguments = words.Length == 1 ? new object[0] : int.TryParse(words[1], out int number) ? new object[] { number } : new object[] { words[1] };
        if (!Press(words[0], arguments) && !(words.Length == 2 && Press(words[0], new object[] { words[1] })))
            Console.WriteLine("No button " + line);
        RunFrames();
    }
    catch (Exception e)
    {
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
}

// Invokes the method as a Unity button would.
bool Press(string method, object[] arguments)
{
    foreach (MonoBehaviour target in buttons)
    {
        MethodInfo button = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly,
            null, Array.ConvertAll(arguments, argument => argument.GetType()), null);
        if (button == null)
            continue;
        button.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        return true;
    }
    return false;
}

// Runs frames while a request or a scene load goes on, printing the loading screen as it changes.
void RunFrames()
{
    bool busy;
    do
    {
        busy = Engine.Frame();
        if (loading.LoadingPercentage.text != shown)
            Console.WriteLine("Loading screen: " + (shown = loading.LoadingPercentage.text) + " (fill " + loading.LoadingFiller.fillAmount + ")");
        Thread.Sleep(10);
    } while (busy);
}
