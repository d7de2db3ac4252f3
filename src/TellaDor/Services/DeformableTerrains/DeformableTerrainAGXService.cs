/*
 * Connects AGX deformable terrain to the vehicles in the scene and to the network link between
 * simulator and instructor. InitializeInScene collects the scene's terrains, height fields and
 * unload zone checkers, then branches on the simulator mode. In the two active modes it attaches
 * the vehicle's shovel to every terrain and hands the first terrain to the bucket, shovel and
 * particle-detector components. InitNet runs next. In instructor mode it sends the instructor
 * vehicle's network id, and in simulation mode it receives that id and gives the instructor
 * vehicle the same terrain setup. FinalizeInScene unregisters the handler and disposes the cargo
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using VehicleFactory;
using Zenject;
using  TellaDor.SimulatorModes;
using TellaDor.Vehicles;
using VehicleDynamics;
using UnityEngine.Networking;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// As a MonoService this is a Unity component. GetComponent&lt;SceneryCargoManager&gt; looks on
    /// this same GameObject, so the cargo manager must sit beside it.
    /// </summary>
    public class DeformableTerrainAGXService : MonoService, IDeformableTerrainsOperationsService
    {
        #region Fields

        private ISimulatorModes _simulatorModes;
        private IVehicleService _vehicleService;
        private IVehicleConfigurationParserService _vehicleConfigurationService;

        /// <summary>
        /// Manage cargo instruction and spawn cargos(Rocks, Stones...) on terrains.
        /// </summary>
        private SceneryCargoManager sceneryCargoManager;

        /// <summary>
        /// Handling weight changes to a cart, similar to SHOVELMASSChecker. Is triggered to load at the LoadZone,
        /// and unload at the unload zone.
        /// </summary>
        private ILoadManager userLoadManager;

        /// <summary>
        /// List of all DeformableTerrains on scene
        /// </summary>
        List<AGXUnity.Model.DeformableTerrain> _deformableTerrains;

        /// <summary>
        /// List of all HeightFields on scene
        /// </summary>
        List<HeightField> _heightFields;

        /// <summary>
        /// List of UnloadZoneChecker on scene
        /// </summary>
        private List<UnloadZoneChecker> _unloadZoneCheckers;

        /// <summary>
        /// Shovel descriptor
        /// </summary>
        ShovelDescriptor _shovelDescriptor;

        #endregion

        #region IDeformableTerrainsOperationsService
        /// <summary>
        /// InitNet and NetDispose read the mode from simMode, while InitializeInScene reads
        /// _simulatorModes. Both are injected and are expected to agree.
        /// </summary>
        [Inject] INetworkMessageService netService;
        [Inject] ISimulatorModes simMode;

        /// <summary>
        /// Starts false and becomes true after the first send, so SendNetIdVehicle sends at most
        /// once per service instance.
        /// </summary>
        bool _initialrequest;

        public event Action IsVehiclePoolReady;
        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;
        public event EventHandler<DeformableTerrainService.TileModifiedEventArgs> TileModifiedTerrain;
        public event EventHandler<ParticlesData> Replay_ParticlesModify;

        public override string ServiceName
        {
            get { return "DeformableTerrainAGXService"; }
        }

        [Inject]
        public void Resolve(IVehicleService vehicleService,
            ISimulatorModes simulatorModes,
            IVehicleConfigurationParserService parser)
        {
            _vehicleService = vehicleService;
            _simulatorModes = simulatorModes;
            _vehicleConfigurationService = parser;
        }

        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            // When CheckInstance returns true, only the failure event is raised. No lists are
            // filled, IsServiceReady stays unset and OnServiceReady never fires.
            if (CheckInstance())
            {
                OnServiceFailed?.Invoke(this, ServiceFailureType.SERVICE_ERROR, ServiceFailureSubType.SUBCODE_OPERATION_FAILED,
                 string.Format("Service {0} has been instanced twice", ServiceName));

                return;
            }

            // FindObjectsOfType captures only the objects present at this moment, so terrains
            // spawned later are not in these lists.
            _deformableTerrains = new List<AGXUnity.Model.DeformableTerrain>(FindObjectsOfType<AGXUnity.Model.DeformableTerrain>());
            _heightFields = new List<HeightField>(FindObjectsOfType<HeightField>());
            _unloadZoneCheckers = new List<UnloadZoneChecker>(FindObjectsOfType<UnloadZoneChecker>());
            // This runs before the mode branch, so MainVehicle must already exist in every mode,
            // including replay.
            userLoadManager = _vehicleService.MainVehicle.GetComponentInVehicle<ILoadManager>();

            // This value becomes the initial bucket fill in both the simulation and instructor
            // paths. The instructor vehicle set up over the network gets 0 instead.
            float percentLoad = _vehicleConfigurationService.MotorVehicleParsedSettings.loadPercentage;

            // The shovel must be added to the terrains before the managers are initialized with
            // the first terrain. In simulation mode the cargo manager is created here with no
            // network service and a true flag.
            if (_simulatorModes.IsSimulationMode())
            {
                _shovelDescriptor = _vehicleService.MainVehicle.GetComponentInVehicle<ShovelDescriptor>();
                AddShovelReferencesToDeformableTerrains();
                AddDeformableTerrainsReferencesInSIM(percentLoad);
                sceneryCargoManager = GetComponent<SceneryCargoManager>();
                sceneryCargoManager.InitializedByService(this, null, _vehicleService, true);
            }
            else if (_simulatorModes.IsInstructorMode())
            {
                // In instructor mode the shovel is read from the remote vehicle's graphic vehicle,
                // not from the main vehicle.
                _shovelDescriptor = _vehicleService.RemoteMotorVehicle.GetComponentInGraphicVehicle<ShovelDescriptor>();
                AddShovelReferencesToDeformableTerrains();
                AddDeformableTerrainsReferencesInPI(percentLoad);
            }
            else if (_simulatorModes.IsReplayMode())
            {}

            // In instructor mode the cargo manager is only assigned inside InitNet. Until this
            // call returns, GetSceneryCargoManager gives null in that mode.
            InitNet();

            // Readiness is signalled only after network handlers are registered, so listeners
            // never see a ready service without its network setup.
            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        /// <summary>
        /// Sets up two vehicles against the first terrain only. The remote graphic vehicle gets
        /// true as the ShovelManager flag and the local user vehicle gets false. A null-conditional
        /// call skips any component that is missing, with no log.
        /// </summary>
        private void AddDeformableTerrainsReferencesInPI(float initLoadPercentage)
        {
            if (_deformableTerrains != null && _deformableTerrains.Count > 0)
            {
                IRemoteVehicleHelper remoteMotorVehicle = _vehicleService.RemoteMotorVehicle;
                IUserVehicle mainVehicle = _vehicleService.MainVehicle;
                //IP
                BucketManager bucketManager = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<BucketManager>();
                ShovelManager shovelManager = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<ShovelManager>();
                AGXParticlesDetector particlesDetector = remoteMotorVehicle.GraphicVehicle.GetComponentInChildren<AGXParticlesDetector>();
                bucketManager?.InitializedByService(_deformableTerrains[0], initLoadPercentage);
                shovelManager?.InitializedByService(_deformableTerrains[0], true);
                particlesDetector?.SetDeformableTerrain(_deformableTerrains[0]);
                //User
                BucketManager userbucketManager = mainVehicle.GetComponentInVehicle<BucketManager>();
                ShovelManager userShovelManager = mainVehicle.GetComponentInVehicle<ShovelManager>();
                AGXParticlesDetector userParticlesDetector = mainVehicle.GetComponentInVehicle<AGXParticlesDetector>();
                userbucketManager?.InitializedByService(_deformableTerrains[0], initLoadPercentage);
                userShovelManager?.InitializedByService(_deformableTerrains[0], false);
                userParticlesDetector?.SetDeformableTerrain(_deformableTerrains[0]);
            }
        }

        /// <summary>
        /// Configures only the main vehicle against the first terrain. Its ShovelManager flag is
        /// false, the same as the user vehicle in instructor mode.
        /// </summary>
        private void AddDeformableTerrainsReferencesInSIM(float initLoadPercentage)
        {
            if (_deformableTerrains != null && _deformableTerrains.Count > 0)
            {
                BucketManager bucketManager = _vehicleService.MainVehicle.GetComponentInVehicle<BucketManager>();
                ShovelManager shovelManager = _vehicleService.MainVehicle.GetComponentInVehicle<ShovelManager>();
                AGXParticlesDetector particlesDetector = _vehicleService.MainVehicle.GetComponentInVehicle<AGXParticlesDetector>();
                bucketManager?.InitializedByService(_deformableTerrains[0], initLoadPercentage);
                shovelManager?.InitializedByService(_deformableTerrains[0], false);
                particlesDetector?.SetDeformableTerrain(_deformableTerrains[0]);
            }
        }

        private void AddShovelReferencesToDeformableTerrains()
        {
            // The shovel check uses Unity's object truth test, so a destroyed shovel counts as
            // absent. An empty terrain list logs the same error as a missing shovel.
            if (_shovelDescriptor?.shovel && _deformableTerrains.Count > 0)
            {
                foreach (AGXUnity.Model.DeformableTerrain deformableTerrain in _deformableTerrains)
                {
                    // The same shovel instance is added to each terrain, so every terrain can be
                    // deformed by it.
                    deformableTerrain.Add(_shovelDescriptor.shovel);
                    print("ShovelManagerInitializer: Shovel added " + _shovelDescriptor.shovel?.ToString());
                }
            }
            else
            {
                Debug.LogError("DeformableTerrainAGXService: Shovel not found at shovelDescriptor or not found DeformableTerrain.");
            }
        }

        /// <summary>
        /// The network handler and the cargo manager are released here.
        /// </summary>
        public void FinalizeInScene()
        {
            // The handler is unregistered before the cargo manager is disposed, so no network
            // message reaches a disposed manager.
            NetDispose();
            // The manager stays null in replay mode, and when neither active mode ran, so this
            // check guards the Dispose call.
            if (ObjectUtil.IsNotNull(sceneryCargoManager))
            {
                sceneryCargoManager.Dispose();
            }
        }

        public void OnExerciseEndInScene() { }

        public ISceneryCargoManager GetSceneryCargoManager()
        {
            return sceneryCargoManager;
        }

        public ILoadManager GetUserLoadManager()
        {
            return userLoadManager;
        }

        public TSTrafficAI SpawnCargoDumper(int laneindex)
        {
            throw new NotSupportedException();
        }

        public void DisableDumper(object sender)
        {
            throw new NotSupportedException();
        }


        // registering

        public void RegisterTerrain(DeformableTerrain terrain) { }
        public void RegisterTerrainModifier(TerrainModifier modifier) { }
        public void UnregisterTerrain(DeformableTerrain terrain) { }
        public void UnregisterTerrainModifier(TerrainModifier modifier) { }

        // replay & net
        public void NetNotifyMeshTileModified(int zoneid, int tileindex) { }
        public void ApplyReplayMessageDataToTerrain(int zoneID, int[] compressedData) { }
        public void ApplyReplayMessageDataToParticles(ParticlesData data) { }

        public void RestoreTerrainInitialStatus() { }
        public void ResetParticlesData() { }

        public void ParticlesPause(bool enable) { }

        public void NotifyTileModified(int zoneid, int tileindex) { }

        /// <summary>
        /// Return the list of DeformableTerrain on scene.
        /// </summary>
        /// <returns>List of DeformableTerrain on scene</returns>
        public List<AGXUnity.Model.DeformableTerrain> GetDeformableTerrains()
        {
            // Returns the live list, not a copy. A caller that adds or removes items changes what
            // the service holds.
            return _deformableTerrains;
        }

        /// <summary>
        /// Return the list of HeightField on scene
        /// </summary>
        /// <returns>List of HeightField on scene</returns>
        public List<HeightField> GetHeightFields()
        {
            return _heightFields;
        }

        /// <summary>
        /// Return list of UnloadZones on Scene.
        /// </summary>
        /// <returns>List of UnloadZones on scene.</returns>
        public List<UnloadZoneChecker> GetUnloadZoneCheckers()
        {
            return _unloadZoneCheckers;
        }

        #endregion

        #region Net


        void InitNet()
        {
            // The modes are tested independently rather than as else-if. If more than one reported
            // true, each matching branch would run.
            if (simMode.IsSimulationMode())
            {
                netService.RegisterServerMessageHandler(NetMessageType.INSTRUCTOR_VEHICLE_NETID, ReceiveNetIdVehicle);
            }

            if (simMode.IsInstructorMode())
            {
                // The instructor-side cargo manager receives the network service and a false flag.
                // The simulation side got null and true.
                sceneryCargoManager = GetComponent<SceneryCargoManager>();
                sceneryCargoManager.InitializedByService(this, netService, _vehicleService, false);
                // Registering the broadcast before SendNetIdVehicle lets the server relay the id
                // message to the other clients, including the simulator.
                netService.RegisterServerBroadcastOthers<NetIdentityNetMessage>(NetMessageType.INSTRUCTOR_VEHICLE_NETID);
                SendNetIdVehicle();
            }

            if (simMode.IsReplayMode())
            {
            }
        }

        /// <summary>
        /// Unregisters the server handler that InitNet registered: the identity handler in
        /// simulation mode, the broadcast in instructor mode.
        /// </summary>
        void NetDispose()
        {
            // Replay mode registers nothing in InitNet, so there is nothing to unregister here.
            if (simMode.IsSimulationMode() || simMode.IsInstructorMode())
            {
                netService.UnRegisterServerMessageHandler(NetMessageType.INSTRUCTOR_VEHICLE_NETID);
            }
        }

        #region messages
       
        void ReceiveNetIdVehicle(NetworkMessage netmsg)
        {
            // The message carries the instructor vehicle's netId, which SendNetIdVehicle read from
            // its NetworkIdentity.
            NetIdentityNetMessage message = netmsg.ReadMessage<NetIdentityNetMessage>();

            // The id is resolved to this client's local copy of the instructor vehicle, so the
            // components are set up on the simulator's replica.
            GameObject remoteGo = ClientScene.FindLocalObject(message.instanceId);
            InitializeInstructorVehicle(remoteGo);
        }

        void InitializeInstructorVehicle(GameObject remoteGo)
        {
            // Mirrors the graphic-vehicle part of AddDeformableTerrainsReferencesInPI, with an
            // initial load of 0 and a ShovelManager flag of true.
            if (_deformableTerrains != null && _deformableTerrains.Count > 0)
            {
                //IP
                BucketManager bucketManager = remoteGo.GetComponentInChildren<BucketManager>();
                ShovelManager shovelManager = remoteGo.GetComponentInChildren<ShovelManager>();
                AGXParticlesDetector particlesDetector = remoteGo.GetComponentInChildren<AGXParticlesDetector>();
                bucketManager?.InitializedByService(_deformableTerrains[0], 0);
                shovelManager?.InitializedByService(_deformableTerrains[0], true);
                particlesDetector?.SetDeformableTerrain(_deformableTerrains[0]);
                // An unload zone on the instructor vehicle is passed to the cargo manager made in
                // simulation mode. Its unload events can then be handled on the simulator.
                UnloadZoneContainer unloadzonecontainer = remoteGo.GetComponentInChildren<UnloadZoneContainer>();
                if (unloadzonecontainer != null)
                    sceneryCargoManager.AddedInstructorUnloadZoneContainerToSIM(unloadzonecontainer);
            }
        }

        void SendNetIdVehicle()
        {
            if (!_initialrequest)
            {
                // The main vehicle must carry a NetworkIdentity. The MessageId value is cast to
                // NetMessageType so the client send API accepts it.
                NetworkInstanceId netId = _vehicleService.MainVehicle.GetComponentInVehicle<NetworkIdentity>().netId;
                netService.ClientSendMessageToServer((NetMessageType)MessageId.NET_IDENTITY_NET_MESSAGE, new NetIdentityNetMessage(netId));
                _initialrequest = true;
            }
        }

       

        #endregion

        #endregion
    }
}
