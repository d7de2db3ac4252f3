using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The own (pre-AGX) tool that modifies a registered deformable terrain.
    /// </summary>
    public class TerrainModifier : MonoBehaviour
    {
    }
}
