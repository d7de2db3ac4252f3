/*
 * Base of the work-cycle recorders. Zenject fills the [Inject] service fields. InjectDependencies
 * then takes the sensor controller from the vehicle container and attaches the horn and
 * end-of-truck handlers, and Shutdown detaches them. Subclasses override the empty virtual
 * handlers.
 */
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Gui;
using TellaDor.Services.Infraction;
using TellaDor.Services.Traffic;
using TellaDor.Services.WorkFlow;
using TellaDor.SimulatorModes;
using TellaDor.Services;
using VehicleDynamics.Sensor;
using Zenject;

namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>
    /// Base of the work-cycle recorders: the scene services, the vehicle's sensor and the horn and
    /// end-of-truck inputs.
    /// </summary>
    public abstract class CycleComponent : VehicleComponent
    {
        [Inject] protected ISimulatorModes _simulatorModes;
        [Inject] protected IWorkFlowService _workFlow;
        [Inject] protected IGuiService _guiService;
        [Inject] protected IDeformableTerrainsOperationsService _deformableTerrainsService;
        [Inject] protected ITrafficService _trafficService;
        [Inject] protected IInputService _inputService;
        protected SensorControllerComponent _sensorController;
        protected ISceneryCargoManager _sceneryCargoManager;

        public override void InjectDependencies(IContainer container)
        {
            _sensorController = container.GetVehicleComponent<SensorControllerComponent>();
            // The input service may be absent. Without it no handlers are attached, and Shutdown
            // has nothing to remove.
            if (_inputService != null)
            {
                _inputService.OnClaxonPressed += OnClaxonPressed;
                _inputService.OnEndOfTruckPressed += OnEndOfTruckPressed;
            }
        }

        /// <summary>
        /// Removing handlers that were never added does nothing. Without this call, the input
        /// service keeps a reference to this component.
        /// </summary>
        public override void Shutdown()
        {
            if (_inputService != null)
            {
                _inputService.OnClaxonPressed -= OnClaxonPressed;
                _inputService.OnEndOfTruckPressed -= OnEndOfTruckPressed;
            }
        }

        /// <summary>
        /// Empty hook, which subclasses override to react to an infraction.
        /// </summary>
        public virtual void OnInfraction(InfractionEventData data) { }

        protected virtual void OnClaxonPressed(InputEventData data) { }

        protected virtual void OnEndOfTruckPressed(InputEventData data) { }
    }
}
