/*
 * Turns the BrakeOilTempNorm telemetry value into a needle pivot angle. Update polls that value
 * every frame once Initialized is set, and on a change moves the needle only while the engine runs
 * with the key at 1. The ignition key at 1 moves the needle to the current value, and at 0 sends
 * it back to zero through SetInitialValues. Every move runs SimulatedRotation, which eases the
 * pivot toward its target and gives up as soon as a newer rotation has started.
 */
using System;
using System.Collections.Generic;
using TellaDor.Services;
using TellaDor.Services.Telemetry;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_BrakeOilTempNeedle : GenericPanelHandlerPI
    {
        private HDES_PI_DP_BrakeOilTempNeedle _descriptor;
        protected NeedleHandler _needleHandler;
        /// <summary>
        /// Last value polled. Starting at 0 means a first reading of 0 is not treated as a change.
        /// </summary>
        private float oilTemperature = 0;
        /// <summary>
        /// Generation counter: each SimulatedRotation takes the next number and stops once a later
        /// call has taken a higher one.
        /// </summary>
        private int rotationCount = 0;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_BrakeOilTempNeedle)descriptor;
            _needleHandler = new NeedleHandler(5f, _telemetryService, coroutineService);

            base.InitializeComponent(screen, descriptor);
            Initialized = true;
        }

        protected override void SetInitialValues()
        {
            base.SetInitialValues();
            SetInitialValue();
        }

        protected override void Update()
        {
            // Nothing is polled before InitializeComponent has finished.
            if (!Initialized) return;
            base.Update();
            CheckValues();
        }

        protected override void OnMachIgnitionKey(int keyState)
        {
            KeyState = keyState;
          
            if (KeyState == 1)
            {
                if (_descriptor.brakeOilTempNeedle.Pivot)
                    SetBrakeOilTemperatureNeedle(NeedleValueFor(TelemetryId.BrakeOilTempNorm));
            }
            else if (KeyState == 0)
            {
                SetInitialValues();
            }
        }

        protected override void OnMachEngineRunning(bool isEngineRunning)
        {
            IsEngineRunning = isEngineRunning;
            if (IsEngineRunning == true)
            {
                // An engine start replays the key state read from Key1On, with 0 as the default:
                // key 1 moves the needle and key 0 resets it. An engine stop does nothing here.
                OnMachIgnitionKey(this.GetValue<int>(TelemetryId.Key1On, 0));
            }
        }

        private void CheckValues()
        {
            if (_descriptor.brakeOilTempNeedle.Pivot && _telemetryService.TryGetValue(TelemetryId.BrakeOilTempNorm, out var value))
            {
                // The new value is stored even when the needle is not moved. While the engine is
                // off, the needle catches up only on a later key or engine event.
                if (oilTemperature != value)
                {
                    oilTemperature = value;
                    OnBrakeOilTemperature(value);
                }
            }
               
        }


        private void OnBrakeOilTemperature(float value)
        {
            if(ObjectUtil.IsNull(_descriptor.brakeOilTempNeedle.Pivot))
            {
                return;
            }
            if (IsEngineRunning && KeyState == 1)
            {
                SetBrakeOilTemperatureNeedle(value);
            }
        }
  
        internal void SetBrakeOilTemperatureNeedle(float value)
        {
            // Each call starts a new coroutine; older ones stop at their next step, so only the
            // latest moves the pivot.
            coroutineService.StartCoroutine(this, SimulatedRotation(_descriptor.brakeOilTempNeedle, () => value));
        }

        internal void SetInitialValue()
        {
            // A target of 0 moves the needle to its rest position through the same smoothing.
            coroutineService.StartCoroutine(this, SimulatedRotation(_descriptor.brakeOilTempNeedle, () => 0));
        }

        private IEnumerator<float> SimulatedRotation(AbstractHComponentDescriptor.Needle needle, Func<float> value)
        {
            var rotation = ++rotationCount;
            // Starts from the pivot's current z angle, so a move that was cut short continues from
            // where it stopped.
            var currentValue = _needleHandler.KeepAngleInBounds(needle.Pivot.localEulerAngles.z);
            var destinationValue = _needleHandler.CalculateRotation(needle, _needleHandler.CalculateNeedleValue(needle, value));

            // Ends once the angle is within 0.1 of the target.
            while (Math.Abs(destinationValue - currentValue) > 0.1f)
            {
                // The target is computed again on every step from the value function. For both
                // callers that function returns a fixed number.
                destinationValue = _needleHandler.KeepAngleInBounds(_needleHandler.CalculateRotation(needle, _needleHandler.CalculateNeedleValue(needle, value)));
                yield return CoroutineUtils.WaitForTheNextFrame();
                // A newer rotation has started, so this one exits without touching the pivot.
                if (rotation != rotationCount) yield break;
                // Lerp closes a fraction of the remaining gap equal to NeedleVelocity × deltaTime,
                // clamped to 1. A fraction of 0.1 takes a gap of 50 to 45 after one frame, so the
                // needle slows as it nears the target.
                currentValue = _needleHandler.KeepAngleInBounds(UnityEngine.Mathf.Lerp(currentValue, destinationValue, _needleHandler.NeedleVelocity * UnityEngine.Time.deltaTime));
                _needleHandler.SetRotation(needle.Pivot, currentValue);
            }
        }
    }
}
