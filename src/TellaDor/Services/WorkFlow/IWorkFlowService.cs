using System;

namespace TellaDor.Services.WorkFlow
{
    /// <summary>
    /// The exercise's stages.
    /// </summary>
    public interface IWorkFlowService
    {
        /// <summary>
        /// Raised when the exercise enters simulation.
        /// </summary>
        event Action OnSimulation;
    }
}
