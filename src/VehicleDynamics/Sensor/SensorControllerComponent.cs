using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.Sensor
{
    /// <summary>
    /// Measures the vehicle's travelled distance, its speed and the slope it stands on.
    /// </summary>
    public class SensorControllerComponent : VehicleComponent
    {
        private Vector3 _lastPosition;

        public float DistanceTraveledInMeters { get; private set; }

        /// <summary>
        /// The distance of the last frame over its time.
        /// </summary>
        public float SpeedInKilometersPerHour { get; private set; }

        /// <summary>
        /// Rise over run of the vehicle's forward axis ×100; positive nose up.
        /// </summary>
        public float SlopePercentage { get; private set; }

        public override void Init()
        {
            _lastPosition = transform.position;
        }

        public override void OnUpdate()
        {
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, _lastPosition);
            DistanceTraveledInMeters += distance;
            SpeedInKilometersPerHour = Time.deltaTime > 0 ? distance / Time.deltaTime * 3.6f : 0;
            _lastPosition = position;

            Vector3 forward = transform.forward;
            float run = Mathf.Sqrt(forward.x * forward.x + forward.z * forward.z);
            SlopePercentage = run > 0 ? forward.y / run * 100 : 0;
        }
    }
}
