using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The own (pre-AGX) deformable terrain that the terrain services register.
    /// </summary>
    public class DeformableTerrain : MonoBehaviour
    {
    }
}
