// Stand-in for the Unity player's start (not part of the game): builds the first scene, the
// splash, as its scene file would hold it, and steps frames until the splash loads the next scene.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        int loads = 0;
        SceneManager.RegisterScene(0, "Splash", BuildSplash);
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            loads++;
            Console.WriteLine("Loaded scene: " + scene.name);
        };
        BuildSplash();

        bool done = PlayerLoop.RunUntil(() => loads > 0 || PlayerLoop.QuitRequested, 60 * 60);
        PlayerLoop.Quit();
        return done ? 0 : 1;
    }

    public static void BuildSplash()
    {
        var go = new GameObject("Splash");
        GUITexture logo = go.AddComponent<GUITexture>();
        go.AddComponent<SplashScreen>().logoSplash = logo;
        // The first scene applies the saved display settings.
        go.AddComponent<GraphicsSetting>();
    }
}
