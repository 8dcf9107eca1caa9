// The start: does the host's part that Unity plays on the phone. It gives the settings, registers
// what each scene holds (the scripts on the objects the code finds, with the inspector fields the
// code reads) and loads the first scene, then runs the frame loop on standard input and output.
// Usage: dotnet run --project example -- [data folder]
using System;
using System.IO;
using UnityEngine;

public static partial class Program {
    public const string VERSION = "2.1.7";
    public const string IDENTIFIER = "com.example.storygame";

    public static int Main(string[] args) {
        string dataPath = args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), IDENTIFIER);
        EngineHost.setup(VERSION, IDENTIFIER, Path.Combine(AppContext.BaseDirectory, "Resources"), dataPath);
        registerScenarioScene();
        registerQuestScene();
        registerStartQuestScene();
        registerShopScene();
        registerRatingScene();
        EngineHost.loadScene("ScenarioScene");
        return EngineHost.run();
    }

    /// <summary>A root object of the scene being built, with the given scripts added in order.</summary>
    private static GameObject make(string name, params Type[] scripts) {
        GameObject go = new GameObject(name);
        foreach (Type script in scripts) {
            go.AddComponent(script);
        }
        return go;
    }
}
