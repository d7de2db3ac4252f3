namespace TellaDor.Vehicles
{
    /// <summary>
    /// The vehicles of the exercise: the one driven at this station and the one driven at the other station.
    /// </summary>
    public interface IVehicleService
    {
        IUserVehicle MainVehicle { get; }
        IRemoteVehicleHelper RemoteMotorVehicle { get; }
    }
}
