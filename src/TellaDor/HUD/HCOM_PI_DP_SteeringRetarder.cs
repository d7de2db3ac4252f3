/*
 * Shows the steering position as a rotated image plus a text, the manual retarder as a slider plus
 * a percentage, and the auto retarder mode as ON or OFF. Update only calls CheckValues and does
 * not run the base update. Each reading is handled only when it differs from the last one stored,
 * and only when its UI fields are assigned.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using TMPro;
using UnityEngine;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_SteeringRetarder : GenericPanelHandlerPI
    {
        private HDES_PI_DP_SteeringRetarder _descriptor;

        /// <summary>
        /// All three start at 0, so a first reading of 0 writes nothing and the design-time UI
        /// stays as it is.
        /// </summary>
        private float steeringValue = 0f;
        private float retarderValue = 0f;
        private float autoRetarderValue = 0f;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_SteeringRetarder)descriptor;
            base.InitializeComponent(screen, descriptor);
            Initialized = true;
        }

        protected override void Update()
        {
            CheckValues();
        }



        private void CheckValues()
        {
            if (_telemetryService.TryGetValue(TelemetryId.SteerPosition, out var steerPosition) && _descriptor.steeringImage != null && _descriptor.steeringDegreesText != null &&
                steerPosition != steeringValue)
            {
                steeringValue = steerPosition;
                OnSteerPosition(steeringValue);
            }

            if (_telemetryService.TryGetValue(TelemetryId.ManualRetarder, out var manualRetarder) && _descriptor.retarderSlider != null && _descriptor.retarderPercentageText != null && manualRetarder != retarderValue)
            {
                retarderValue = manualRetarder;
                _descriptor.retarderSlider.value = retarderValue;
                // The slider gets the raw value; the text scales it, so 0.4 shows "40.00%".
                _descriptor.retarderPercentageText.text = (retarderValue * 100f).ToString("F2") + "%";

            }

            if (_telemetryService.TryGetValue(TelemetryId.AutoRetarderMode, out var autoRetarderMode) && _descriptor.autoRetarderText != null && autoRetarderMode != autoRetarderValue)
            {
                autoRetarderValue = autoRetarderMode;
                // Only exactly 1 shows ON; every other value shows OFF.
                if (autoRetarderValue == 1)
                {
                    _descriptor.autoRetarderText.text = "ON";
                }
                else
                {
                    _descriptor.autoRetarderText.text = "OFF";
                }


            }


        }


        private void OnSteerPosition(float data)
        {
            SetWheelPosition(data);
            SetDegreesText(data);
        }


        public void SetWheelPosition(float data)
        {
            // Negated, so a positive reading turns the image clockwise. Example: a reading of 0.5
            // with maxValueRot 40 gives z = -20. This sets the world rotation, so a rotation on
            // the parent does not add to it.
            var zAngle = -1f * data * _descriptor.maxValueRot;
            _descriptor.steeringImage.transform.rotation = Quaternion.Euler(0, 0, zAngle);
        }

        public void SetDegreesText(float data)
        {
            // Shows the unsigned-by-sign product, so the same 0.5 × 40 prints "20.00".
            _descriptor.steeringDegreesText.text = (data * _descriptor.maxValueRot).ToString("F2");
        }
    }

}
