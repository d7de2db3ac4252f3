// Stand-in for the vehicle-physics SDK's actuators: a rotary one turns its angle, a linear one moves its position,
// by the (smoothed) input times the rate each physics step, within their travel; a rotary one turns its joint's target.
using System;
using System.Linq;
using System.Reflection;
using EdyCommonTools;
using UnityEngine;

namespace VehiclePhysics
{
    [Serializable]
    public abstract class ActuatorBase
    {
        public float input;
        internal abstract void Reset();
        internal abstract void Step(float dt);
    }

    public static class Actuator
    {
        [Serializable]
        public class Rotary : ActuatorBase
        {
            public VPVehicleJoint joint;
            public Vector3 axis = Vector3.right;
            public float rate = 30;
            public float minAngle = -180;
            public float maxAngle = 180;
            public float angle { get; private set; }

            internal override void Reset() { angle = Mathf.Clamp(0, minAngle, maxAngle); }
            internal override void Step(float dt)
            {
                angle = Mathf.Clamp(angle + Mathf.Clamp(input, -1, 1) * rate * dt, minAngle, maxAngle);
                if (joint) joint.targetRotation = Quaternion.AngleAxis(angle, axis) * joint.originalRotation;
            }
        }

        [Serializable]
        public class Linear : ActuatorBase
        {
            public float maxPosition = 1;
            public float rate = 0.1f;
            public float inputSensitivity = 2;
            public float inputGravity = 2;
            public MathUtility.Axis direction = MathUtility.Axis.Forward;
            public float position { get; private set; }
            float m_input;

            internal override void Reset() { position = 0; m_input = 0; }

            internal override void Step(float dt)
            {
                float target = Mathf.Clamp(input, -1, 1);
                m_input = Mathf.MoveTowards(m_input, target, (target != 0 ? inputSensitivity : inputGravity) * dt);
                position = Mathf.Clamp(position + m_input * rate * dt, 0, maxPosition);
            }
        }

        /// <summary>The owner's actuator fields that hold an actuator.</summary>
        public static ActuatorBase[] FindActuators(object owner)
        {
            return owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => typeof(ActuatorBase).IsAssignableFrom(f.FieldType))
                .Select(f => (ActuatorBase)f.GetValue(owner)).Where(a => a != null).ToArray();
        }

        public static void OnEnable(ActuatorBase[] actuators) { foreach (ActuatorBase a in actuators) a.Reset(); }
        public static void Start(ActuatorBase[] actuators) { }
        public static void FixedUpdate(ActuatorBase[] actuators) { foreach (ActuatorBase a in actuators) a.Step(Time.deltaTime); }
    }
}
