using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services
{
    /// <summary>
    /// Base of the scene services that live on a GameObject. Only one live instance of each
    /// service class is allowed.
    /// </summary>
    public abstract class MonoService : MonoBehaviour, IService
    {
        private static readonly Dictionary<Type, MonoService> _instances = new Dictionary<Type, MonoService>();

        public abstract string ServiceName { get; }
        public bool IsServiceReady { get; protected set; }
        public abstract event ServiceReady OnServiceReady;
        public abstract event ServiceInitializationFailed OnServiceFailed;

        /// <summary>
        /// True when another live instance of this service class has already checked in.
        /// </summary>
        protected bool CheckInstance()
        {
            if (_instances.TryGetValue(GetType(), out MonoService instance) && instance && instance != this)
            {
                return true;
            }
            _instances[GetType()] = this;
            return false;
        }
    }
}
