using UnityEngine;
using VehiclePhysics.Specialized;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Reads whether the dumper's front brakes are enabled.
    /// </summary>
    public class DumperFrontBrakes : MonoBehaviour, IDumperBrakes
    {
        private DumperExtendedControl _control;

        public bool FrontBrakesOn => _control && _control.frontBrakesEnabled;

        private void Awake()
        {
            _control = GetComponentInChildren<DumperExtendedControl>();
        }
    }
}
