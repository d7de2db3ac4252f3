using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// A component of the vehicle that its container injects, initializes, updates every frame and
    /// shuts down.
    /// </summary>
    public abstract class VehicleComponent : MonoBehaviour
    {
        public virtual void InjectDependencies(IContainer container) { }
        public virtual void Init() { }
        public virtual void OnUpdate() { }
        public virtual void Shutdown() { }
    }
}
