using System;
using VehicleDynamics;

namespace TellaDor.Services
{
    /// <summary>
    /// The trainee's input: the horn and end-of-truck events the recorders follow; the HUD hands
    /// it to the elements that react to it.
    /// </summary>
    public interface IInputService
    {
        event Action<InputEventData> OnClaxonPressed;
        event Action<InputEventData> OnEndOfTruckPressed;
    }
}
