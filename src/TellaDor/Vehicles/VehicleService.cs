namespace TellaDor.Vehicles
{
    /// <summary>
    /// Holds the main and remote vehicles registered with it.
    /// </summary>
    public class VehicleService : IVehicleService
    {
        public IUserVehicle MainVehicle { get; private set; }
        public IRemoteVehicleHelper RemoteMotorVehicle { get; private set; }

        public void RegisterMainVehicle(IUserVehicle vehicle)
        {
            MainVehicle = vehicle;
        }

        public void RegisterRemoteVehicle(IRemoteVehicleHelper vehicle)
        {
            RemoteMotorVehicle = vehicle;
        }
    }
}
