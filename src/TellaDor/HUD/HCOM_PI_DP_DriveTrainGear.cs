/*
 * Shows the automatic gear as the single lit image among gearImages, and prints the preselected
 * and manual gear numbers. Readings are polled every frame. Update overrides the base without
 * calling it, so CheckValues is its only per-frame work. ApplyOnPanel shows or hides every image
 * registered under a telemetry id, using the value read as a bool.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_DriveTrainGear : GenericPanelHandlerPI
    {
        private HDES_PI_DP_DriveTrainGear _descriptor;
        /// <summary>
        /// -10 matches no real gear, so the first reading always updates the images.
        /// </summary>
        private float gearValue = -10f;
        private float programValue = -10f;
        /// <summary>
        /// Starting at 0 means a first manual gear reading of 0 leaves gearText as it was.
        /// </summary>
        private float manualGearValue = 0f;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_DriveTrainGear)descriptor;
            base.InitializeComponent(screen, descriptor);
            Initialized = true;
        }

        /// <summary>
        /// Neither base.Update nor an Initialized check runs here.
        /// </summary>
        protected override void Update()
        {
            CheckValues();
        }


        protected override void ApplyOnPanel(TelemetryId id, float value)
        {
            // Ids with no registered images are ignored.
            var visible = (bool)ParseDataToT(value, typeof(bool));
            if (!sprites.ContainsKey(id)) return;
            foreach (var image in sprites[id])
            {
                SetActive(image, visible);
            }
        }


       

        private void CheckValues()
        {
            if (_telemetryService.TryGetValue(TelemetryId.AutomaticGear, out var automaticGear) && gearValue != automaticGear)
            {
                // Gears 1 to 6 light images 5, 4, 3, 2, 0 and 1 in that order, so gear 5 lights
                // gearImages[0]. Each case needs at least six images. Other values change no
                // image, but gearValue still records them, so the same value does not trigger
                // again.
                switch (automaticGear)
                {
                    case 1:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[5], true);
                        break;
                    case 2:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[4], true);
                        break;
                    case 3:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[3], true);
                        break;
                    case 4:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[2], true);
                        break;
                    case 5:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[0], true);
                        break;
                    case 6:
                        foreach (var image in _descriptor.gearImages)
                        {
                            SetActive(image, false);
                        }
                        SetActive(_descriptor.gearImages[1], true);
                        break;
                }

                gearValue = automaticGear;

            }
            if (_telemetryService.TryGetValue(TelemetryId.PreselectedGear, out var preselectedGear) && _descriptor.programText != null && preselectedGear != programValue)
            {
                programValue = preselectedGear;
                // Current-culture float text, so 2 prints as "2".
                _descriptor.programText.text = programValue.ToString();
            }

            if (_telemetryService.TryGetValue(TelemetryId.ManualGear, out var manualGear) && _descriptor.gearText != null && manualGear != manualGearValue)
            {
                manualGearValue = manualGear;
                _descriptor.gearText.text = manualGearValue.ToString();
            }
        }


       
    }

}
