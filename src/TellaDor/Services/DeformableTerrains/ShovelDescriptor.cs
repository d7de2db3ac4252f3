using AGXUnity.Model;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Names the AGX shovel of a digging vehicle.
    /// </summary>
    public class ShovelDescriptor : MonoBehaviour
    {
        public DeformableTerrainShovel shovel;
    }
}
