// The host's part: what the Unity editor, a scene and its installer would do. Each part builds the GameObjects a
// scene would hold, sets their inspector fields, binds the services, runs frames of the engine stand-in and prints
// what the components produced. `dotnet run --project example [vehicles|hud|trainee|instructor|cycles]`
using System;
using UnityEngine;

public static partial class Program
{
    public static void Main(string[] args)
    {
        string part = args.Length > 0 ? args[0] : "all";
        if (part == "all" || part == "vehicles") Part("Vehicles", () => RunVehicles());
        if (part == "all" || part == "hud") Part("Instructor station: dumper panel", () => RunHud());
        if (part == "all" || part == "trainee") Part("Deformable terrain: trainee station", () => RunTerrain(false));
        if (part == "all" || part == "instructor") Part("Deformable terrain: instructor station", () => RunTerrain(true));
        if (part == "all" || part == "cycles") Part("Work-cycle recorders", () => RunCycles());
    }

    static void Part(string title, Action run)
    {
        Engine.Reset();
        Console.WriteLine();
        Console.WriteLine("=== " + title + " ===");
        run();
    }

    static partial void RunVehicles();
    static partial void RunHud();
    static partial void RunTerrain(bool instructor);
    static partial void RunCycles();
}
