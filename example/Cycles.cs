// The cycle recorders' scene: a dumper driven through its load and haul zones, then a shovel and an excavator
// loading a dumper pass by pass.
using System;
using System.Linq;
using TellaDor.Models.DeformableTerrain;
using TellaDor.Services;
using TellaDor.Services.Gui;
using TellaDor.Services.Infraction;
using TellaDor.Services.WorkFlow;
using TellaDor.SimulatorModes;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.InputManagement;
using VehicleDynamics.Sensor;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Zenject;

public static partial class Program
{
    static partial void RunCycles()
    {
        var workFlow = new WorkFlowService();
        DiContainer di = CycleServices(workFlow);
        UnloadZoneChecker load = Zone("LoadZone", UnloadZoneChecker.LoadZone.LoadZone, 20);
        Zone("HaulZone", UnloadZoneChecker.LoadZone.None, 60);
        GameObject dumper = CycleDumper(di);
        Engine.Frame();
        workFlow.EnterSimulation();

        var body = dumper.GetComponent<DumperBodyLoad>();
        var vehicle = dumper.GetComponent<VPVehicleController>();
        Horn();
        Drive(dumper.transform, 14);
        Horn();
        Drive(dumper.transform, 20);
        Horn();
        Engine.Run(11);
        Console.WriteLine("body load " + body.GetCurrentLoad() + " t");
        Horn();
        vehicle.data.Set(Channel.Vehicle, 12, 3);
        dumper.GetComponent<DumperExtendedControl>().frontBrakesEnabled = true;
        dumper.transform.rotation = Quaternion.Euler(-5.71f, 0, 0);
        Drive(dumper.transform, 60);
        dumper.GetComponent<CycleComponent>().OnInfraction(new InfractionEventData { Category = Category.Security });
        body.SetLoadPercentage(0);
        dumper.transform.rotation = Quaternion.Euler(5.71f, 180, 0);
        Drive(dumper.transform, 20);
        Engine.Run(1);

        var cycles = dumper.GetComponent<IDumperCycle>();
        foreach (DumperLoadCycle c in cycles.DumperLoadCycles)
            foreach (DumperLoadCycle.DumperSubcycle s in new[] { c.LoadCycle, c.UnloadCycle })
                Console.WriteLine($"cycle {c.CycleNum} type {s.Type}: load {s.Load} t {s.LoadPercent}%, time {s.Time} s, accul {s.AcculTime} s, " +
                    $"{s.Distance} m, slope {s.AVGSlopePercent}%, gear {s.AVGGear}, ARC {s.ARC}, security {s.SecurityErrors}");
        Console.WriteLine($"AVGCycleTime {cycles.AVGCycleTime} s, AVGTruckDistance {cycles.AVGTruckDistance} m");
    }

    // The scene's installer: the mode, the work flow, the popups and the trainee's keys.
    static DiContainer CycleServices(WorkFlowService workFlow, SimulatorModesService.Mode mode = SimulatorModesService.Mode.Simulation)
    {
        var di = new DiContainer();
        var input = new GameObject("Input").AddComponent<InputManager>();
        di.Bind<ISimulatorModes>(new SimulatorModesService(mode));
        di.Bind<IWorkFlowService>(workFlow);
        di.Bind<IGuiService>(new GuiService());
        di.Bind(input);
        di.Bind<IInputService>(input);
        return di;
    }

    static UnloadZoneChecker Zone(string name, UnloadZoneChecker.LoadZone type, float z)
    {
        var zone = new GameObject(name).AddComponent<UnloadZoneChecker>();
        zone.loadZone = type;
        zone.transform.position = new Vector3(0, 0, z);
        Collider trigger = zone.gameObject.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(10, 6, 10);
        return zone;
    }

    // The dumper prefab: vehicle, help, body load, adapters, sensor, recorder and the "Player" collider.
    static GameObject CycleDumper(DiContainer di)
    {
        var root = new GameObject("Dumper");
        root.AddComponent<VPVehicleController>();
        root.AddComponent<DumperExtendedControl>();
        root.AddComponent<DumperBodyLoad>();
        root.AddComponent<DumperFrontBrakes>();
        root.AddComponent<VehicleGearbox>();
        root.AddComponent<SensorControllerComponent>();
        root.AddComponent<DumperCycleComponent>();
        root.AddComponent<VehicleComponentContainer>();
        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("P_UserVehicle") };
        player.transform.SetParent(root.transform);
        player.AddComponent<Collider>().size = new Vector3(3, 3, 5);
        di.InjectGameObject(root);
        return root;
    }

    static void Horn()
    {
        Input.Press(KeyCode.H);
        Engine.Frame();
        Input.Release(KeyCode.H);
    }

    // Drives along z at 10 m/s to the given z.
    static void Drive(Transform vehicle, float z)
    {
        while (Mathf.Abs(vehicle.position.z - z) > 0.01f)
        {
            Vector3 p = vehicle.position;
            vehicle.position = new Vector3(p.x, p.y, Mathf.MoveTowards(p.z, z, 10 / 60f));
            Engine.Frame();
        }
    }
}
