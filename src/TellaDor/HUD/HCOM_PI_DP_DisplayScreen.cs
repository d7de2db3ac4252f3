/*
 * Fills a digital display's text fields from telemetry while the key is on. Turning the key on
 * with the engine stopped runs a five-second test pattern of 8s, and turning it off blanks the
 * fields. After the test, Update refreshes the speed, a fixed hours figure, the clock and the gear
 * texts every frame. The IsInitialAnimation flag, shared between the coroutine and Update, holds
 * CheckValues back while the test pattern shows.
 */
using System.Collections.Generic;
using System.Globalization;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using TMPro;

namespace TellaDor.HUD
{
    public class HCOM_PI_DP_DisplayScreen : GenericPanelHandlerPI
    {
        private HDES_PI_DP_DisplayScreen _descriptor;

        private float velocityValue = -5f;
        private float manualGearValue = -5f;
        /// <summary>
        /// Last AutomaticMode reading. The manual gear digit is written only while this equals 4,
        /// so the -5 start shows no manual gear before the first reading.
        /// </summary>
        private float autoGearValue = -5f;
        private float timeValue = -5f;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_DP_DisplayScreen)descriptor;
            base.InitializeComponent(screen, descriptor);
            Initialized = true;
            ForceDisplayTexts(false);
            
        }

        protected override void Update()
        {
            base.Update();
            // Readings are written only with the key at 1 and no test pattern running.
            if (KeyState == 1 && !IsInitialAnimation)
            {
                CheckValues();
            }
        }

      
        protected override void OnMachEngineRunning(bool isEngineRunning)
        {
            IsEngineRunning = isEngineRunning;
        }

        protected override void OnMachIgnitionKey(int keyState)
        {
            KeyState = keyState;
            // The test pattern runs only when the key turns on with the engine stopped; with the
            // engine already running, readings show at once.
            if (KeyState == 1 && IsEngineRunning == false)
            {
                coroutineService.StartCoroutine(this, InitialAnimation(5f));
            }
            else if (KeyState == 0)
            {
                ForceDisplayTexts(false);
            }
        }


        private IEnumerator<float> InitialAnimation(float seconds)
        {
            IsInitialAnimation = true;
            ForceDisplayTexts(true);
            yield return CoroutineUtils.WaitForSeconds(seconds);
            IsInitialAnimation = false;
        }


        /// <summary>
        /// true writes 8s into four fields and leaves hourText alone; false clears all five fields.
        /// </summary>
        private void ForceDisplayTexts(bool state)
        {
            if (state == true)
            {
                if (_descriptor.velocityText != null)
                {
                    _descriptor.velocityText.text = "888.8";
                }
                if (_descriptor.fakeWorkHoursText != null)
                {
                    _descriptor.fakeWorkHoursText.text = "88888.8";
                }
                if (_descriptor.gearText1 != null)
                {
                    _descriptor.gearText1.text = "8";
                }
                if (_descriptor.gearText2 != null)
                {
                    _descriptor.gearText2.text = "8";
                }
            }
            else
            {
                if (_descriptor.velocityText != null)
                {
                    _descriptor.velocityText.text = "";
                }
                if (_descriptor.fakeWorkHoursText != null)
                {
                    _descriptor.fakeWorkHoursText.text = "";
                }
                if (_descriptor.gearText1 != null)
                {
                    _descriptor.gearText1.text = "";
                }
                if (_descriptor.gearText2 != null)
                {
                    _descriptor.gearText2.text = "";
                }
                if (_descriptor.hourText != null)
                {
                    _descriptor.hourText.text = "";
                }
            }


        }


        private void CheckValues()
        {
            if (_telemetryService.TryGetValue(TelemetryId.Velocity, out var velocity) && _descriptor.velocityText != null)
            {
                velocityValue = velocity;


                // An exact 0 shows "0.0". Other values use F1 in the current culture, so 12.34
                // becomes "12.3", or "12,3" under a comma culture.
                if (velocityValue == 0)
                {
                    _descriptor.velocityText.text = "0.0";
                }


                else
                {
                    _descriptor.velocityText.text = velocityValue.ToString("F1");
                }



            }
            if (_descriptor.fakeWorkHoursText != null)
            {
                // A fixed figure, written again every frame.
                _descriptor.fakeWorkHoursText.text = "1210.1";
            }

            if (_telemetryService.TryGetValue(TelemetryId.CurrentDaytimeHour, out var hour) && _descriptor.hourText != null)
            {
                timeValue = hour;
                if (hour != 0)
                {
                    // Splits on the decimal point, whatever the system's culture; a whole hour has
                    // no minutes part and ":00" is added.
                    string[] fakeTime = hour.ToString(CultureInfo.InvariantCulture).Split('.');
                    // Example: 9.45 gives "9.45", which splits to "09" and "45" and shows "09:45".
                    // 14 has no fraction and shows "14:00". The fraction digits are used as the
                    // minutes just as they are.
                    if (hour < 10)
                    {
                        fakeTime[0] = "0" + fakeTime[0];

                    }
                    if (fakeTime.Length < 2)
                    {
                        _descriptor.hourText.text = fakeTime[0] + ":00";
                    }
                    else
                    {
                        _descriptor.hourText.text = fakeTime[0] + ":" + fakeTime[1];
                    }

                }
                else
                {
                    _descriptor.hourText.text = "00:00";
                }

            }

            // This test uses the mode stored on the previous frame, because AutomaticMode is read
            // after it.
            if (_telemetryService.TryGetValue(TelemetryId.ManualGear, out var manualGear)
            && _descriptor.gearText1 != null && KeyState == 1 && autoGearValue == 4)
            {
                manualGearValue = manualGear;
                _descriptor.gearText1.text = manualGearValue.ToString();
            }

            if (_telemetryService.TryGetValue(TelemetryId.AutomaticMode, out var automaticMode) && _descriptor.gearText2 != null)
            {
                autoGearValue = automaticMode;

                // Modes 1 and 3 show N and mode 2 shows R; all three blank the gear digit. Mode 4
                // shows F and leaves the digit to the manual gear. Any other value changes neither
                // text.
                switch (autoGearValue)
                {
                    case 1:
                        _descriptor.gearText2.text = "N";
                        if (_descriptor.gearText1 != null) _descriptor.gearText1.text = "";
                        break;
                    case 2:
                        _descriptor.gearText2.text = "R";
                        if (_descriptor.gearText1 != null) _descriptor.gearText1.text = "";
                        break;
                    case 3:
                        _descriptor.gearText2.text = "N";
                        if (_descriptor.gearText1 != null) _descriptor.gearText1.text = "";
                        break;
                    case 4:
                        _descriptor.gearText2.text = "F";
                        break;

                }
            }
        }

    }
}
