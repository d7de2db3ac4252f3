using System;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// Needle maths: a value on the needle's range to an angle, with angles kept in (-180, 180] so
    /// that read and computed angles compare. The panel gives it its services; it computes only.
    /// </summary>
    public class NeedleHandler
    {
        public float NeedleVelocity { get; }

        public NeedleHandler(float velocity, TelemetryService telemetryService, CoroutineService coroutineService)
        {
            NeedleVelocity = velocity;
        }

        public float KeepAngleInBounds(float angle)
        {
            angle %= 360f;
            if (angle > 180f) return angle - 360f;
            if (angle <= -180f) return angle + 360f;
            return angle;
        }

        /// <summary>
        /// The value, held within the needle's range.
        /// </summary>
        public float CalculateNeedleValue(AbstractHComponentDescriptor.Needle needle, Func<float> value)
        {
            return Mathf.Clamp(value(), needle.minValue, needle.maxValue);
        }

        public float CalculateRotation(AbstractHComponentDescriptor.Needle needle, float value)
        {
            float t = (value - needle.minValue) / (needle.maxValue - needle.minValue);
            return Mathf.Lerp(needle.minAngle, needle.maxAngle, t);
        }

        public void SetRotation(Transform pivot, float angle)
        {
            Vector3 euler = pivot.localEulerAngles;
            pivot.localEulerAngles = new Vector3(euler.x, euler.y, angle);
        }
    }
}
