/*
 * Serializable record of one truck served by the shovel, with its totals and one LoadSubcycle per
 * bucket pass, all filled by ShovelCycleComponent.
 */
using System;
using System.Collections.Generic;
using VehicleDynamics.InputManagement;

namespace VehicleDynamics.ComponentBasedModel
{
    [Serializable]
    public class ShovelLoadCycle
    {
        public int TruckNum;
        public int TruckLoad;
        /// <summary>
        /// Counts passes that closed after the bucket emptied; a pass cut short by ending the truck
        /// is not counted.
        /// </summary>
        public int TruckUnloads;
        public int TruckTime;
        public int TruckDistance;

        public List<LoadSubcycle> shovelCycle;
        
        [Serializable]
        public class LoadSubcycle
        {
            public int CycleNum;
            public int CycleLoad;
            public int CyclePercentLoad;
            public int CycleTime;
            public int CycleDistance;
            public int SecurityErrors;
            public int EfficiencyErrors;
        }
    }
}
