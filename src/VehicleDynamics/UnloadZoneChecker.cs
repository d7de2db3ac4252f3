using System;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Trigger zone where a dumper is loaded or unloaded. Raises its events when the user vehicle's
    /// "Player" collider enters or leaves it.
    /// </summary>
    public class UnloadZoneChecker : MonoBehaviour
    {
        public enum LoadZone
        {
            None,
            LoadZone
        }

        public LoadZone loadZone;

        public event Action<UnloadZoneChecker> OnUnloadZoneEnter;
        public event Action<UnloadZoneChecker> OnUnloadZoneExit;

        private Collider _trigger;

        private void Awake()
        {
            _trigger = GetComponent<Collider>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player")) OnUnloadZoneEnter?.Invoke(this);
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player")) OnUnloadZoneExit?.Invoke(this);
        }

        /// <summary>
        /// True when the collider's bounds lie wholly within this zone's trigger; false for null.
        /// </summary>
        public bool IsColliderCompletelyInsideTrigger(Collider other)
        {
            if (!other || !_trigger) return false;
            Bounds zone = _trigger.bounds;
            Bounds bounds = other.bounds;
            return zone.Contains(bounds.min) && zone.Contains(bounds.max);
        }
    }
}
