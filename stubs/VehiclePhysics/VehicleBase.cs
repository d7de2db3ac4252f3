// Stand-in for the vehicle-physics SDK's vehicle base, behaviours, data bus, controller, gearbox and retarder.
// The engine, gearbox and brake physics are not rebuilt: the Vehicle channel holds what the host writes into it.
using System;
using System.Linq;
using UnityEngine;

namespace VehiclePhysics
{
    public static class Channel
    {
        public const int Input = 0;
        public const int Vehicle = 1;
    }

    public class DataBus
    {
        public int[][] bus = { new int[10], new int[16] };

        public int[] Get(int channel) { return bus[channel]; }
        public int Get(int channel, int index) { return bus[channel][index]; }
        public void Set(int channel, int index, int value) { bus[channel][index] = value; }
    }

    public class VehicleBase : MonoBehaviour
    {
        public DataBus data = new DataBus();
        public Action onBeforeUpdateBlocks;
        VehicleBehaviour[] m_behaviours = new VehicleBehaviour[0];

        public virtual object GetInternalObject(Type type) { return null; }

        VehicleBehaviour[] Running { get { return m_behaviours.Where(b => b && b.enabled && b.m_vehicleEnabled).ToArray(); } }

        void OnEnable()
        {
            m_behaviours = GetComponentsInChildren<VehicleBehaviour>(true).OrderBy(b => b.GetUpdateOrder()).ToArray();
            foreach (VehicleBehaviour b in m_behaviours) b.vehicle = this;
            foreach (VehicleBehaviour b in m_behaviours.Where(b => b.enabled)) b.SetVehicleEnabled(true);
        }

        void OnDisable()
        {
            foreach (VehicleBehaviour b in m_behaviours) b.SetVehicleEnabled(false);
        }

        protected virtual void FixedUpdate()
        {
            foreach (VehicleBehaviour b in Running) b.UpdateVehicleInput();
            onBeforeUpdateBlocks?.Invoke();
            foreach (VehicleBehaviour b in Running) b.FixedUpdateVehicle();
        }

        void Update()
        {
            foreach (VehicleBehaviour b in Running) b.UpdateVehicle();
        }
    }

    public class VehicleBehaviour : MonoBehaviour
    {
        public VehicleBase vehicle;
        internal bool m_vehicleEnabled;

        public virtual int GetUpdateOrder() { return 0; }
        public virtual void OnEnableVehicle() { }
        public virtual void OnDisableVehicle() { }
        public virtual void UpdateVehicleInput() { }
        public virtual void FixedUpdateVehicle() { }
        public virtual void UpdateVehicle() { }

        internal void SetVehicleEnabled(bool value)
        {
            if (m_vehicleEnabled == value) return;
            m_vehicleEnabled = value;
            if (!value) OnDisableVehicle();
            // A behaviour that disables itself in OnEnableVehicle gets no more calls, and a later enable starts it again.
            else { OnEnableVehicle(); if (!enabled) m_vehicleEnabled = false; }
        }

        // Enabling or disabling the behaviour on a running vehicle enables or disables it in the vehicle.
        void OnEnable() { if (vehicle && vehicle.isActiveAndEnabled) SetVehicleEnabled(true); }
        void OnDisable() { if (vehicle) SetVehicleEnabled(false); }
    }

    public class VPVehicleController : VehicleBase
    {
        public Retarder.Settings retarder = new Retarder.Settings();
        public Gearbox.Settings gearbox = new Gearbox.Settings();
        readonly Gearbox m_gearbox = new Gearbox();

        /// <summary>The brake ratios added during the last physics step.</summary>
        public float rearBrakeRatio { get; private set; }
        public float frontBrakeRatio { get; private set; }

        public void AddRearBrakeRatio(float ratio) { rearBrakeRatio += ratio; }
        public void AddFrontBrakeRatio(float ratio) { frontBrakeRatio += ratio; }

        public override object GetInternalObject(Type type) { return type == typeof(Gearbox) ? m_gearbox : null; }

        protected override void FixedUpdate()
        {
            rearBrakeRatio = frontBrakeRatio = 0;
            base.FixedUpdate();
        }
    }

    public class Gearbox
    {
        public bool bypassAutoShift;

        [Serializable]
        public class Settings
        {
            public float automaticGearUpRevs;
            public float automaticGearDownRevs;
        }
    }

    public static class Retarder
    {
        public enum Curve { Simple }

        [Serializable]
        public class Settings
        {
            public int levels;
            public Curve curve;
            public float maxTorque;
        }
    }
}
