using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// The dumper body's load, a part of its capacity.
    /// </summary>
    public class DumperBodyLoad : MonoBehaviour, ILoad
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
