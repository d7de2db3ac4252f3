using System;
using UnityEngine;
using VehicleDynamics.AGX;

namespace TellaDor.Models.DeformableTerrain
{
    /// <summary>
    /// The cargo a bucket holds and its fill ratio, as the terrain physics reports them.
    /// </summary>
    public class VehicleCargoContainer : MonoBehaviour, IBucket
    {
        public float maxCargo = 10f;
        private float _cargo;

        /// <summary>
        /// (previous cargo, new cargo, max cargo).
        /// </summary>
        public event Action<float, float, float> OnCargoVariation;
        /// <summary>
        /// (previous ratio, new ratio), 0..1 of maxCargo.
        /// </summary>
        public event Action<float, float> OnRatioVariation;

        /// <summary>
        /// Where the physics reports the cargo now in the bucket.
        /// </summary>
        public void SetCargo(float cargo)
        {
            float prevCargo = _cargo;
            if (Mathf.Approximately(cargo, prevCargo)) return;
            _cargo = cargo;
            OnCargoVariation?.Invoke(prevCargo, cargo, maxCargo);
            OnRatioVariation?.Invoke(prevCargo / maxCargo, cargo / maxCargo);
        }
    }
}
