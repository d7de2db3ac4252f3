using System;
using System.Collections.Generic;
using TellaDor.Services.Network;
using TellaDor.Vehicles;
using UnityEngine;
using VehicleDynamics;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Knows the scene's unload zone containers, and the ones added later, and reports the cargo unloaded in them.
    /// </summary>
    public class SceneryCargoManager : MonoBehaviour, ISceneryCargoManager
    {
        private readonly List<UnloadZoneContainer> _containers = new List<UnloadZoneContainer>();

        public event Action<float> OnUnloaded;

        /// <summary>
        /// The network service on the instructor station; null on the trainee's.
        /// </summary>
        public INetworkMessageService NetService { get; private set; }
        public bool IsSimulation { get; private set; }

        public void InitializedByService(IDeformableTerrainsOperationsService service, INetworkMessageService netService,
            IVehicleService vehicleService, bool isSimulation)
        {
            NetService = netService;
            IsSimulation = isSimulation;
            foreach (UnloadZoneContainer container in FindObjectsOfType<UnloadZoneContainer>())
            {
                AddContainer(container);
            }
        }

        /// <summary>
        /// Adds the instructor vehicle's container on the trainee station.
        /// </summary>
        public void AddedInstructorUnloadZoneContainerToSIM(UnloadZoneContainer container)
        {
            AddContainer(container);
        }

        public void Dispose()
        {
            foreach (UnloadZoneContainer container in _containers)
            {
                container.OnCargoAdded -= OnCargoAdded;
            }
            _containers.Clear();
        }

        private void AddContainer(UnloadZoneContainer container)
        {
            if (_containers.Contains(container)) return;
            _containers.Add(container);
            container.OnCargoAdded += OnCargoAdded;
        }

        private void OnCargoAdded(float cargo)
        {
            OnUnloaded?.Invoke(cargo);
        }
    }
}
