using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The shovel of a digging vehicle, bound to a terrain; remote when the vehicle is driven at the other station.
    /// </summary>
    public class ShovelManager : MonoBehaviour
    {
        public AGXUnity.Model.DeformableTerrain Terrain { get; private set; }
        public bool IsRemote { get; private set; }

        public void InitializedByService(AGXUnity.Model.DeformableTerrain terrain, bool isRemote)
        {
            Terrain = terrain;
            IsRemote = isRemote;
        }
    }
}
