/*
 * Checks the deformable terrain service's scene initialisation through Start. Start creates the
 * terrains, binds the services, injects the service's GameObject, runs a frame and calls
 * InitializeInScene. It subscribes to the ready event before that call and to the cargo manager's
 * unload reports after it. Vehicle builds vehicles with the bucket, shovel and particle-detector
 * managers that AssertBound reads back; Main also registers one as main vehicle, and must run
 * before Start. The tests compare terrain bindings, network messages, ready and failure events and
 * unload reports per mode.
 */
using System;
using System.Collections.Generic;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics;
using VehicleFactory;
using Xunit;
using Zenject;
using Mode = TellaDor.SimulatorModes.SimulatorModesService.Mode;

public class TerrainServiceTests : EngineFixture
{
    /// <summary>
    /// Shared by Main and Start, so vehicles registered before Start are the ones initialisation
    /// binds.
    /// </summary>
    readonly VehicleService _vehicles = new VehicleService();
    /// <summary>
    /// Cargo amounts reported through the cargo manager's OnUnloaded.
    /// </summary>
    readonly List<float> _unloaded = new List<float>();
    /// <summary>
    /// Services that raised OnServiceReady, in order; a single entry shows readiness was reported
    /// once.
    /// </summary>
    readonly List<IService> _ready = new List<IService>();
    /// <summary>
    /// Set by Start, so a test can check that the cargo manager holds this same instance.
    /// </summary>
    NetworkMessageService _net;

    static GameObject Vehicle(string name, bool shovel = true)
    {
        var go = new GameObject(name, typeof(NetworkIdentity), typeof(BucketManager), typeof(ShovelManager), typeof(AGXParticlesDetector));
        // Without the descriptor and DeformableTerrainShovel the vehicle has no shovel, which is
        // the case that logs an error.
        if (shovel) go.AddComponent<ShovelDescriptor>().shovel = go.AddComponent<DeformableTerrainShovel>();
        return go;
    }

    GameObject Main(bool shovel = true)
    {
        GameObject go = Vehicle("Main", shovel);
        _vehicles.RegisterMainVehicle(go.AddComponent<UserVehicle>());
        return go;
    }

    // The scene's terrains, then the services as the installer binds them; initialised as the scene does.
    DeformableTerrainAGXService Start(Mode mode, int terrains = 1)
    {
        // Each terrain also carries a HeightField, which GetHeightFields is compared against.
        for (int i = 0; i < terrains; i++) new GameObject("Terrain" + i, typeof(AGXUnity.Model.DeformableTerrain), typeof(HeightField));
        var di = new DiContainer();
        di.Bind<IVehicleService>(_vehicles);
        di.Bind<ISimulatorModes>(new SimulatorModesService(mode));
        di.Bind<IVehicleConfigurationParserService>(new VehicleConfigurationParserService());
        di.Bind<INetworkMessageService>(_net = new NetworkMessageService(ClientScene.ConnectLocalServer()));
        var go = new GameObject("Services", typeof(DeformableTerrainAGXService), typeof(SceneryCargoManager));
        di.InjectGameObject(go);
        Engine.Frame();
        var service = go.GetComponent<DeformableTerrainAGXService>();
        // The tests read _ready right after Start, so readiness is reported during
        // InitializeInScene and the handler must already be attached.
        service.OnServiceReady += _ready.Add;
        service.InitializeInScene(null);
        // Attached after initialisation, through the manager that the service returns.
        service.GetSceneryCargoManager().OnUnloaded += _unloaded.Add;
        return service;
    }

    static void AssertBound(GameObject v, AGXUnity.Model.DeformableTerrain t, float load, bool remote)
    {
        // All three managers must point at the same terrain. The load percentage and the remote
        // flag tell local, remote and late-bound vehicles apart.
        Assert.Same(t, v.GetComponent<BucketManager>().Terrain);
        Assert.Equal(load, v.GetComponent<BucketManager>().LoadPercentage);
        Assert.Same(t, v.GetComponent<ShovelManager>().Terrain);
        Assert.Equal(remote, v.GetComponent<ShovelManager>().IsRemote);
        Assert.Same(t, v.GetComponent<AGXParticlesDetector>().Terrain);
    }

    /// <summary>
    /// With two terrains, each gets the main vehicle's shovel, but the vehicle's managers are bound
    /// to the first terrain only, with load 0.3 and not remote. In Simulation the cargo manager has
    /// no network service.
    /// </summary>
    [Fact]
    public void TraineeStationAddsShovelToEveryTerrainAndBindsMainVehicleToFirst()
    {
        GameObject main = Main();
        var service = Start(Mode.Simulation, 2);
        Assert.True(service.IsServiceReady);
        Assert.Equal(new IService[] { service }, _ready);
        Assert.All(service.GetDeformableTerrains(), t => Assert.Equal(new[] { main.GetComponent<DeformableTerrainShovel>() }, t.Shovels));
        AssertBound(main, service.GetDeformableTerrains()[0], 0.3f, false);
        var cargo = (SceneryCargoManager)service.GetSceneryCargoManager();
        Assert.Null(cargo.NetService);
        Assert.True(cargo.IsSimulation);
    }

    /// <summary>
    /// Either no shovel with one terrain, or a shovel with no terrain, logs the same error, yet the
    /// service still reports ready.
    /// </summary>
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void WithoutShovelOrTerrainLogsErrorAndStillBecomesReady(bool shovel, int terrains)
    {
        Main(shovel);
        var service = Start(Mode.Simulation, terrains);
        Assert.Contains("Error: DeformableTerrainAGXService: Shovel not found at shovelDescriptor or not found DeformableTerrain.", Logs);
        Assert.Equal(new IService[] { service }, _ready);
    }

    /// <summary>
    /// The remote vehicle's graphic copy becomes the terrain's shovel and is bound as remote, while
    /// the local main vehicle is bound as well. The main vehicle's netId is sent once.
    /// </summary>
    [Fact]
    public void InstructorStationBindsRemoteCopyAndLocalVehicleAndSendsIdentityOnce()
    {
        GameObject main = Main();
        var remote = new GameObject("Remote").AddComponent<RemoteVehicleHelper>();
        GameObject copy = remote.graphicVehicle = Vehicle("Copy");
        _vehicles.RegisterRemoteVehicle(remote);
        var received = new List<NetworkInstanceId>();
        // Records each identity message reaching the local server, so the single-element assert
        // shows exactly one send.
        ClientScene.ConnectLocalServer().RegisterHandler((short)NetMessageType.INSTRUCTOR_VEHICLE_NETID,
            m => received.Add(m.ReadMessage<NetIdentityNetMessage>().instanceId));
        var service = Start(Mode.Instructor);
        var terrain = service.GetDeformableTerrains()[0];
        Assert.Equal(new[] { copy.GetComponent<DeformableTerrainShovel>() }, terrain.Shovels);
        AssertBound(copy, terrain, 0.3f, true);
        AssertBound(main, terrain, 0.3f, false);
        Assert.Same(_net, ((SceneryCargoManager)service.GetSceneryCargoManager()).NetService);
        Assert.Equal(new[] { main.GetComponent<NetworkIdentity>().netId }, received);
        Assert.Equal(new IService[] { service }, _ready);
    }

    /// <summary>
    /// A second service fails with SERVICE_ERROR and stays not ready; _ready holds only the first
    /// service.
    /// </summary>
    [Fact]
    public void SecondInstanceReportsFailureAndIsNotReady()
    {
        Main();
        Start(Mode.Simulation);
        string failure = null;
        var second = new GameObject("Services 2").AddComponent<DeformableTerrainAGXService>();
        second.OnServiceFailed += (s, type, sub, message) => failure = type + " " + sub + " " + message;
        second.OnServiceReady += _ready.Add;
        second.InitializeInScene(null);
        Assert.Equal("SERVICE_ERROR SUBCODE_OPERATION_FAILED Service DeformableTerrainAGXService has been instanced twice", failure);
        Assert.False(second.IsServiceReady);
        Assert.Single(_ready);
    }

    /// <summary>
    /// When a vehicle's identity message arrives, the trainee binds that vehicle as remote with
    /// load 0, and the cargo added to its UnloadZoneContainer is reported.
    /// </summary>
    [Fact]
    public void TraineeBindsInstructorVehicleWhenItsIdentityArrivesAndReportsItsCargo()
    {
        Main();
        var service = Start(Mode.Simulation);
        GameObject instructor = Vehicle("Instructor");
        instructor.AddComponent<UnloadZoneContainer>();
        // MessageId is cast to the NetMessageType that the send method takes.
        new NetworkMessageService(ClientScene.ConnectLocalServer()).ClientSendMessageToServer(
            (NetMessageType)MessageId.NET_IDENTITY_NET_MESSAGE, new NetIdentityNetMessage(instructor.GetComponent<NetworkIdentity>().netId));
        AssertBound(instructor, service.GetDeformableTerrains()[0], 0f, true);
        instructor.GetComponent<UnloadZoneContainer>().AddCargo(8f);
        Assert.Equal(new[] { 8f }, _unloaded);
    }

    /// <summary>
    /// The getters match what the scene holds, and the user load manager is the main vehicle's
    /// DumperBodyLoad. After FinalizeInScene the 7 added is not reported, and spawning or disabling
    /// a dumper throws.
    /// </summary>
    [Fact]
    public void GettersReturnSceneAndFinalizeStopsCargoReports()
    {
        GameObject main = Main();
        var load = main.AddComponent<DumperBodyLoad>();
        var zone = new GameObject("Zone", typeof(UnloadZoneChecker), typeof(UnloadZoneContainer));
        var service = Start(Mode.Simulation, 2);
        Assert.Equal(UnityEngine.Object.FindObjectsOfType<AGXUnity.Model.DeformableTerrain>(), service.GetDeformableTerrains());
        Assert.Equal(UnityEngine.Object.FindObjectsOfType<HeightField>(), service.GetHeightFields());
        Assert.Equal(new[] { zone.GetComponent<UnloadZoneChecker>() }, service.GetUnloadZoneCheckers());
        Assert.Same(load, service.GetUserLoadManager());
        zone.GetComponent<UnloadZoneContainer>().AddCargo(5f);
        service.FinalizeInScene();
        zone.GetComponent<UnloadZoneContainer>().AddCargo(7f);
        Assert.Equal(new[] { 5f }, _unloaded);
        Assert.Throws<NotSupportedException>(() => service.SpawnCargoDumper(0));
        Assert.Throws<NotSupportedException>(() => service.DisableDumper(null));
    }
}
