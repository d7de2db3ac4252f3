using System;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The terrain particles' state, as a replay records it.
    /// </summary>
    public class ParticlesData : EventArgs
    {
    }
}
