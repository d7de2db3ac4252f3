using UnityEngine;

namespace TellaDor.Vehicles
{
    /// <summary>
    /// Root of the vehicle driven at the other station; its parts are found in its graphic copy.
    /// </summary>
    public class RemoteVehicleHelper : MonoBehaviour, IRemoteVehicleHelper
    {
        public GameObject graphicVehicle;

        public GameObject GraphicVehicle
        {
            get { return graphicVehicle; }
        }

        public T GetComponentInGraphicVehicle<T>()
        {
            return graphicVehicle.GetComponentInChildren<T>();
        }
    }
}
