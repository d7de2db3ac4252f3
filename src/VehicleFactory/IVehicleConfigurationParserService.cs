namespace VehicleFactory
{
    /// <summary>
    /// The settings parsed from the vehicle configuration.
    /// </summary>
    public interface IVehicleConfigurationParserService
    {
        MotorVehicleParsedSettings MotorVehicleParsedSettings { get; }
    }
}
