namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The load of the dumper's body.
    /// </summary>
    public interface ILoad
    {
        /// <summary>
        /// Sets the load as a part (0..1) of the capacity.
        /// </summary>
        void SetLoadPercentage(float percentage);
        float GetCurrentLoad();
        float LoadValueNormalized { get; }
    }
}
