/*
 * Shows the state of the dump body. Four indicator images are registered in InitDict and toggled
 * through ApplyOnPanel; three texts show body position, load percentage and ground pitch. Update
 * only calls CheckValues and does not run the base update. Each reading is compared with the one
 * stored last, and the panel is touched only on a change.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_PerformanceInfo : GenericPanelHandlerPI
    {
        private HDES_PI_DP_PerformanceInfo _descriptor;
        /// <summary>
        /// -10 starts, here and in the two fields below, make the first reading always write its
        /// text. The 0 starts of the image fields mean a first reading of 0 leaves those images as
        /// they are.
        /// </summary>
        private float tolvaDegreesValue = -10F;
        private float lockValue = 0;
        private float floatValue = 0;
        private float upValue = 0;
        private float downValue = 0;
        private float groundInclinationValue = -10F;
        private float tolvaLoadValue = -10f;


        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_PerformanceInfo)descriptor;
            base.InitializeComponent(screen, descriptor);
            Initialized = true;
        }
        protected override void InitDict()
        {
            if (_descriptor.lockImage != null) AddSprite(TelemetryId.DumpFixed, _descriptor.lockImage);
            if (_descriptor.floatImage != null) AddSprite(TelemetryId.FloatingMode, _descriptor.floatImage);
            if (_descriptor.upImage != null) AddSprite(TelemetryId.DumpUp, _descriptor.upImage);
            if (_descriptor.downImage != null) AddSprite(TelemetryId.DumpDown, _descriptor.downImage);

        }
        protected override void Update()
        {
            CheckValues();

        }

        /// <summary>
        /// Ids without registered images are skipped, so a null image left out in InitDict is never
        /// touched.
        /// </summary>
        protected override void ApplyOnPanel(TelemetryId id, float value)
        {
            var visible = (bool)ParseDataToT(value, typeof(bool));
            if (!sprites.ContainsKey(id)) return;
            foreach (var image in sprites[id])
            {
                SetActive(image, visible);
            }
        }


        private void CheckValues()
        {
            if (_telemetryService.TryGetValue(TelemetryId.DumpUp, out var dumpUp) && _descriptor.upImage != null && dumpUp != upValue)
            {
                upValue = dumpUp;
                ApplyOnPanel(TelemetryId.DumpUp, upValue);
            }
            if (_telemetryService.TryGetValue(TelemetryId.DumpDown, out var dumpDown) && _descriptor.downImage != null
                && dumpDown != downValue)
            {
                downValue = dumpDown;
                ApplyOnPanel(TelemetryId.DumpDown, downValue);
            }

            if (_telemetryService.TryGetValue(TelemetryId.DumpFixed, out var dumpFixed) && _descriptor.lockImage != null
                && dumpFixed != lockValue)
            {
                lockValue = dumpFixed;
                ApplyOnPanel(TelemetryId.DumpFixed, lockValue);
            }
            if (_telemetryService.TryGetValue(TelemetryId.DumpPosition, out var dumpPosition)
            && _descriptor.tolvaDegreesText != null && tolvaDegreesValue != dumpPosition)
            {
                tolvaDegreesValue = dumpPosition;
                // The position is scaled by 100 and given two decimals, so 0.25 shows "25.00º".
                _descriptor.tolvaDegreesText.text = (tolvaDegreesValue * 100f).ToString("F2") + "º";
            }

            if (_telemetryService.TryGetValue(TelemetryId.FloatingMode, out var floatingMode) && _descriptor.floatImage != null && floatingMode != floatValue)
            {
                floatValue = floatingMode;

                ApplyOnPanel(TelemetryId.FloatingMode, floatValue);

            }

            if (_telemetryService.TryGetValue(TelemetryId.CurrentLoadingPercent, out var loadingPercent) && loadingPercent != tolvaLoadValue)
            {
                tolvaLoadValue = loadingPercent;

                // The reading is shown as is with two decimals, so 37.5 shows "LOADED 37.50%".
                _descriptor.tolvaLoadText.text = "LOADED " + tolvaLoadValue.ToString("F2") + "%";
            }

            if (_telemetryService.TryGetValue(TelemetryId.Pitching, out var pitching) && pitching != groundInclinationValue)
            {
                groundInclinationValue = pitching;

                // For example, 1.234 shows "1.23%".
                _descriptor.groundInclinationText.text = groundInclinationValue.ToString("F2") + "%";
            }



        }
    }

}
