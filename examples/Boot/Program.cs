// The start of the game. Unity would open the first scene, whose objects carry SteamManager and GameInitialization,
// with the fade transition prefab in the project's Resources and the HUD camera in the scene; this does that host's
// part, then runs the frame loop until the game quits or the frame count (first argument, 600 by default) is reached.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public static class Boot
{
    static void Main(string[] args)
    {
        // The game saves in the user's Documents folder, which a desktop always has.
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
        OpenFirstScene();
        int run = EngineHost.Run(args.Length > 0 ? int.Parse(args[0]) : 600);
        Console.WriteLine("Frames run: " + run);
        Console.WriteLine("Level loaded: " + Application.loadedLevelName);
        string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        string save = Directory.GetDirectories(documents).Select(d => Path.Combine(d, SaveLoad.savename)).FirstOrDefault(File.Exists);
        Console.WriteLine("Save file: " + save);
    }

    public static void OpenFirstScene()
    {
        AddFadeTransitionPrefab();

        // The first scene; its Steam manager sets the language from Steam's before any text is shown.
        new GameObject("SteamManager").AddComponent<SteamManager>();
        new GameObject("HudCamera").AddComponent<Camera>();
        new GameObject("GameInitialization").AddComponent<GameInitialization>();
    }

    public static void AddFadeTransitionPrefab()
    {
        // Prefabs/Divers/FadeTransition: the black overlay with the loading sprite as first child, the logo and the stripes.
        GameObject fade = EngineHost.CreatePrefab("FadeTransition");
        fade.AddComponent<MeshRenderer>();
        GameObject loading = EngineHost.CreatePrefab("Loading");
        loading.AddComponent<SpriteRenderer>();
        loading.transform.SetParent(fade.transform);
        GameObject logo = EngineHost.CreatePrefab("Logo");
        MeshRenderer logoRenderer = logo.AddComponent<MeshRenderer>();
        logo.transform.SetParent(fade.transform);
        GameObject stripes = EngineHost.CreatePrefab("Stripes");
        stripes.AddComponent<MeshRenderer>();
        stripes.transform.SetParent(fade.transform);
        FadeTransitionScript transition = fade.AddComponent<FadeTransitionScript>();
        transition.logorender = logoRenderer;
        transition.StripeQuad = stripes.transform;
        transition.Mixer = EngineHost.CreateAsset<AudioMixer>("MainMixer");
        transition.LoadingCop = EngineHost.CreateAsset<Texture2D>("LoadingCop");
        transition.LoadingRioter = EngineHost.CreateAsset<Texture2D>("LoadingRioter");
        EngineHost.AddResource("Prefabs/Divers/FadeTransition", fade);
    }
}
