/*
 * Gathers every active VehicleComponent under the vehicle root in Start and injects the container
 * into all of them before initializing any, so Init can rely on dependencies already set. It then
 * forwards each Update as OnUpdate and calls Shutdown on destroy. GetVehicleComponent returns the
 * first match on the root or its children, so dependencies resolve within the same hierarchy.
 */
using UnityEngine;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Sits on the vehicle root: hands the vehicle to its components, then drives them each frame
    /// until it is destroyed.
    /// </summary>
    public class VehicleComponentContainer : MonoBehaviour, IContainer
    {
        private VehicleComponent[] _components;

        public T GetVehicleComponent<T>()
        {
            return GetComponentInChildren<T>();
        }

        private void Start()
        {
            _components = GetComponentsInChildren<VehicleComponent>();
            foreach (var component in _components)
            {
                component.InjectDependencies(this);
            }
            foreach (var component in _components)
            {
                component.Init();
            }
        }

        private void Update()
        {
            foreach (var component in _components)
            {
                component.OnUpdate();
            }
        }

        private void OnDestroy()
        {
            // Start never ran if the object was destroyed before it, which leaves the array null.
            if (_components == null) return;
            foreach (var component in _components)
            {
                component.Shutdown();
            }
        }
    }
}
