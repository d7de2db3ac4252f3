// Cycle recorders: a dumper in its zones; a shovel and an excavator filling a truck.
using System;
using System.Linq;
using AGXUnity.Model;
using TellaDor.Models.DeformableTerrain;
using TellaDor.Services;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Gui;
using TellaDor.Services.Infraction;
using TellaDor.Services.Network;
using TellaDor.Services.Traffic;
using TellaDor.Services.WorkFlow;
using TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.InputManagement;
using VehicleDynamics.Sensor;
using VehicleFactory;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Zenject;

public static partial class Program
{
    /// <summary>
    /// Builds a dumper first, then a shovel-cycle recorder and an excavator-cycle recorder in turn,
    /// and last a dumper under replay mode. All of them share one container with its workflow,
    /// vehicle, traffic and terrain services, and the method prints what each recorder reports.
    /// </summary>
    static partial void RunCycles()
    {
        var di = new DiContainer();
        var flow = new WorkFlowService();
        var vehicles = new VehicleService();
        var traffic = new GameObject("Traffic").AddComponent<TrafficService>();
        var terrain = new GameObject("Terrain", typeof(SceneryCargoManager)).AddComponent<DeformableTerrainAGXService>();
        // Simulation mode is bound here; the binding at the end of the method is made before the
        // replay dumper is injected, so that dumper receives replay mode.
        di.Bind<ISimulatorModes>(new SimulatorModesService(SimulatorModesService.Mode.Simulation));
        di.Bind<IWorkFlowService>(flow); di.Bind<IGuiService>(new GuiService()); di.Bind<IInputService>(new GameObject("Input").AddComponent<InputManager>());
        di.Bind<IVehicleService>(vehicles); di.Bind<ITrafficService>(traffic);
        di.Bind<IVehicleConfigurationParserService>(new VehicleConfigurationParserService());
        di.Bind<INetworkMessageService>(new NetworkMessageService(ClientScene.ConnectLocalServer()));
        // The terrain service is bound for the later injections and also injected directly,
        // because it was added with AddComponent and not through InjectGameObject.
        di.Bind<IDeformableTerrainsOperationsService>(terrain); di.Inject(terrain);
        new GameObject("Pit", typeof(AGXUnity.Model.DeformableTerrain));
        // traffic.dumper points at the truck, and in the shovel passes truck.AddCargo supplies the
        // amount that lands in its bed.
        var truck = new GameObject("Truck", typeof(TSTrafficAI)).AddComponent<UnloadZoneContainer>();
        traffic.dumper = truck.GetComponent<TSTrafficAI>();
        // Two trigger boxes of size 10 are centred at z=20 and z=60. Only the one at 20 (z < 40)
        // is made a load zone; the one at 60 keeps its default kind.
        foreach (int z in new[] { 20, 60 })
        {
            var box = new GameObject("Zone", typeof(UnloadZoneChecker)).AddComponent<Collider>();
            box.isTrigger = true; box.size = Vector3.one * 10; box.transform.position = Vector3.forward * z;
            if (z < 40) box.GetComponent<UnloadZoneChecker>().loadZone = UnloadZoneChecker.LoadZone.LoadZone;
        }
        var root = new GameObject("Dumper", typeof(VPVehicleController), typeof(DumperExtendedControl), typeof(DumperBodyLoad),
            typeof(DumperFrontBrakes), typeof(VehicleGearbox), typeof(SensorControllerComponent), typeof(DumperCycleComponent), typeof(VehicleComponentContainer));
        // The collider is on a child tagged Player on the P_UserVehicle layer, not on the dumper
        // root; the replay dumper gets a child with the same tag.
        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("P_UserVehicle") };
        player.transform.SetParent(root.transform); player.AddComponent<Collider>().size = new Vector3(3, 3, 5);
        // Injection comes before the first frame, and the workflow enters simulation only after
        // that frame.
        di.InjectGameObject(root); Engine.Frame(); flow.EnterSimulation();
        var t = root.transform;
        // Each stop is followed by one H press. With a box of size 10, the zone at 20 spans z 15
        // to 25, so the stop at 14 is just short of it and the stop at 20 is inside it.
        foreach (int z in new[] { 0, 14, 20 }) { CycleDrive(t, z); CycleKey(); }
        Engine.Run(12); CycleKey();
        // Vehicle-channel slot 12 is the slot the vehicles part sets for its gear 3 step.
        root.GetComponent<VPVehicleController>().data.Set(Channel.Vehicle, 12, 3);
        root.GetComponent<DumperExtendedControl>().frontBrakesEnabled = true;
        // tan(5.71°) ≈ 0.100, so the dumper drives to the zone at 60 on a 10% grade, in gear 3
        // with front brakes on.
        t.rotation = Quaternion.Euler(-5.71f, 0, 0); CycleDrive(t, 60);
        CycleDrive(t, 20);
        var d = root.GetComponent<IDumperCycle>();
        // Each recorded cycle prints as two halves, its load part and its unload part.
        foreach (var c in d.DumperLoadCycles) foreach (var s in new[] { c.LoadCycle, c.UnloadCycle })
                Console.WriteLine($"cycle {c.CycleNum}.{s.Type}: {s.Load}t {s.LoadPercent}% {s.Time}s/{s.AcculTime}s {s.Distance}m {s.AVGSlopePercent}% gear {s.AVGGear} ARC {s.ARC} {s.AVGSpeed}km/h");
        Console.WriteLine($"means {d.AVGCycleTime}s {d.AVGTruckDistance}m {root.GetComponent<DumperCycleComponent>().AVGCycleSpeed}km/h");
        GameObject.Destroy(root);
        foreach (var recorder in new[] { typeof(ShovelCycleComponent), typeof(ExcavatorCycleComponent) })
        {
            var shovel = new GameObject("Shovel", typeof(SensorControllerComponent), recorder, typeof(VehicleComponentContainer));
            shovel.AddComponent<ShovelDescriptor>().shovel = shovel.AddComponent<DeformableTerrainShovel>();
            vehicles.RegisterMainVehicle(shovel.AddComponent<UserVehicle>());
            var bucket = shovel.AddComponent<VehicleCargoContainer>();
            di.InjectGameObject(shovel);
            // Only the first recorder's pass starts the terrain service; the second finds it
            // ready.
            if (!terrain.IsServiceReady) terrain.InitializeInScene(null);
            var r = shovel.GetComponent<IShovelCycle>();
            // One pass: fill the bucket, press H, report an efficiency infraction, move 3 units
            // over 2 s, put the landed amount into the truck, empty the bucket, then wait. Pass(8,
            // 7, 3) carries 8 but lands 7.
            void Pass(float cargo, float landed, float wait)
            {
                bucket.SetCargo(cargo); CycleKey();
                shovel.GetComponent<CycleComponent>().OnInfraction(new InfractionEventData { Category = Category.Efficiency });
                shovel.transform.position += Vector3.forward * 3; Engine.Run(2);
                truck.AddCargo(landed); bucket.SetCargo(0); Engine.Run(wait);
            }
            CycleKey(); bucket.SetCargo(8); CycleKey();
            // The loading point is set only after the first two key presses.
            traffic.loadingPoint = traffic.transform;
            // Landed amounts 7 and 9 come before the first E press, and 6 comes before the second.
            Pass(8, 7, 3); Pass(9, 9, 3); CycleKey(KeyCode.E);
            Pass(6, 6, 0.5f); CycleKey(KeyCode.E);
            Console.WriteLine($"{recorder.Name}: {r.CargosMoved}t {r.TotalSubcyclesCounter} passes; means {r.AVGTruckTime}s {r.AVGTruckLoad}t {r.AVGTruckDistance}m, pass {r.AVGCycleTime}s");
            foreach (var c in r.LoadCycles)
                Console.WriteLine($"truck {c.TruckNum}: {c.TruckLoad}t {c.TruckUnloads} unloads {c.TruckTime}s {c.TruckDistance}m; passes" +
                    string.Concat(c.shovelCycle.Select(p => $" {p.CycleNum}: {p.CycleLoad}t {p.CyclePercentLoad}% {p.CycleTime}s {p.CycleDistance}m eff {p.EfficiencyErrors};")));
            GameObject.Destroy(shovel);
        }
        di.Bind<ISimulatorModes>(new SimulatorModesService(SimulatorModesService.Mode.Replay));
        var replay = new GameObject("Replay dumper", typeof(SensorControllerComponent), typeof(DumperCycleComponent), typeof(VehicleComponentContainer));
        new GameObject("Player", typeof(Collider)) { tag = "Player" }.transform.SetParent(replay.transform);
        di.InjectGameObject(replay); Engine.Frame(); CycleDrive(replay.transform, 20);
        // A null cycle list prints as 0 because of ?. and ?? 0.
        Console.WriteLine("replay mode: " + (replay.GetComponent<IDumperCycle>().DumperLoadCycles?.Count ?? 0) + " cycles recorded");
    }

    /// <summary>
    /// The key stays pressed for exactly one frame.
    /// </summary>
    static void CycleKey(KeyCode key = KeyCode.H) { Input.Press(key); Engine.Frame(); Input.Release(key); }

    /// <summary>
    /// MoveTowards returns z itself once it is within 1/6, so the exact != test ends the loop; 0→14
    /// takes 84 frames and 14→20 takes 36. Each step also resets x and y to 0.
    /// </summary>
    static void CycleDrive(Transform t, float z) { for (; t.position.z != z; Engine.Frame()) t.position = Vector3.forward * Mathf.MoveTowards(t.position.z, z, 1 / 6f); }
}
