/*
 * Drives a panel of indicator images and a set of dump-body images from telemetry. Update runs the
 * base update and then CheckValues. InitDict registers the retarder and locked-throttle images
 * under their ids, so ApplyOnPanel toggles them when those readings change. DisplayIndicators
 * turns four images off and sets the other two from telemetry, while ForceDisplayIndicators gives
 * all six the same state. DumpStatus selects which one of topBoxImages is shown.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_OtherElements : GenericPanelHandlerPI
    {
        private HDES_PI_DP_OtherElements _descriptor;
        private float wheelValue = 0f;
        private float tractionControlValue = 0f;
        /// <summary>
        /// Last DumpStatus shown; key off resets it to 0.
        /// </summary>
        private float topBoxValue = 0f;

        private float machineLockValue = 0f;
        private float reverseWarningsValue = 0f;
        private float retarderValue = 0f;
        /// <summary>
        /// Like retarderValue, it starts at 0, so a first reading of 0 does not call ApplyOnPanel.
        /// </summary>
        private float lockedThrottleValue = 0f;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_OtherElements)descriptor;
            base.InitializeComponent(screen, descriptor);
            Initialized = true;
        }

        protected override void Update()
        {
            base.Update();
            CheckValues();
        }
        protected override void InitDict()
        {
            // Only assigned images are registered, and ApplyOnPanel acts only on registered ids.
            if (_descriptor.retarderImage != null) AddSprite(TelemetryId.AutoRetarderMode, _descriptor.retarderImage);
            if (_descriptor.lockAccekeratorImage != null) AddSprite(TelemetryId.LockedThrottle, _descriptor.lockAccekeratorImage);
        }

        /// <summary>
        /// Wheel, traction, lock and reverse images always go off. The retarder and throttle images
        /// follow their current telemetry, with state passed as the second argument.
        /// </summary>
        protected override void DisplayIndicators(bool state)
        {
            if (ObjectUtil.IsNotNull(_descriptor.wheelImage))
                SetActive(_descriptor.wheelImage, false);
            if (ObjectUtil.IsNotNull(_descriptor.tractionControlImage))
                SetActive(_descriptor.tractionControlImage, false);
            if (ObjectUtil.IsNotNull(_descriptor.machineLockImage))
                SetActive(_descriptor.machineLockImage, false);
            if (ObjectUtil.IsNotNull(_descriptor.reverseWarningsImage))
                SetActive(_descriptor.reverseWarningsImage, false);
            if (ObjectUtil.IsNotNull(_descriptor.retarderImage))
                SetActive(_descriptor.retarderImage, this.GetValue<bool>(TelemetryId.AutoRetarderMode, state));
            if (ObjectUtil.IsNotNull(_descriptor.lockAccekeratorImage))
                SetActive(_descriptor.lockAccekeratorImage, this.GetValue<bool>(TelemetryId.LockedThrottle, state));
        }

        /// <summary>
        /// Sets all six assigned images to the same state.
        /// </summary>
        protected override void ForceDisplayIndicators(bool state)
        {
            if(ObjectUtil.IsNotNull(_descriptor.wheelImage))
                SetActive(_descriptor.wheelImage, state);
            if (ObjectUtil.IsNotNull(_descriptor.tractionControlImage))
                SetActive(_descriptor.tractionControlImage, state);
            if (ObjectUtil.IsNotNull(_descriptor.machineLockImage))
                SetActive(_descriptor.machineLockImage, state);
            if (ObjectUtil.IsNotNull(_descriptor.reverseWarningsImage))
                SetActive(_descriptor.reverseWarningsImage, state);
            if (ObjectUtil.IsNotNull(_descriptor.retarderImage))
                SetActive(_descriptor.retarderImage, state);
            if (ObjectUtil.IsNotNull(_descriptor.lockAccekeratorImage))
                SetActive(_descriptor.lockAccekeratorImage, state);
        }

        private void CheckValues()
        {
            // ApplyOnPanel is called only when the reading differs from the one stored last.
            if (_telemetryService.TryGetValue(TelemetryId.LockedThrottle, out var lockedThrottle)
                && _descriptor.lockAccekeratorImage != null && lockedThrottle != lockedThrottleValue)
            {
                lockedThrottleValue = lockedThrottle;
                ApplyOnPanel(TelemetryId.LockedThrottle, lockedThrottleValue);

            }

            if (_telemetryService.TryGetValue(TelemetryId.AutoRetarderMode, out var autoRetarderMode)
                && _descriptor.retarderImage != null && autoRetarderMode != retarderValue)
            {
                retarderValue = autoRetarderMode;
                ApplyOnPanel(TelemetryId.AutoRetarderMode, retarderValue);

            }

            if (_telemetryService.TryGetValue(TelemetryId.DumpStatus, out var dumpStatus))
            {
                // With the key off, the body always shows image 0, and the position is forgotten so
                // that key on shows it again.
                if (KeyState == 0)
                {
                    foreach (var image in _descriptor.topBoxImages)
                    {
                        SetActive(image, false);
                    }
                    // Guarded so that an empty image array is not indexed.
                    if (_descriptor.topBoxImages.Length != 0) SetActive(_descriptor.topBoxImages[0], true);
                    topBoxValue = 0f;
                }
                else
                {
                    // Because key off reset topBoxValue to 0, the images are redrawn after key on
                    // only when the status is not 0; image 0 is already showing.
                    if (_descriptor.topBoxImages.Length != 0 && dumpStatus != topBoxValue)
                    {
                        topBoxValue = dumpStatus;

                        // Statuses 0 to 4 light the image with the same index, so a status of 4
                        // needs five images. Any other status leaves the images unchanged but is
                        // still stored in topBoxValue.
                        switch (dumpStatus)
                        {
                            case 0:
                                foreach (var image in _descriptor.topBoxImages)
                                {
                                    SetActive(image, false);
                                }
                                SetActive(_descriptor.topBoxImages[0], true);
                                break;
                            case 1:
                                foreach (var image in _descriptor.topBoxImages)
                                {
                                    SetActive(image, false);
                                }
                                SetActive(_descriptor.topBoxImages[1], true);
                                break;
                            case 2:
                                foreach (var image in _descriptor.topBoxImages)
                                {
                                    SetActive(image, false);
                                }
                                SetActive(_descriptor.topBoxImages[2], true);
                                break;
                            case 3:
                                foreach (var image in _descriptor.topBoxImages)
                                {
                                    SetActive(image, false);
                                }
                                SetActive(_descriptor.topBoxImages[3], true);
                                break;
                            case 4:
                                foreach (var image in _descriptor.topBoxImages)
                                {
                                    SetActive(image, false);
                                }
                                SetActive(_descriptor.topBoxImages[4], true);
                                break;

                        }
                    }
                }

            }
        }
    }

}
