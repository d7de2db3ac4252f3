using UnityEngine;
using VehiclePhysics;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Reads the engaged gear from the vehicle's data bus.
    /// </summary>
    public class VehicleGearbox : MonoBehaviour, IGearbox
    {
        private const int GearIndex = 12;
        private VehicleBase _vehicle;

        private void Awake()
        {
            _vehicle = GetComponentInChildren<VehicleBase>();
        }

        public int Gear()
        {
            return _vehicle ? _vehicle.data.Get(Channel.Vehicle, GearIndex) : 0;
        }
    }
}
