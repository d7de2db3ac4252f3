using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The bucket of a digging vehicle: it digs in the terrain the service binds it to and starts with the load
    /// percentage the service gives.
    /// </summary>
    public class BucketManager : MonoBehaviour
    {
        public AGXUnity.Model.DeformableTerrain Terrain { get; private set; }
        public float LoadPercentage { get; private set; }

        public void InitializedByService(AGXUnity.Model.DeformableTerrain terrain, float initLoadPercentage)
        {
            Terrain = terrain;
            LoadPercentage = initLoadPercentage;
        }
    }
}
