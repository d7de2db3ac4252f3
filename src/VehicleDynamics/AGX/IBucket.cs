namespace VehicleDynamics.AGX
{
    /// <summary>
    /// The bucket of a digging vehicle.
    /// </summary>
    public interface IBucket
    {
    }
}
