using UnityEngine;

namespace VehicleFactory
{
    /// <summary>
    /// Parses the vehicle configuration shipped as a resource (JSON).
    /// </summary>
    public class VehicleConfigurationParserService : IVehicleConfigurationParserService
    {
        public MotorVehicleParsedSettings MotorVehicleParsedSettings { get; private set; }

        public VehicleConfigurationParserService(string resourceName = "VehicleConfiguration")
        {
            MotorVehicleParsedSettings = JsonUtility.FromJson<MotorVehicleParsedSettings>(Resources.Load<TextAsset>(resourceName).text);
        }
    }
}
