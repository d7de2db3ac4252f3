// Deformable terrain: one station's scene and installer; the other station speaks over the in-process network.
using System;
using System.Linq;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using VehicleFactory;
using Zenject;

public static partial class Program
{
    /// <summary>
    /// Builds one station's scene: two terrains, a hopper and the station's own shovel, plus, at
    /// the instructor station, a local copy of the trainee's shovel. It starts the terrain service,
    /// prints what the service found, plays the other station's network message and cargo, and then
    /// starts a second service, printing any failure it reports.
    /// </summary>
    static partial void RunTerrain(bool instructor)
    {
        foreach (string name in new[] { "Pit", "Stockpile" }) new GameObject(name, typeof(AGXUnity.Model.DeformableTerrain), typeof(HeightField));
        var hopper = new GameObject("Hopper", typeof(Collider), typeof(UnloadZoneChecker)).AddComponent<UnloadZoneContainer>();
        var vehicles = new VehicleService();
        GameObject own = Vehicle(instructor ? "Instructor shovel" : "Trainee shovel");
        vehicles.RegisterMainVehicle(own.AddComponent<UserVehicle>());
        GameObject other = null;
        // At the instructor station the trainee shovel is a remote helper whose graphics are a
        // local copy built the same way.
        if (instructor)
        {
            var remote = new GameObject("Trainee shovel").AddComponent<RemoteVehicleHelper>();
            remote.graphicVehicle = other = Vehicle("Trainee shovel (copy)");
            vehicles.RegisterRemoteVehicle(remote);
        }

        // A second local client stands for the other station; its handler prints any vehicle netId
        // that reaches it.
        NetworkClient otherStation = ClientScene.ConnectLocalServer();
        otherStation.RegisterHandler((short)NetMessageType.INSTRUCTOR_VEHICLE_NETID,
            m => Console.WriteLine("Trainee got netId " + m.ReadMessage<NetIdentityNetMessage>().instanceId));
        var di = new DiContainer();
        di.Bind<IVehicleService>(vehicles);
        di.Bind<ISimulatorModes>(new SimulatorModesService(instructor ? SimulatorModesService.Mode.Instructor : SimulatorModesService.Mode.Simulation));
        di.Bind<IVehicleConfigurationParserService>(new VehicleConfigurationParserService());
        di.Bind<INetworkMessageService>(new NetworkMessageService(ClientScene.ConnectLocalServer()));
        var service = Service(di);
        Engine.Frame();
        // The handler is attached before InitializeInScene so that the ready notice is caught.
        service.OnServiceReady += s => Console.WriteLine(s.ServiceName + " ready");
        service.InitializeInScene(null);
        foreach (var t in service.GetDeformableTerrains()) Console.WriteLine(t.name + " shovels: " + string.Join(", ", t.Shovels.Select(s => s.name)));
        Console.WriteLine("Height fields " + service.GetHeightFields().Count + ", unload zones " + service.GetUnloadZoneCheckers().Count
            + ", load manager " + ((service.GetUserLoadManager() as UnityEngine.Object)?.name ?? "none (a shovel carries no cart load)"));
        Print(own);
        // The trainee's remote shovel is built after initialisation and gets an unload container.
        // Its netId is then sent from the other station's client, with MessageId cast to
        // NetMessageType.
        if (!instructor)
        {
            // The instructor's vehicle spawns here after the service started.
            other = Vehicle("Instructor shovel (remote)");
            other.AddComponent<UnloadZoneContainer>();
            NetworkInstanceId id = other.GetComponent<NetworkIdentity>().netId;
            Console.WriteLine("Instructor sent netId " + id);
            new NetworkMessageService(otherStation).ClientSendMessageToServer((NetMessageType)MessageId.NET_IDENTITY_NET_MESSAGE, new NetIdentityNetMessage(id));
        }
        // other is set in both branches: the trainee copy or the instructor's remote shovel.
        Print(other);

        var cargo = (SceneryCargoManager)service.GetSceneryCargoManager();
        Console.WriteLine("Cargo manager net " + (cargo.NetService != null) + ", simulation " + cargo.IsSimulation);
        cargo.OnUnloaded += c => Console.WriteLine("Unloaded " + c);
        hopper.AddCargo(12.5f);
        // The instructor's trainee copy has no UnloadZoneContainer, so ?. skips it there.
        other.GetComponent<UnloadZoneContainer>()?.AddCargo(8f);
        service.FinalizeInScene();
        hopper.AddCargo(3f); // finalized: not reported
        // A second service object is injected from the same container.
        var twice = Service(di);
        twice.OnServiceFailed += (s, t, st, m) => Console.WriteLine(t + "/" + st + ": " + m);
        twice.InitializeInScene(null);
    }

    /// <summary>
    /// The whole GameObject is injected, so the service and the cargo manager both receive their
    /// dependencies.
    /// </summary>
    static DeformableTerrainAGXService Service(DiContainer di)
    {
        var go = new GameObject("Services", typeof(DeformableTerrainAGXService), typeof(SceneryCargoManager));
        di.InjectGameObject(go);
        return go.GetComponent<DeformableTerrainAGXService>();
    }

    /// <summary>
    /// The root carries the network identity, the bucket and the particle detector; the blade child
    /// carries the shovel and its manager. The root's descriptor points at the child's shovel.
    /// </summary>
    static GameObject Vehicle(string name)
    {
        var go = new GameObject(name, typeof(NetworkIdentity), typeof(BucketManager), typeof(AGXParticlesDetector));
        var shovel = new GameObject(name + " blade", typeof(DeformableTerrainShovel), typeof(ShovelManager));
        shovel.transform.SetParent(go.transform);
        go.AddComponent<ShovelDescriptor>().shovel = shovel.GetComponent<DeformableTerrainShovel>();
        return go;
    }

    /// <summary>
    /// GetComponentInChildren reaches the blade child's ShovelManager; a missing terrain prints as
    /// none.
    /// </summary>
    static void Print(GameObject vehicle)
    {
        var b = vehicle.GetComponentInChildren<BucketManager>();
        var s = vehicle.GetComponentInChildren<ShovelManager>();
        Console.WriteLine(vehicle.name + ": bucket " + (b.Terrain?.name ?? "none") + " " + b.LoadPercentage + ", shovel " + (s.Terrain?.name ?? "none") + " " + s.IsRemote
            + ", particles " + (vehicle.GetComponentInChildren<AGXParticlesDetector>().Terrain?.name ?? "none"));
    }
}
