using System;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Reports the cargo that lands in the scene's unload zone containers.
    /// </summary>
    public interface ISceneryCargoManager
    {
        event Action<float> OnUnloaded;
    }
}
