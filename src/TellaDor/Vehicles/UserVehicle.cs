using UnityEngine;

namespace TellaDor.Vehicles
{
    /// <summary>
    /// Root of the vehicle driven at this station; its parts are found in its hierarchy.
    /// </summary>
    public class UserVehicle : MonoBehaviour, IUserVehicle
    {
        public T GetComponentInVehicle<T>()
        {
            return GetComponentInChildren<T>();
        }
    }
}
