using System;

namespace TellaDor.Services.WorkFlow
{
    public class WorkFlowService : IWorkFlowService
    {
        public event Action OnSimulation;

        /// <summary>
        /// Where the exercise's flow enters simulation.
        /// </summary>
        public void EnterSimulation()
        {
            OnSimulation?.Invoke();
        }
    }
}
