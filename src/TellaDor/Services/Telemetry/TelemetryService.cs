using System.Collections.Generic;

namespace TellaDor.Services.Telemetry
{
    /// <summary>
    /// Holds the latest value received for each telemetry reading.
    /// </summary>
    public class TelemetryService
    {
        private readonly Dictionary<TelemetryId, float> _values = new Dictionary<TelemetryId, float>();

        /// <summary>
        /// False until a value for the reading has been received.
        /// </summary>
        public bool TryGetValue(TelemetryId id, out float value)
        {
            return _values.TryGetValue(id, out value);
        }

        /// <summary>
        /// Where a reading from the trainee's station arrives.
        /// </summary>
        public void SetValue(TelemetryId id, float value)
        {
            _values[id] = value;
        }
    }
}
