using System;
using System.Collections.Generic;
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine.UI;
using Zenject;

namespace TellaDor.HUD
{
    /// <summary>
    /// Base of the dumper panels: reads telemetry, follows the ignition key and the engine, and
    /// keeps the panel's lamps, each lit by its telemetry reading.
    /// </summary>
    public abstract class GenericPanelHandlerPI : HComponent
    {
        private const float LampTestSeconds = 5f;

        [Inject] protected TelemetryService _telemetryService;
        [Inject] protected CoroutineService coroutineService;

        protected Dictionary<TelemetryId, List<Image>> sprites;
        protected bool Initialized;
        protected int KeyState;
        protected bool IsEngineRunning;
        protected bool IsInitialAnimation;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);
            sprites = new Dictionary<TelemetryId, List<Image>>();
            InitDict();
            SetInitialValues();
        }

        /// <summary>
        /// Once initialised, calls OnMachIgnitionKey and OnMachEngineRunning when the key or the
        /// engine state changes, the key first.
        /// </summary>
        protected virtual void Update()
        {
            if (!Initialized) return;
            int key = GetValue(TelemetryId.Key1On, 0);
            if (key != KeyState) OnMachIgnitionKey(key);
            bool running = GetValue(TelemetryId.EngineRunning, false);
            if (running != IsEngineRunning) OnMachEngineRunning(running);
        }

        /// <summary>
        /// Key on runs the lamp test; key off puts every lamp out.
        /// </summary>
        protected virtual void OnMachIgnitionKey(int keyState)
        {
            KeyState = keyState;
            if (KeyState == 1)
            {
                coroutineService.StartCoroutine(this, LampTest());
            }
            else
            {
                ForceDisplayIndicators(false);
            }
        }

        /// <summary>
        /// Every lamp lit for a while, then each follows its telemetry, unlit without a reading.
        /// </summary>
        private IEnumerator<float> LampTest()
        {
            IsInitialAnimation = true;
            ForceDisplayIndicators(true);
            yield return CoroutineUtils.WaitForSeconds(LampTestSeconds);
            IsInitialAnimation = false;
            if (KeyState == 1) DisplayIndicators(false);
        }

        protected virtual void OnMachEngineRunning(bool isEngineRunning)
        {
            IsEngineRunning = isEngineRunning;
        }

        protected virtual void SetInitialValues()
        {
            ForceDisplayIndicators(false);
        }

        /// <summary>
        /// Registers the panel's lamps with AddSprite.
        /// </summary>
        protected virtual void InitDict()
        {
        }

        protected virtual void DisplayIndicators(bool state)
        {
            foreach (KeyValuePair<TelemetryId, List<Image>> lamp in sprites)
            {
                bool visible = GetValue(lamp.Key, state);
                foreach (Image image in lamp.Value) SetActive(image, visible);
            }
        }

        protected virtual void ForceDisplayIndicators(bool state)
        {
            foreach (List<Image> images in sprites.Values)
            {
                foreach (Image image in images) SetActive(image, state);
            }
        }

        protected virtual void ApplyOnPanel(TelemetryId id, float value)
        {
            var visible = (bool)ParseDataToT(value, typeof(bool));
            if (!sprites.ContainsKey(id)) return;
            foreach (var image in sprites[id])
            {
                SetActive(image, visible);
            }
        }

        protected void AddSprite(TelemetryId id, Image image)
        {
            if (!sprites.TryGetValue(id, out List<Image> images)) sprites[id] = images = new List<Image>();
            images.Add(image);
        }

        /// <summary>
        /// Shows or hides the image's GameObject; a missing image is skipped.
        /// </summary>
        protected void SetActive(Image image, bool state)
        {
            if (ObjectUtil.IsNotNull(image)) image.gameObject.SetActive(state);
        }

        /// <summary>
        /// A telemetry value as bool (not 0), int or float.
        /// </summary>
        protected object ParseDataToT(float value, Type type)
        {
            if (type == typeof(bool)) return value != 0f;
            if (type == typeof(int)) return (int)value;
            return value;
        }

        protected T GetValue<T>(TelemetryId id, T defaultValue)
        {
            return _telemetryService.TryGetValue(id, out float value) ? (T)ParseDataToT(value, typeof(T)) : defaultValue;
        }

        /// <summary>
        /// The current reading for a needle, 0 while there is none.
        /// </summary>
        protected float NeedleValueFor(TelemetryId id)
        {
            return GetValue(id, 0f);
        }
    }
}
