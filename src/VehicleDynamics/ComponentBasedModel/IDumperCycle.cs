using System.Collections.Generic;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The dumper's recorded cycles and their means.
    /// </summary>
    public interface IDumperCycle
    {
        List<DumperLoadCycle> DumperLoadCycles { get; }
        int AVGCycleTime { get; }
        int AVGTruckDistance { get; }
    }
}
