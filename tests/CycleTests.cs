using System.Linq;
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
using Xunit;
using Zenject;

public class CycleTests : EngineFixture
{
    readonly DiContainer di = new DiContainer();
    readonly WorkFlowService workFlow = new WorkFlowService();
    GameObject dumper;
    DumperCycleComponent cycles;

    void Services(SimulatorModesService.Mode mode)
    {
        var input = new GameObject("Input").AddComponent<InputManager>();
        di.Bind<ISimulatorModes>(new SimulatorModesService(mode));
        di.Bind<IWorkFlowService>(workFlow);
        di.Bind<IGuiService>(new GuiService());
        di.Bind(input);
    }

    static void Zone(UnloadZoneChecker.LoadZone type, float z)
    {
        var zone = new GameObject("Zone").AddComponent<UnloadZoneChecker>();
        zone.loadZone = type;
        zone.transform.position = new Vector3(0, 0, z);
        Collider trigger = zone.gameObject.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.size = new Vector3(10, 6, 10);
    }

    void Dumper(SimulatorModesService.Mode mode = SimulatorModesService.Mode.Simulation)
    {
        Services(mode);
        Zone(UnloadZoneChecker.LoadZone.LoadZone, 20);
        Zone(UnloadZoneChecker.LoadZone.None, 60);
        dumper = new GameObject("Dumper", typeof(VPVehicleController), typeof(DumperExtendedControl), typeof(DumperBodyLoad),
            typeof(DumperFrontBrakes), typeof(VehicleGearbox), typeof(SensorControllerComponent), typeof(DumperCycleComponent),
            typeof(VehicleComponentContainer));
        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("P_UserVehicle") };
        player.transform.SetParent(dumper.transform);
        player.AddComponent<Collider>().size = new Vector3(3, 3, 5);
        di.InjectGameObject(dumper);
        cycles = dumper.GetComponent<DumperCycleComponent>();
        Engine.Frame();
        workFlow.EnterSimulation();
    }

    void Drive(float z)
    {
        while (Mathf.Abs(dumper.transform.position.z - z) > 0.01f)
        {
            dumper.transform.position = new Vector3(0, 0, Mathf.MoveTowards(dumper.transform.position.z, z, 10 / 60f));
            Engine.Frame();
        }
    }

    static void Press(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame();
        Input.Release(key);
    }

    string LastPopup { get { return Logs.LastOrDefault(l => l.Contains("popup")); } }

    [Fact]
    public void DumperCyclesFollowTheZonesAndSampleTheVehicle()
    {
        Dumper();
        dumper.GetComponent<VPVehicleController>().data.Set(Channel.Vehicle, 12, 2);
        Drive(20);
        Assert.Equal(0, cycles.DumperLoadCycles.Single().LoadCycle.Type);
        dumper.GetComponent<DumperBodyLoad>().SetLoadPercentage(0.5f);
        dumper.GetComponent<DumperExtendedControl>().frontBrakesEnabled = true;
        dumper.transform.rotation = Quaternion.Euler(-5.71f, 0, 0);
        Drive(60);
        DumperLoadCycle first = cycles.DumperLoadCycles.Single();
        Assert.Equal((50, 50, 4, 4, 40, true), (first.LoadCycle.Load, first.LoadCycle.LoadPercent, first.LoadCycle.Time,
            first.LoadCycle.AcculTime, first.LoadCycle.Distance, first.LoadCycle.ARC));
        dumper.GetComponent<VPVehicleController>().data.Set(Channel.Vehicle, 12, 0);
        Engine.Run(1);
        Assert.Equal((1, 8, 10, 2), (first.UnloadCycle.Type, first.UnloadCycle.Distance, first.UnloadCycle.AVGSlopePercent, first.UnloadCycle.AVGGear));
        Drive(20);
        Assert.Equal(new[] { 1, 2 }, cycles.DumperLoadCycles.Select(c => c.CycleNum));
        Assert.Equal(((4 + 5) / 2, (40 + 40) / 2), (cycles.AVGCycleTime, cycles.AVGTruckDistance));
    }

    [Fact]
    public void NoneZoneEnteredWhileIdleStartsNothing()
    {
        Dumper();
        dumper.transform.position = new Vector3(0, 0, 40);
        Drive(60);
        Assert.Empty(cycles.DumperLoadCycles);
    }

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
        Engine.Run(5);
        Assert.InRange(body.LoadValueNormalized, 0.4f, 0.5f);
        Engine.Run(7);
        Assert.Equal(1, body.LoadValueNormalized);
        DumperLoadCycle.DumperSubcycle load = cycles.DumperLoadCycles.Single().LoadCycle;
        Assert.Equal((100, 3, 15), (load.LoadPercent, load.AcculTime, load.Time));
        Press(KeyCode.H);
        Assert.EndsWith("El dumper ya se ha cargado", LastPopup);
    }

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

    [Fact]
    public void DumperRecordsNothingOutsideSimulation()
    {
        Dumper(SimulatorModesService.Mode.Instructor);
        Drive(20);
        Drive(60);
        Assert.Null(cycles.DumperLoadCycles);
    }
}
