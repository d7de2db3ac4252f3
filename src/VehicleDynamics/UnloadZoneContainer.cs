using System;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Container of an unload zone (a dumper's body, a hopper). The physics that measures the cargo landing in
    /// it calls AddCargo.
    /// </summary>
    public class UnloadZoneContainer : MonoBehaviour
    {
        public event Action<float> OnCargoAdded;

        public void AddCargo(float cargo)
        {
            OnCargoAdded?.Invoke(cargo);
        }
    }
}
