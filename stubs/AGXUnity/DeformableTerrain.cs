// Stand-in for the AGX Dynamics plug-in's deformable terrain (AGXUnity.Model): it keeps the shovels that deform it.
using System.Collections.Generic;
using UnityEngine;

namespace AGXUnity.Model
{
    public class DeformableTerrain : MonoBehaviour
    {
        readonly List<DeformableTerrainShovel> m_shovels = new List<DeformableTerrainShovel>();

        public DeformableTerrainShovel[] Shovels { get { return m_shovels.ToArray(); } }

        public bool Add(DeformableTerrainShovel shovel)
        {
            if (!shovel || m_shovels.Contains(shovel)) return false;
            m_shovels.Add(shovel);
            return true;
        }
    }

    public class DeformableTerrainShovel : MonoBehaviour { }
}
