using UnityEngine;

namespace TellaDor.Vehicles
{
    /// <summary>
    /// The vehicle driven at the other station, shown here by a graphic copy.
    /// </summary>
    public interface IRemoteVehicleHelper
    {
        GameObject GraphicVehicle { get; }
        T GetComponentInGraphicVehicle<T>();
    }
}
