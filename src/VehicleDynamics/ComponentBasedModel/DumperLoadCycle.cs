/*
 * Serializable record of one dumper cycle, holding its number and two subcycles of the same shape
 * that DumperCycleComponent fills with rounded values.
 */
using System;

namespace VehicleDynamics.ComponentBasedModel
{
    [Serializable]
    public class DumperLoadCycle
    {
        public int CycleNum;
        public DumperSubcycle LoadCycle;
        public DumperSubcycle UnloadCycle;

        [Serializable]
        public class DumperSubcycle
        {
            /// <summary>
            /// 0 for the load subcycle and 1 for the unload subcycle, as set when the cycle is
            /// created.
            /// </summary>
            public int Type;
            public int Load;
            public int LoadPercent;
            public int Time;
            public int AcculTime;
            public int Distance;
            public int AVGSlopePercent;
            public int AVGRetarderPercent;
            public bool ARC;
            public int AVGGear;
            public int AVGRpm;
            public int AVGBrakeTemp;
            public int MaxBrakeTemp;
            public int AVGSpeed;
            public int MaxSpeed;
            public int SecurityErrors;
            public int EfficiencyErrors;
        }
    }
}
