// Stand-in for the vehicle-physics SDK's common tools: PID controller, angle and axis helpers, object copy, help box.
using System;
using System.Reflection;
using UnityEngine;

namespace EdyCommonTools
{
    public class PIDController
    {
        public enum ProportionalMode { OnError, OnMeasurement }

        public float input, setpoint, output;
        public bool limitedOutput;
        public float minOutput, maxOutput;
        public ProportionalMode proportionalMode;
        public bool enabled = true;

        float m_kp, m_ki, m_kd, m_integral, m_lastInput;

        public void SetParameters(float kp, float ki, float kd) { m_kp = kp; m_ki = ki; m_kd = kd; }

        public void Initialize()
        {
            m_lastInput = input;
            m_integral = limitedOutput ? Mathf.Clamp(output, minOutput, maxOutput) : output;
        }

        // One discrete step over the current (fixed) delta time.
        public void Compute()
        {
            float dt = Time.deltaTime;
            if (dt <= 0) return;
            float error = setpoint - input, dInput = input - m_lastInput;
            m_integral += m_ki * error * dt;
            if (proportionalMode == ProportionalMode.OnMeasurement) m_integral -= m_kp * dInput;
            if (limitedOutput) m_integral = Mathf.Clamp(m_integral, minOutput, maxOutput);
            output = (proportionalMode == ProportionalMode.OnError ? m_kp * error : 0) + m_integral - m_kd * dInput / dt;
            if (limitedOutput) output = Mathf.Clamp(output, minOutput, maxOutput);
            m_lastInput = input;
        }
    }

    public static class MathUtility
    {
        public enum Axis { Right, Left, Up, Down, Forward, Back }

        public static float ClampAngle(float angle)
        {
            angle %= 360;
            return angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
        }
    }

    public static class ObjectUtility
    {
        public static void CopyObjectOverwrite<T>(T source, ref T destination)
        {
            if (destination == null) destination = (T)Activator.CreateInstance(source.GetType());
            foreach (FieldInfo f in source.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(destination, f.GetValue(source));
        }
    }

    public enum HelpBoxMessageType { None }

    [AttributeUsage(AttributeTargets.Field)]
    public class HelpBoxAttribute : Attribute
    {
        public HelpBoxAttribute(string text, HelpBoxMessageType type) { }
    }
}
