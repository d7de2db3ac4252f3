using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Detects the particles of the terrain it is given.
    /// </summary>
    public class AGXParticlesDetector : MonoBehaviour
    {
        public AGXUnity.Model.DeformableTerrain Terrain { get; private set; }

        public void SetDeformableTerrain(AGXUnity.Model.DeformableTerrain terrain)
        {
            Terrain = terrain;
        }
    }
}
