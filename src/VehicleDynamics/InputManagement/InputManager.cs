/*
 * Polls two configurable keys each frame and raises the matching event, carrying that key, only on
 * the frame the key goes down, so holding a key raises nothing more. The keys are checked
 * independently, so both events can fire in the same frame.
 */
using System;
using TellaDor.Services;
using UnityEngine;

namespace VehicleDynamics.InputManagement
{
    /// <summary>
    /// The trainee's keys: raises the horn and end-of-truck events when their keys go down.
    /// </summary>
    public class InputManager : MonoBehaviour, IInputService
    {
        public KeyCode claxonKey = KeyCode.H;
        public KeyCode endOfTruckKey = KeyCode.E;

        public event Action<InputEventData> OnClaxonPressed;
        public event Action<InputEventData> OnEndOfTruckPressed;

        private void Update()
        {
            if (Input.GetKeyDown(claxonKey))
            {
                OnClaxonPressed?.Invoke(new InputEventData { Key = claxonKey });
            }
            if (Input.GetKeyDown(endOfTruckKey))
            {
                OnEndOfTruckPressed?.Invoke(new InputEventData { Key = endOfTruckKey });
            }
        }
    }
}
