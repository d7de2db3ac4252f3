namespace TellaDor.Vehicles
{
    /// <summary>
    /// The vehicle driven at this station.
    /// </summary>
    public interface IUserVehicle
    {
        T GetComponentInVehicle<T>();
    }
}
