using TellaDor.Services.DeformableTerrains;
using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The dumper body's load, a part of its capacity: the cart's load manager, loaded at the
    /// load zone and emptied at the unload zone.
    /// </summary>
    public class DumperBodyLoad : MonoBehaviour, ILoad, ILoadManager
    {
        public float capacity = 100f;
        private float _loadNormalized;

        public float LoadValueNormalized => _loadNormalized;

        public void SetLoadPercentage(float percentage)
        {
            _loadNormalized = Mathf.Clamp01(percentage);
        }

        public float GetCurrentLoad()
        {
            return _loadNormalized * capacity;
        }
    }
}
