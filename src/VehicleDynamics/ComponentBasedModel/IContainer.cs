namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The vehicle as its components see it.
    /// </summary>
    public interface IContainer
    {
        T GetVehicleComponent<T>();
    }
}
