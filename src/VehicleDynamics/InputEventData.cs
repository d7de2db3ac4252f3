using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// An input event: the key that raised it.
    /// </summary>
    public class InputEventData
    {
        public KeyCode Key;
    }
}
