using System.Collections.Generic;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The shovel's recorded trucks and passes and their totals and means.
    /// </summary>
    public interface IShovelCycle
    {
        List<ShovelLoadCycle> LoadCycles { get; }
        int TotalSubcyclesCounter { get; }
        int CargosMoved { get; }
        int AVGTruckTime { get; }
        int AVGCycleTime { get; }
        int AVGTruckLoad { get; }
        int AVGTruckDistance { get; }
    }
}
