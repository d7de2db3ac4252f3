using System;

namespace VehicleFactory
{
    /// <summary>
    /// A motor vehicle's settings as the configuration gives them.
    /// </summary>
    [Serializable]
    public class MotorVehicleParsedSettings
    {
        /// <summary>
        /// Load the vehicle's bucket starts with, from 0 to 1.
        /// </summary>
        public float loadPercentage;
    }
}
