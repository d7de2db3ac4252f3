using System;
using System.Linq;
using AGXUnity.Model;
using TellaDor.Services;
using TellaDor.Models.DeformableTerrain;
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
using Xunit;
using Zenject;

public class CycleTests : EngineFixture
{
    /// <summary>
    /// Bindings are keyed by contract type, and a later Bind replaces an earlier one. Inject fills
    /// only those [Inject] fields and properties whose type is bound, and passes null for unbound
    /// method parameters.
    /// </summary>
    readonly DiContainer di = new DiContainer();
    /// <summary>
    /// Kept in a field so Dumper can call EnterSimulation on the same instance the components were
    /// injected with.
    /// </summary>
    readonly WorkFlowService workFlow = new WorkFlowService();
    GameObject dumper;
    DumperCycleComponent cycles;

    void Services(SimulatorModesService.Mode mode)
    {
        // The input manager lives on its own GameObject, so InjectGameObject on a vehicle never
        // injects it; it is only bound, as the IInputService the vehicles' components receive.
        var input = new GameObject("Input").AddComponent<InputManager>();
        // The mode decides whether anything is recorded: the Instructor and Replay tests below
        // expect the cycle lists to stay null.
        di.Bind<ISimulatorModes>(new SimulatorModesService(mode));
        di.Bind<IWorkFlowService>(workFlow);
        di.Bind<IGuiService>(new GuiService());
        di.Bind<IInputService>(input);
    }

    static void Zone(UnloadZoneChecker.LoadZone type, float z)
    {
        // Each zone is a 10 x 6 x 10 trigger centred at z. So the load zone at 20 covers z 15 to
        // 25, and the None zone at 60 covers 55 to 65.
        var zone = new GameObject("Zone").AddComponent<UnloadZoneChecker>();
        zone.loadZone = type;
        zone.transform.position = new Vector3(0, 0, z);
        Collider trigger = zone.gameObject.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(10, 6, 10);
    }

    void Dumper(SimulatorModesService.Mode mode = SimulatorModesService.Mode.Simulation)
    {
        // Services must be bound before InjectGameObject runs, because Inject skips members whose
        // type is not yet bound.
        Services(mode);
        Zone(UnloadZoneChecker.LoadZone.LoadZone, 20);
        Zone(UnloadZoneChecker.LoadZone.None, 60);
        dumper = new GameObject("Dumper", typeof(VPVehicleController), typeof(DumperExtendedControl), typeof(DumperBodyLoad),
            typeof(DumperFrontBrakes), typeof(VehicleGearbox), typeof(SensorControllerComponent), typeof(DumperCycleComponent),
            typeof(VehicleComponentContainer));
        // The Player child carries the 3 x 3 x 5 box the zones are tested against. Centred on the
        // dumper, it spans z ±2.5: at 20 it lies wholly inside the load zone, at 14 it straddles
        // that zone's edge (11.5 to 16.5), and at 0 it is outside.
        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("P_UserVehicle") };
        player.transform.SetParent(dumper.transform);
        player.AddComponent<Collider>().size = new Vector3(3, 3, 5);
        // Injects every component of the dumper and its Player child, inactive ones included; one
        // frame then runs before simulation is entered.
        di.InjectGameObject(dumper);
        cycles = dumper.GetComponent<DumperCycleComponent>();
        Engine.Frame();
        // Simulation is entered only after the first frame, while the dumper is still at the
        // origin, outside both zones.
        workFlow.EnterSimulation();
    }

    void Drive(float z)
    {
        // MoveTowards never overshoots, so the loop ends exactly on z, and a dumper already within
        // 0.01 of z runs no frame. Each frame moves 10/60 units. The first test's Time of 4 for
        // the 40 units from 20 to 60 makes that 10 units a second, the asserted 36 km/h.
        while (Mathf.Abs(dumper.transform.position.z - z) > 0.01f)
        {
            dumper.transform.position = new Vector3(0, 0, Mathf.MoveTowards(dumper.transform.position.z, z, 10 / 60f));
            Engine.Frame();
        }
    }

    static void Press(KeyCode key)
    {
        // The key is down for exactly one frame, so the components see a single press; the release
        // reaches them on the next frame that runs.
        Input.Press(key);
        Engine.Frame();
        Input.Release(key);
    }

    GameObject shovel;
    ShovelCycleComponent loader;
    VehicleCargoContainer bucket;
    UnloadZoneContainer truck;
    TrafficService traffic;

    // A shovel (or excavator) with its bucket; the traffic service's dumper; the terrain service as the scene starts it.
    void Shovel(Type recorder, SimulatorModesService.Mode mode = SimulatorModesService.Mode.Simulation)
    {
        // The terrain service is bound and injected before the shovel exists, so the shovel's
        // components find IDeformableTerrainsOperationsService when they are injected.
        Services(mode);
        var vehicles = new VehicleService();
        di.Bind<IVehicleService>(vehicles);
        di.Bind<IVehicleConfigurationParserService>(new VehicleConfigurationParserService());
        di.Bind<INetworkMessageService>(new NetworkMessageService(ClientScene.ConnectLocalServer()));
        new GameObject("Pit", typeof(AGXUnity.Model.DeformableTerrain));
        // The truck is the traffic service's dumper. Its UnloadZoneContainer receives the cargo
        // that Pass lands, and the horn tests toggle and move its GameObject.
        truck = new GameObject("Truck", typeof(TSTrafficAI)).AddComponent<UnloadZoneContainer>();
        traffic = new GameObject("Traffic").AddComponent<TrafficService>();
        traffic.dumper = truck.GetComponent<TSTrafficAI>();
        di.Bind<ITrafficService>(traffic);
        var terrain = new GameObject("Services", typeof(SceneryCargoManager)).AddComponent<DeformableTerrainAGXService>();
        di.Bind<IDeformableTerrainsOperationsService>(terrain);
        di.InjectGameObject(terrain.gameObject);
        shovel = new GameObject("Shovel", typeof(UserVehicle), typeof(SensorControllerComponent), recorder, typeof(VehicleComponentContainer));
        // The descriptor points at the shovel's own DeformableTerrainShovel, which the terrain
        // tests expect initialisation to add to each terrain.
        shovel.AddComponent<ShovelDescriptor>().shovel = shovel.AddComponent<DeformableTerrainShovel>();
        // The shovel is registered as main vehicle before InitializeInScene, which runs last,
        // after the first frame; the terrain tests show initialisation binding the main vehicle.
        vehicles.RegisterMainVehicle(shovel.GetComponent<UserVehicle>());
        bucket = new GameObject("Bucket").AddComponent<VehicleCargoContainer>();
        bucket.transform.SetParent(shovel.transform);
        di.InjectGameObject(shovel);
        loader = shovel.GetComponent<ShovelCycleComponent>();
        Engine.Frame();
        terrain.InitializeInScene(null);
    }

    // A pass: cargo in the bucket, some of it lands in the dumper, the bucket is emptied to what is left.
    void Pass(float cargo, float landed, float left = 0)
    {
        // Setting cargo opens a pass and one second runs. Then the landed cargo reaches the truck
        // and the bucket is set to left. With left at 0, the pass closes about two seconds later,
        // as the first shovel test shows.
        bucket.SetCargo(cargo);
        Engine.Run(1);
        truck.AddCargo(landed);
        bucket.SetCargo(left);
    }

    /// <summary>
    /// The truck being loaded is the last entry of LoadCycles. After E ends a truck, that truck
    /// stays last until new cargo starts the next one.
    /// </summary>
    ShovelLoadCycle Truck { get { return loader.LoadCycles.Last(); } }

    /// <summary>
    /// Log entries are prefixed with their log type, so the tests match popup text with EndsWith.
    /// The value is null when no popup was logged.
    /// </summary>
    string LastPopup { get { return Logs.LastOrDefault(l => l.Contains("popup")); } }

    /// <summary>
    /// Drives 0 → 20 → 60 → 20. Entering the load zone opens a cycle whose load subcycle has type
    /// 0, reaching the None zone fills that subcycle in, and returning to the load zone starts
    /// cycle 2.
    /// </summary>
    [Fact]
    public void DumperCyclesFollowTheZonesAndSampleTheVehicle()
    {
        Dumper();
        dumper.GetComponent<VPVehicleController>().data.Set(Channel.Vehicle, 12, 2);
        Drive(20);
        Assert.Equal(0, cycles.DumperLoadCycles.Single().LoadCycle.Type);
        dumper.GetComponent<DumperBodyLoad>().SetLoadPercentage(0.5f);
        dumper.GetComponent<DumperExtendedControl>().frontBrakesEnabled = true;
        // A pitch of -5.71 degrees gives tan(5.71°) ≈ 0.1, the 10 percent AVGSlopePercent the
        // unload subcycle later reports.
        dumper.transform.rotation = Quaternion.Euler(-5.71f, 0, 0);
        Drive(60);
        DumperLoadCycle first = cycles.DumperLoadCycles.Single();
        // Load and LoadPercent of 50 come from SetLoadPercentage(0.5f). Distance 40 is the run
        // from 20 to 60, and Time 4 is that run at 10 units a second.
        Assert.Equal((50, 50, 4, 4, 40, true, 36), (first.LoadCycle.Load, first.LoadCycle.LoadPercent, first.LoadCycle.Time,
            first.LoadCycle.AcculTime, first.LoadCycle.Distance, first.LoadCycle.ARC, first.LoadCycle.AVGSpeed));
        dumper.GetComponent<VPVehicleController>().data.Set(Channel.Vehicle, 12, 0);
        Engine.Run(1);
        // After the second Set on the same channel and one second of running, the unload subcycle
        // is expected to hold type 1.
        Assert.Equal((1, 8, 10, 2), (first.UnloadCycle.Type, first.UnloadCycle.Distance, first.UnloadCycle.AVGSlopePercent, first.UnloadCycle.AVGGear));
        Drive(20);
        Assert.Equal(new[] { 1, 2 }, cycles.DumperLoadCycles.Select(c => c.CycleNum));
        // The expected values use C# integer division: (4 + 5) / 2 is 4 and (40 + 40) / 2 is 40.
        Assert.Equal(((4 + 5) / 2, (40 + 40) / 2), (cycles.AVGCycleTime, cycles.AVGTruckDistance));
        Assert.Equal((36 + first.UnloadCycle.AVGSpeed) / 2, cycles.AVGCycleSpeed);
        Assert.InRange(first.UnloadCycle.AVGSpeed, 20, 30);
    }

    /// <summary>
    /// Teleporting to 40 skips the load zone, so reaching the None zone with no cycle open records
    /// nothing. The list is empty rather than null because the mode is Simulation.
    /// </summary>
    [Fact]
    public void NoneZoneEnteredWhileIdleStartsNothing()
    {
        Dumper();
        dumper.transform.position = new Vector3(0, 0, 40);
        Drive(60);
        Assert.Empty(cycles.DumperLoadCycles);
    }

    /// <summary>
    /// The horn is refused at 0, outside the zone, and at 14, where the Player box straddles the
    /// zone's edge; it is accepted at 20, where the box lies wholly inside.
    /// </summary>
    [Fact]
    public void HornLoadsTheDumperOnlyWhollyInsideAZone()
    {
        Dumper();
        Press(KeyCode.H);
        Assert.EndsWith("Fuera de area de carga/descarga", LastPopup);
        Drive(14);
        Press(KeyCode.H);
        Assert.EndsWith("Posición incorrecta del dumper.", LastPopup);
        Drive(20);
        Engine.Run(2);
        Press(KeyCode.H);
        var body = dumper.GetComponent<DumperBodyLoad>();
        // Loading is gradual: 5 s after the horn the body is 40 to 50 percent loaded, and 12 s
        // after it the body is full.
        Engine.Run(5);
        Assert.InRange(body.LoadValueNormalized, 0.4f, 0.5f);
        Engine.Run(7);
        Assert.Equal(1, body.LoadValueNormalized);
        DumperLoadCycle.DumperSubcycle load = cycles.DumperLoadCycles.Single().LoadCycle;
        Assert.Equal((100, 3, 15), (load.LoadPercent, load.AcculTime, load.Time));
        // A second horn on a full dumper is refused with its own popup.
        Press(KeyCode.H);
        Assert.EndsWith("El dumper ya se ha cargado", LastPopup);
    }

    /// <summary>
    /// The first infraction comes before the dumper reaches the load zone and is not counted. The
    /// second, with the load subcycle open, counts once in the column of its category.
    /// </summary>
    [Theory]
    [InlineData(Category.Efficiency, 1, 0)]
    [InlineData(Category.Security, 0, 1)]
    public void DumperInfractionsCountOnlyWhileRecording(Category category, int efficiency, int security)
    {
        Dumper();
        cycles.OnInfraction(new InfractionEventData { Category = category });
        Drive(20);
        cycles.OnInfraction(new InfractionEventData { Category = category });
        DumperLoadCycle.DumperSubcycle load = cycles.DumperLoadCycles.Single().LoadCycle;
        Assert.Equal((efficiency, security), (load.EfficiencyErrors, load.SecurityErrors));
    }

    /// <summary>
    /// In Instructor mode DumperLoadCycles stays null rather than becoming an empty list.
    /// </summary>
    [Fact]
    public void DumperRecordsNothingOutsideSimulation()
    {
        Dumper(SimulatorModesService.Mode.Instructor);
        Drive(20);
        Drive(60);
        Assert.Null(cycles.DumperLoadCycles);
    }

    /// <summary>
    /// Both recorders are driven the same way through the bucket. Cargo 4 and then 8 in one frame
    /// opens a single pass, read as 80 percent. After Pass(8, 7) the pass already holds the 7
    /// landed, but it closes only after the empty bucket waits past 2 s (0 unloads at 1.9 s, 1 at
    /// 2.1 s). Cargo 5 then opens pass 2.
    /// </summary>
    [Theory]
    [InlineData(typeof(ShovelCycleComponent))]
    [InlineData(typeof(ExcavatorCycleComponent))]
    public void ShovelPassesOpenOnCargoAndCloseTwoSecondsAfterEmptying(Type recorder)
    {
        Shovel(recorder);
        bucket.SetCargo(4);
        bucket.SetCargo(8);
        Engine.Frame();
        Assert.Equal((1, 1, 80), (Truck.TruckNum, Truck.shovelCycle.Single().CycleNum, Truck.shovelCycle[0].CyclePercentLoad));
        Pass(8, 7);
        Engine.Run(1.9f);
        Assert.Equal((0, 7), (Truck.TruckUnloads, Truck.shovelCycle[0].CycleLoad));
        Engine.Run(0.2f);
        Assert.Equal((1, 80), (Truck.TruckUnloads, Truck.shovelCycle[0].CyclePercentLoad));
        bucket.SetCargo(5);
        Engine.Frame();
        Assert.Equal(new[] { 1, 2 }, Truck.shovelCycle.Select(p => p.CycleNum));
    }

    /// <summary>
    /// The rows are: 7 landed with 0.05 left closes the pass; nothing landed, or 0.2 left in the
    /// bucket, keeps the pass open through 3 s.
    /// </summary>
    [Theory]
    [InlineData(7, 0.05f, 1)]
    [InlineData(0, 0, 0)]
    [InlineData(7, 0.2f, 0)]
    public void APassClosesOnlyWhenCargoLandedAndTheBucketHoldsUnderOnePercent(float landed, float left, int unloads)
    {
        Shovel(typeof(ShovelCycleComponent));
        Pass(8, landed, left);
        Engine.Run(3);
        Assert.Equal(unloads, Truck.TruckUnloads);
    }

    /// <summary>
    /// The horn needs cargo in the bucket and a loading point. With both, it reactivates the hidden
    /// truck and moves it onto the point; a press while that truck is loading is refused.
    /// </summary>
    [Fact]
    public void ShovelHornPlacesTheDumperWhenThereIsCargo()
    {
        Shovel(typeof(ShovelCycleComponent));
        Press(KeyCode.H);
        Assert.EndsWith("No hay suficiente carga", LastPopup);
        bucket.SetCargo(5);
        Press(KeyCode.H);
        Assert.EndsWith("No es posible colocar el dumper en esa posición", LastPopup);
        traffic.loadingPoint = new GameObject("Loading point").transform;
        traffic.loadingPoint.position = new Vector3(4, 0, 9);
        truck.gameObject.SetActive(false);
        Press(KeyCode.H);
        Assert.True(truck.gameObject.activeSelf);
        Assert.Equal(new Vector3(4, 0, 9), truck.transform.position);
        Press(KeyCode.H);
        Assert.EndsWith("Actualmente se está cargando un dumper, ciérrelo antes de continuar.", LastPopup);
    }

    /// <summary>
    /// Pressing E while no truck is loaded must not log an exception. Two passes then land 7 and 9,
    /// so CargosMoved is 16 over 2 subcycles. E ends the truck, hides it and fills the averages.
    /// </summary>
    [Fact]
    public void EndOfTruckAveragesResetsAndRemovesTheDumper()
    {
        Shovel(typeof(ShovelCycleComponent));
        traffic.loadingPoint = traffic.transform;
        Press(KeyCode.E);
        Assert.DoesNotContain(Logs, l => l.StartsWith("Exception"));
        Pass(8, 7);
        Press(KeyCode.H);
        Engine.Run(3);
        Pass(9, 9);
        Engine.Run(1);
        Press(KeyCode.E);
        Engine.Run(2);
        Assert.Equal((1, 16, 2), (Truck.TruckUnloads, loader.CargosMoved, loader.TotalSubcyclesCounter));
        Assert.Equal((Truck.TruckTime, 16, 3), (loader.AVGTruckTime, loader.AVGTruckLoad, loader.AVGCycleTime));
        Assert.False(truck.gameObject.activeSelf);
        bucket.SetCargo(3);
        Engine.Frame();
        // New cargo after E starts truck 2 at pass 1.
        Assert.Equal((2, 1), (Truck.TruckNum, Truck.shovelCycle.Single().CycleNum));
        // Ending the empty truck 2 averages in its load of 0: (16 + 0) / 2 is 8.
        Press(KeyCode.E);
        Press(KeyCode.E);
        Assert.Equal((16 + 0) / 2, loader.AVGTruckLoad);
    }

    [Theory]
    [InlineData(typeof(ShovelCycleComponent), 6)]
    [InlineData(typeof(ExcavatorCycleComponent), 0)]
    public void OnlyTheShovelRecordsDistances(Type recorder, int distance)
    {
        Shovel(recorder);
        bucket.SetCargo(8);
        // Both rows move the shovel to z 6 after its pass opens. The shovel records 6 as the truck
        // and pass distance; the excavator records 0.
        shovel.transform.position = new Vector3(0, 0, distance == 0 ? 6 : distance);
        Engine.Frame();
        Assert.Equal((distance, distance), (Truck.TruckDistance, Truck.shovelCycle[0].CycleDistance));
    }

    [Theory]
    [InlineData(Category.Efficiency, 1, 0)]
    [InlineData(Category.Security, 0, 1)]
    public void ShovelInfractionsCountOnlyOnAnOpenPass(Category category, int efficiency, int security)
    {
        Shovel(typeof(ShovelCycleComponent));
        // With no pass open this infraction is dropped. No frame runs between SetCargo and the
        // next infraction, so the pass is expected to open as soon as cargo is set.
        loader.OnInfraction(new InfractionEventData { Category = category });
        bucket.SetCargo(8);
        loader.OnInfraction(new InfractionEventData { Category = category });
        Assert.Equal((efficiency, security), (Truck.shovelCycle[0].EfficiencyErrors, Truck.shovelCycle[0].SecurityErrors));
    }

    [Fact]
    public void ShovelRecordsNothingOutsideSimulation()
    {
        // In Replay mode LoadCycles stays null even once there is cargo.
        Shovel(typeof(ShovelCycleComponent), SimulatorModesService.Mode.Replay);
        bucket.SetCargo(8);
        Engine.Frame();
        Assert.Null(loader.LoadCycles);
    }
}
