/*
 * Shovel variant whose per-frame updates skip distance. Truck and pass records therefore keep the
 * zero distances they are created with, and the truck distance mean averages zeros, while time,
 * load and percent are refreshed as in the shovel.
 */
using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    public class ExcavatorCycleComponent : ShovelCycleComponent
    {
        protected override void UpdatedCurrentCycle()
        {
            if (_recordingCycle && currentLoadCycle != null)
            {
                currentLoadCycle.TruckTime = (int)(Time.unscaledTime - _initialCycleTime);
                currentLoadCycle.TruckLoad = (int)_cycleCargoUnloaded;
                UpdatedCurrentSubcycle();
            }
        }

        protected override void UpdatedCurrentSubcycle()
        {
            if (_recordingSubcycle && currentLoadSubcycle != null)
            {
                currentLoadSubcycle.CycleTime = (int)(Time.unscaledTime - _initialSubcycleTime);
                currentLoadSubcycle.CycleLoad = (int) _currentCargoUnloadedSubcycle;
                currentLoadSubcycle.CyclePercentLoad = Mathf.RoundToInt(_maxCargoSubcycleRatio * 100);
            }
        }
    }
}
