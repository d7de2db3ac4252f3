namespace VehicleDynamics.ComponentBasedModel
{
    public interface IGearbox
    {
        /// <summary>
        /// The engaged gear: 0 neutral, below 0 reverse.
        /// </summary>
        int Gear();
    }
}
